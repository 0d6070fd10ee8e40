using UnityEngine;

public class CameraShake : MonoBehaviour
{
	/// <summary>
	/// Strength of the shake from the last explosion the player stood in; 1 is the strongest.
	/// </summary>
	public static float ExplosionK;
}
