/*
 * Builds the sky rig once and then spins it slowly. InstantiateSky creates a base scaled to the
 * world diameter and parents it under the terrain. It adds a directional sun light and moves the
 * scene's Sky object under the base. UpdateSky then turns the Sky about its local y axis on each
 * call. InstantiateSky must run after TerrainObject.InstantiateTerrain has set TerrainTransform,
 * and before UpdateSky.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{
	public static float SkyRotationSpeed = 0.4f;
	public static Transform SkyBaseTransform;
	public static Transform SunTransform;
	public static Light SunLight;
	public static Transform SkyTransform;
	public static Material SkyMaterial;
	
	public static void InstantiateSky()
	{
		SkyBaseTransform = new GameObject("SkyBase").transform;
		SkyBaseTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * Settings.worldRadius * 2;
		SkyBaseTransform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		SkyBaseTransform.position = new Vector3(0.0f, Settings.worldRadius, 0.0f);
		SkyBaseTransform.parent = TerrainObject.TerrainTransform;
			
		SunTransform = new GameObject("Sun").transform;
		SunTransform.parent = SkyBaseTransform;
		SunTransform.localScale = new Vector3(1.0f, 1.0f,1.0f);
		SunTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		SunTransform.eulerAngles = new Vector3(30.0f, 0.0f, 0.0f);

		SunLight = SunTransform.gameObject.AddComponent<Light>();
		SunLight.type = LightType.Directional;
		SunLight.intensity = 1.0f;
		SunLight.color = new Color32(245, 242, 234, 255);
		SunLight.shadows = LightShadows.None;
		// Every layer is lit except the one numbered Layers.InterfaceLayerMask, so interface
		// objects get no sun light.
		SunLight.cullingMask = ~(1 << Layers.InterfaceLayerMask);

		SkyTransform = GameObject.Find("Sky").transform;
		SkyMaterial = SkyTransform.renderer.material;
		SkyTransform.parent = SkyBaseTransform;
		SkyTransform.localScale = new Vector3(1.0f, 1.0f,1.0f);
		SkyTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	public static void UpdateSky()
	{
		// Example: a SkyRotationSpeed of 0.4 turns the sky 0.4 degrees per second, which is one
		// full turn every 900 seconds.
		SkyTransform.localRotation *= Quaternion.Euler(0.0f, Time.deltaTime * SkyRotationSpeed, 0.0f);
	}
}
