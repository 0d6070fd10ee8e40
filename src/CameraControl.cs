/*
 * Sets up the main camera: a solid sky-blue background, a 40 degree view angle shared with the
 * weapon camera, a far clip of three world radii, and an eye height just under the character's
 * height.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraControl : MonoBehaviour
{
	public static float CameraHeight=Main.CharacterHeight*0.948f;// 1.85f/1.95f;

	public static void SetupCamera()
	{
		// The layer indices are shifted into bits so the interface and weapon layers are left out
		// of the main view.
		Camera.main.cullingMask=~(1 << Layers.InterfaceLayerMask | 1 << Layers.WeaponLayerMask);
		Camera.main.backgroundColor=new Color(175/255f, 215/255f, 1, 0);
		Camera.main.clearFlags=CameraClearFlags.SolidColor;
		int fieldOfViewVal=40;
		Camera.main.fieldOfView=fieldOfViewVal;
		Main.WeaponCamera.camera.fieldOfView=fieldOfViewVal;
		Camera.main.nearClipPlane=0.2f;
		Camera.main.farClipPlane=Settings.worldRadius*3;
		Camera.main.transform.localPosition=new Vector3(0, CameraHeight, 0);
	}
}
