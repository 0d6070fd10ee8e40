using UnityEngine;

public class WeaponScript : MonoBehaviour
{
	/// <summary>
	/// True while the player looks through the scope.
	/// </summary>
	public bool aimed;
}
