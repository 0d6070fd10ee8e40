using UnityEngine;

public class InterfaceHelpers : MonoBehaviour
{
	public class InterfacePlane
	{
		public Transform tPlane;
		public Material tMaterial;
	}

	/// <summary>
	/// Makes a one-unit plane on the Interface layer with its own copy of the material, tinted
	/// with the given colours; it starts shown or hidden as asked.
	/// </summary>
	public static InterfacePlane InstantiateInterfacePlane(string name, Material m, bool active, Color color, Color tintColor, bool PivotAtEdge)
	{
		InterfacePlane ToReturn = new InterfacePlane();
		GameObject g = new GameObject(name);
		g.layer = Layers.InterfaceLayerMask;
		g.AddComponent<MeshFilter>().sharedMesh = Helpers.InstantiatePlaneMesh(1f, 1f, 1, 1, PivotAtEdge);
		ToReturn.tMaterial = new Material(m);
		ToReturn.tMaterial.color = color;
		ToReturn.tMaterial.SetColor("_TintColor", tintColor);
		g.AddComponent<MeshRenderer>().sharedMaterial = ToReturn.tMaterial;
		g.SetActive(active);
		ToReturn.tPlane = g.transform;
		return ToReturn;
	}

	/// <summary>
	/// Places the plane Distance in front of the camera that draws the Interface layer, facing it,
	/// over the part of the screen given by its centre and size (0..1 of the screen each).
	/// </summary>
	public static void UpdateInterfacePlane(Transform tPlane, Vector2 ScreenPosition, Vector2 ScreenSize, float Distance)
	{
		Camera c = Main.WeaponCamera.camera;
		Transform ct = c.transform;
		float h = 2.0f * Distance * Mathf.Tan(c.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float w = h * Interface.ResolutionAspect;
		tPlane.rotation = ct.rotation * Quaternion.Euler(-90f, 0f, 0f);
		tPlane.position = ct.position + ct.rotation * new Vector3((ScreenPosition.x - 0.5f) * w, (ScreenPosition.y - 0.5f) * h, Distance);
		tPlane.localScale = new Vector3(ScreenSize.x * w, 1f, ScreenSize.y * h);
	}
}
