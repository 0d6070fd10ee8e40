using UnityEngine;

public class Interface : MonoBehaviour
{
	public enum Screens
	{
		Play,
		Pause
	}

	public static Screens CurrentScreen;
	/// <summary>
	/// Screen width over height, refreshed every frame by Main.
	/// </summary>
	public static float ResolutionAspect = 1f;
}
