using UnityEngine;

public class Settings : MonoBehaviour
{
	/// <summary>
	/// Radius of the planet. The widest ring of tiles (creatures, 2 tiles of 120 each way from the
	/// nearest) must cover only a small part of the sphere.
	/// </summary>
	public static float worldRadius = 1000f;
}
