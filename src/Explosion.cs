/*
 * Does all its work once, in Start: applies distance-scaled damage to nearby colliders, plays its
 * sound, and may attach a fire at the nearest surface. It also shakes the camera when Main.t is
 * inside the radius, then removes itself after nine seconds.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	public bool UsesVerySmallFire;
	public float explosionRadius = 5f;
	
	public AudioClip ExplosionSound;

	private float explosionRadiusSqr;

	private AudioSource _soundComponent;
	
	private float explosionTimeout = 9f;

	private Transform t;

	private string fireName = "Fire";
	
	public void InitSound () {
		_soundComponent = gameObject.AddComponent("AudioSource") as AudioSource;
		_soundComponent.playOnAwake = false;
		_soundComponent.volume = Main.SoundEffectsVolume;
		_soundComponent.clip = ExplosionSound;
		_soundComponent.rolloffMode = AudioRolloffMode.Linear;
		Helpers.PlaySoundWithRandomPitch(_soundComponent);
	}

	private void Start () {
		explosionRadiusSqr = explosionRadius*explosionRadius;
		float explosionForce = Main.ExplosionWaveK*Main.ExplosionWaveK*0.5f;
		t = transform;
		InitSound ();
		float damageMultiplier = explosionForce*explosionRadius;
		Vector3 myPos = t.position;
		// Selects every layer except the weapon and bullet layers. Shift binds tighter than or.
		Collider[] colliders = Physics.OverlapSphere(myPos, explosionRadius, ~(1 << Layers.WeaponLayerMask | 1 << Layers.BulletLayerMask));
		float nearestDistance = float.PositiveInfinity;
		int nearestColliderNumber = 0;
		for (int i = 0; i < colliders.Length; i++) {
			Collider hit = colliders[i];
			// apply damage
			Vector3 closestPoint = hit.ClosestPointOnBounds(myPos);
			float distanceToExplosion = Vector3.Distance(closestPoint, myPos);
			if(distanceToExplosion < nearestDistance) {
				nearestDistance = distanceToExplosion;
				nearestColliderNumber = i;
			}
			// Damage falls off linearly from the closest bounds point. With ExplosionWaveK 2,
			// force is 2 and the multiplier is 10 at radius 5, so a collider 2 units away takes (1
			// - 0.4) * 10 = 6. An explosion inside a collider's bounds gives distance 0 and full
			// damage.
			float damage = (1.0f - Mathf.Clamp01(distanceToExplosion / explosionRadius)) * damageMultiplier;

			hit.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
		}

		// Skipped when a child named Fire already exists. nearestColliderNumber keeps its default
		// of 0 only when no closer hit was found, and it is used only if a collider exists.
		if(colliders.Length > 0 && !t.FindChild(fireName)) {
			Vector3 startPos = t.position;
			Ray r = new Ray();
			r.origin = startPos;
			r.direction = (colliders[nearestColliderNumber].transform.position-startPos).normalized;

			RaycastHit hit = new RaycastHit();
			// Casts only against the nearest collider, aimed at its transform's position, up to
			// twice the radius.
			if(colliders[nearestColliderNumber].Raycast(r, out hit, explosionRadius*2f)) {
				Transform fire = (Instantiate(UsesVerySmallFire ? Main.VerySmallFirePrefab : Main.SmallFirePrefab) as GameObject).transform;
				fire.name = fireName;
				fire.position = hit.point; 
				fire.parent = t;
				// Aligns the fire's up axis with the direction from the world origin to the hit
				// point.
				fire.up = hit.point.normalized;
			}
		}

		if((Main.t.position - myPos).sqrMagnitude < explosionRadiusSqr) {
			CameraShake.ExplosionK = 1f;
		}
		// The fire is parented to this object, so it is destroyed with it.
		Destroy(gameObject, explosionTimeout);
	}
}
