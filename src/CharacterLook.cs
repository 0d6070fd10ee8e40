using UnityEngine;

public class CharacterLook : MonoBehaviour
{
	/// <summary>
	/// The transform that turns with the player's horizontal look; Main joins it.
	/// </summary>
	public static Transform LookX;
}
