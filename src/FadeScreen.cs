/*
 * Fades a full-screen black plane toward FadeNextValue each frame through static state.
 * InstantiateFadeScreen must run first; it leaves the screen opaque at alpha 1, heading to 0 over
 * 1.5 seconds.
 */
using UnityEngine;

public class FadeScreen : MonoBehaviour {

	public static InterfaceHelpers.InterfacePlane FadeScreenEntity;
	public static float FadeNextValue;
	/// <summary>
	/// Starts at -1, outside the alpha range, so the first update sees a change and writes the
	/// material color.
	/// </summary>
	public static float LastFadeValue = -1f;
	public static float FadeValue = 1f;
	public static float CurrentFadeTimePeriod;

	public static Material FadeMaterial;

	public static void InstantiateFadeScreen () {
		FadeScreenEntity = InterfaceHelpers.InstantiateInterfacePlane("FadeScreen", Resources.Load("Materials/Interface/FadeScreen") as Material, 
			false, new Color(0f,0f,0f,1f), new Color(1f,1f,1f,1f), false);
		FadeMaterial = (FadeScreenEntity.tPlane).renderer.material;
		FadeNextValue = 0f;
		CurrentFadeTimePeriod = 1.5f;
	}

	public static void UpdateFadeScreen () {
		// k is the share of the fade period elapsed this frame: at 60 fps with 1.5 s it is about
		// 0.011.
		float k = Time.deltaTime/CurrentFadeTimePeriod;
		FadeValue = Helpers.SlowlySetBase(FadeValue, FadeNextValue, k);
		bool fadeIsVisible = FadeValue > 0;

		if(Helpers.LastNotEqualCurrent(ref LastFadeValue, FadeValue)) {
			FadeMaterial.color = new Color(FadeMaterial.color.r, FadeMaterial.color.g, FadeMaterial.color.b, FadeValue);
			// SetActive is called only when visibility changes. The plane is hidden once alpha
			// reaches 0.
			if(FadeScreenEntity.tPlane.gameObject.activeSelf != fadeIsVisible) {
				FadeScreenEntity.tPlane.gameObject.SetActive(fadeIsVisible);
			}
		}

		if(fadeIsVisible) InterfaceHelpers.UpdateInterfacePlane(FadeScreenEntity.tPlane, new Vector2(0.5f,0.5f), new Vector2(1f,1f), 1f);
	}
}
