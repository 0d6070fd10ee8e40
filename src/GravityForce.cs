/*
 * Sets gravity to 9.81 toward the world origin, opposite the direction of Main.ct's position.
 */
using UnityEngine;

public class GravityForce : MonoBehaviour {
	public static void UpdateGravity () {
		Vector3 _gravityForceNeutral = Main.ct.position.normalized;
		Vector3 _gravityForce = 9.81f*_gravityForceNeutral;
		Physics.gravity = -_gravityForce;
	}
}
