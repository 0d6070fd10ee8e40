using UnityEngine;

/// <summary>
/// Layer indices of the project's own layers; masks are made from them with 1 << index.
/// </summary>
public class Layers : MonoBehaviour
{
	public static int TerrainLayerMask = 8;
	public static int StoneLayerMask = 9;
	public static int WoodLayerMask = 10;
	public static int MetalLayerMask = 11;
	public static int CreatureLayerMask = 12;
	public static int InterfaceLayerMask = 13;
	public static int WeaponLayerMask = 14;
	public static int BulletLayerMask = 15;
}
