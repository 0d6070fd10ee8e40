/*
 * Keeps a single static flag, CharacterDied, readable by any script without an instance.
 */
using UnityEngine;

public class CharacterDamage : MonoBehaviour
{
	public static bool CharacterDied;
}
