/*
 * Gives TouchBendingCollision a smoothed player speed and direction each frame. The values come
 * either from the character movement amplitude and look direction or from the change in this
 * object's position. Position mode divides distance per second by the run speed, so moving 0.1
 * units in 0.02 s at run speed 5 gives a speed of 1.
 */
using UnityEngine;

public class TouchBendingPlayerListener : MonoBehaviour 
{
	public float Player_Speed { get; set; }
	public Vector3 Player_Direction { get; set; }
	private float maxSpeed;
	private Transform t;
	private Vector3 Player_Position;
	private Vector3 Player_OldPosition;
	private float Player_NewSpeed;
	
	private bool PlayerSpeedFromScript = true;
	
	void Awake()
	{
		t = transform;
	}
	
	private void Start () 
	{
		if (PlayerSpeedFromScript == false)
		{
			maxSpeed = CharacterMovement.CharacterRunSpeed;
			Player_OldPosition = Player_Position;
		} else
		{
			maxSpeed = 1.0f;
		}
	}
	
	private void Update () 
	{
		TouchBendingPlayerDataUpdate();
	}

	private void TouchBendingPlayerDataUpdate()
	{
		if (PlayerSpeedFromScript == true)
		{
			Player_NewSpeed = CharacterMovement.GetCurrentSummaryMovementKAmplitude() * 2;
			Player_Direction = CharacterLook.LookX.forward;
		} else
		{
			Player_Position = t.position;
			// The direction is replaced only when the position changed, so it is never normalised
			// from a zero vector here.
			if (Player_Position != Player_OldPosition)
			{
				Vector3 tempVector = Player_Position - Player_OldPosition;
				Player_NewSpeed = (tempVector.magnitude / Time.deltaTime) / maxSpeed;
				Player_Direction = tempVector.normalized;
			}
			Player_OldPosition = Player_Position;
		}	
		
		// This smoothing does not depend on frame rate. At 60 fps the blend factor is (1 −
		// e^(−1/3)) × 0.25 ≈ 0.071 per frame.
		float dampingPerFrame = 1.0f - Mathf.Exp(-20.0f * Time.deltaTime);
		float DampingK = 0.25f;

		float tKoef = dampingPerFrame * DampingK;
		Player_Speed = Mathf.Lerp(Player_Speed, Player_NewSpeed, tKoef);
	}
}
