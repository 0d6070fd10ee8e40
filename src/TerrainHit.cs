/*
 * Projects points onto a sphere of radius Settings.worldRadius centred at the origin, lifted along
 * the radial, and turns local up toward that radial. For example, (0,5,0) with radius 100 and
 * offset 2 gives (0,102,0).
 */
using UnityEngine;

public class TerrainHit : MonoBehaviour
{		
	public static Quaternion GetRotationOnTerrain(Vector3 p)
	{
		return Quaternion.FromToRotation(Vector3.up, p.normalized);
	}
	
	public static Vector3 GetPositionOnTerrain(Vector3 p, float OffsetY)
	{
		Vector3 pn = p.normalized;
		return (pn * Settings.worldRadius) + (pn * OffsetY);
	}

	public static void SetTransformOnTerrain(Transform t, Vector3 p, float AddHeight = 0)
	{
		t.position = GetPositionOnTerrain(p, AddHeight);
		t.rotation = GetRotationOnTerrain(p);
	}
}
