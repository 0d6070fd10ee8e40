/*
 * Shows a full-screen scope overlay while the weapon on the same object is aimed, and hides the
 * listed objects until aiming stops. Start creates the overlay plane and swaps its material to the
 * SniperScope shader. Update switches visibility only when the aimed state changes. While the
 * weapon is aimed, Update also refreshes the plane and the shader's aspect value every frame.
 */
using UnityEngine;

public class SniperScope : MonoBehaviour 
{
	public InterfaceHelpers.InterfacePlane t { get; set; }
	public Material m { get; set; }
	public GameObject[] objectsToDeactivate;
		
	private WeaponScript weapScript;
	private bool lastAimed = true;
	
	void Start () 
	{
		weapScript = gameObject.GetComponent<WeaponScript>();
		t = InterfaceHelpers.InstantiateInterfacePlane(
		"SniperScope", 
		Resources.Load("Materials/Interface/SniperScope") as Material,
		false, 
		new Color(0.0f, 0.0f, 0.0f, 1.0f),
		new Color(1.0f, 1.0f, 1.0f, 1.0f),
		false
		);
		
		m = t.tMaterial;
		m.shader = Shader.Find("SniperScope");
	}
	
	void Update () 
	{
		// lastAimed is passed by reference so that the previous aimed state carries over between
		// frames.
		if (Helpers.LastNotEqualCurrent<bool>(ref lastAimed, weapScript.aimed))
		{
			if (weapScript.aimed == true)
			{
				t.tPlane.gameObject.SetActive(true);
				for(int i = 0; i < objectsToDeactivate.Length; i++)
				{
					objectsToDeactivate[i].SetActive(false);
				}
			} else
			{
				t.tPlane.gameObject.SetActive(false);
				for(int i = 0; i < objectsToDeactivate.Length; i++)
				{
					objectsToDeactivate[i].SetActive(true);
				}
			}
		}
		
		if (weapScript.aimed == true)
		{
			InterfaceHelpers.UpdateInterfacePlane(t.tPlane, new Vector2(0.5f, 0.5f), new Vector2(1.0f, 1.0f), 10.0f);
			m.SetFloat("ResolutionAspect",Interface.ResolutionAspect);
		}
	}
}
