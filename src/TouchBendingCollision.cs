/*
 * Bends the rendered object away from the player in a short bouncing animation by pushing a
 * rotation matrix into every material under it. FixedUpdate checks every 0.1 s. An idle object may
 * start a touch in SetTouched, and a touched one is released by SetLeft. While touched, Bounce
 * turns the timer into easingControl, which scales the rotation sent as _RotMatrix. The touch ends
 * once the timer passes duration after release and easing has reached 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchBendingCollision : MonoBehaviour 
{
	public float stiffness = 1.0f;
	public float duration = 3.0f;
	
	List<Material> m = new List<Material>();
	
	private Transform t;
	private Matrix4x4 mMatrix;
	
	private Vector3 axis;
	private bool touched;
	private bool left;
	private bool finished = true;
	
	private float initialTouchForce;
	private float touchBending;
	private float targetTouchBending;
	private float easingControl;
	
	private TouchBendingPlayerListener TouchBendingListener;
	private float Player_Speed;
	private float timer;
	
	private float CollisionUpdateTime;
	private float CollisionUpdateTimePeriod = 0.1f;
	private float xk;
	
	void Awake()
	{
		t = transform;
		
		Renderer[] rr = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rr.Length; i++)
		{
			// The materials property returns per-renderer instances, so the matrix set later bends
			// only this object.
			Material[] rrm = rr[i].materials;
			for (int j = 0; j < rrm.Length; j++)
			{
				m.Add(rrm[j]);
			}
		}	
		
		// xk is fixed here. With duration 3 it is 3.33, so the sine in Bounce reaches 10 radians
		// when the timer reaches duration.
		xk = 10.0f / duration;
	}

	/// <summary>
	/// Runs every 0.1 s; a touch is followed by SetLeft at the next check, so bending always
	/// springs back after starting.
	/// </summary>
	void CheckForTouchBendingCollisions ()
	{		
		if (touched == false) SetTouched();
		else SetLeft();
	}
	
	void SetTouched ()
	{
		if (Main.CharacterTouchBendingPlayerListener.enabled == true)
		{
			// A new touch needs the player to move faster than the stored speed scaled by the
			// current easing. At rest, where easing is 0, any positive speed starts one.
			float targetPlayerSpeed = Player_Speed * easingControl;
			
			if (Main.CharacterTouchBendingPlayerListener.Player_Speed > targetPlayerSpeed)
			{
				TouchBendingListener = Main.CharacterTouchBendingPlayerListener;
				Player_Speed = TouchBendingListener.Player_Speed;
					
				initialTouchForce = Player_Speed;
				axis = t.InverseTransformDirection(TouchBendingListener.Player_Direction);
				// The player direction is taken into local space and turned 90° about y, then used
				// as Euler angles, so the tilt follows the movement.
				axis = Quaternion.Euler(0, 90f, 0) * axis;
				timer = 0;
				touched = true;
				left = false;
				targetTouchBending = 1.0f;
				touchBending = targetTouchBending;
				finished = false;
				CharacterMovement.BushSpeedFactor = true;
			}
		}
	}
	
	void SetLeft()
	{
		left = true;
		targetTouchBending = 0.0f;
		CharacterMovement.BushSpeedFactor = false;
	}
	
	void UpdateRotationMatrix ()
	{
		Quaternion q = Quaternion.Euler(axis * (initialTouchForce * stiffness) * easingControl);
		mMatrix.SetTRS(Vector3.zero, q, new Vector3(1f, 1f, 1f));
	}
	
	void FixedUpdate()
	{
		if(Helpers.TimerUpdated(ref CollisionUpdateTime, CollisionUpdateTimePeriod))
		{
			CheckForTouchBendingCollisions();
		}
		
		if (touched == true)
		{
			Player_Speed = TouchBendingListener.Player_Speed;
			touchBending = Mathf.Lerp(touchBending, targetTouchBending, timer / duration);
			easingControl = Bounce(timer);
			
			// The step before finishing pushed a matrix with easing 0, so the materials are left
			// unrotated.
			if (finished == true && targetTouchBending == 0)
			{
				touched = false;
				return;
			}
			 
			UpdateRotationMatrix();
			for (int i = 0; i < m.Count; i++)
			{
				m[i].SetMatrix("_RotMatrix", mMatrix);
			}			

			float frameTime = Time.deltaTime;
			// While the player is still in contact, the animation runs faster at higher speed;
			// after leaving it runs in real time.
			if (left == false) frameTime = frameTime * Player_Speed;
			timer += frameTime;
		}
	}

	public float Bounce(float x)
	{
		float result = 0.0f;
		float tduration = x / duration;
		if (tduration >= 1.0f) 
		{
			// easingControl still holds the previous result, so finishing comes one step after
			// easing first reaches 0.
			if (easingControl == 0.0f && left == true)
			{
				finished = true;
			}
			result = targetTouchBending;
		} else
		{
			// Example: at a quarter of duration the weight is 0.5, halfway between the damped sine
			// and touchBending; at x = 0 the sine term is 0.
			result = Mathf.Lerp(Mathf.Sin(x * xk) / (x + 1.25f) * 8, touchBending, Mathf.Sqrt(tduration));
		}
		return result;
	}
}
