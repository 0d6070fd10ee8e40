/*
 * Resolves a shot as an instant sphere cast when the bullet spawns. A creature hit receives damage
 * through SendMessageUpwards, and an impact effect matching the hit layer appears if the hit is
 * within LOD distance of the player.
 */
using UnityEngine;
// This script is simple projectile physics.
public class Bullet : MonoBehaviour {
	
	Transform t;
	public bool BulletActiveAfterHit;
	float distance = 500.0f; //this doesn't need to be that big
	public float damage=12;
	public bool UsesBulletImpacts=true;
	float BulletRaycastRadius=0.5f;
	
	void InstantiateImpactParticle(LayerMask cl, RaycastHit hit)
	{
		GameObject impactToBeCreated=null;
		// Layers values are layer indices rather than bit masks, so they are compared directly
		// with the hit object's layer.
		if (cl==Layers.StoneLayerMask)
		{
			impactToBeCreated=Main.StoneImpact;
		}
		else if (cl==Layers.TerrainLayerMask)
		{
			impactToBeCreated=Main.DirtImpact;
		}
		else if (cl==Layers.WoodLayerMask)
		{
			impactToBeCreated=Main.WoodImpact;
		}
		else if (cl==Layers.MetalLayerMask)
		{
			impactToBeCreated=Main.MetalImpact;
		}
		if (impactToBeCreated)
		{
			// The effect's up axis is aimed along the bullet direction mirrored off the surface,
			// and the effect is removed after 2 seconds.
			Vector3 reflected=Vector3.Reflect(t.forward, hit.normal);
			Quaternion rot=Quaternion.FromToRotation(Vector3.up, reflected);
			GameObject bulletImpact=Instantiate(impactToBeCreated, hit.point, rot) as GameObject;
			Destroy(bulletImpact, 2);
		}
	}
	
	void Start () {
		t=transform;
		RaycastHit BulletHit;
		if (Physics.SphereCast (t.position, BulletRaycastRadius, t.forward, out BulletHit, distance, Main.BulletsAndProjectilesRaycastLayers))//shoot the ray straight forward
		{
			LayerMask hitLayer=BulletHit.transform.gameObject.layer;
			if (hitLayer==Layers.CreatureLayerMask)//if creature
			{
				BulletHit.transform.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
			}
			if (UsesBulletImpacts==true)
			{
				if ((Main.t.position-BulletHit.point).sqrMagnitude<Main.LodDistanceSqr)
				{
					InstantiateImpactParticle(hitLayer, BulletHit);
				}
			}
		}
		// Bullets not marked to stay active are destroyed in the same frame; others linger for 1.5
		// seconds.
		if (BulletActiveAfterHit==false)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			Destroy (gameObject, 1.5f);
		}
	}
}
