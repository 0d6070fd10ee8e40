using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
	public static float CharacterRunSpeed = 6.0f;
	/// <summary>
	/// Set while the player pushes through a bush, which slows the player.
	/// </summary>
	public static bool BushSpeedFactor;
	static float MovementKAmplitude;
	Vector3 LastPosition;
	Transform t;

	void Start()
	{
		t = transform;
		LastPosition = t.position;
	}

	void Update()
	{
		Vector3 p = t.position;
		// Speed over the last frame as a fraction of the run speed; 0 while standing.
		MovementKAmplitude = Mathf.Clamp01((p - LastPosition).magnitude / Time.deltaTime / CharacterRunSpeed);
		LastPosition = p;
	}

	public static float GetCurrentSummaryMovementKAmplitude()
	{
		return MovementKAmplitude;
	}
}
