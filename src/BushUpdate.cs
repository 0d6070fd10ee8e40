/*
 * Plays a rustle and turns on touch bending for this bush when the player enters its footprint
 * during play. It takes over the single shared sound object from whichever bush held it before.
 */
using UnityEngine;

public class BushUpdate : MonoBehaviour
{
	bool BushNear;
	float BushNearUpdatePeriod=0.125f;
	bool LastBushNear;
	float BushNearTime=0;
	Transform t;
	float ColliderSizeMeanK;
	float ColliderSizeMeanKSqr;
	void Start () 
	{
		t=transform;
		Vector3 objectsSize=Helpers.GetSummaryBoundsOfAllObjectRenderers(t).size;
		// The footprint radius is half the mean of the x and z bounds sizes: 2 by 4 gives 1.5,
		// squared 2.25.
		ColliderSizeMeanK=(objectsSize.x+objectsSize.z)*0.5f*0.5f;
		ColliderSizeMeanKSqr=(ColliderSizeMeanK*ColliderSizeMeanK);
	}
	
	void SetTouchBendingActiveness(Transform tb, bool s)
	{
		TouchBendingCollision TouchBendingScript=tb.GetComponent<TouchBendingCollision>();
		TouchBendingScript.enabled=s;
	}
	
	void Update () {
		if (Interface.CurrentScreen==Interface.Screens.Play )
		{
			{
				if (Helpers.IsTransformBecomedNearTransform(Main.t, t, ColliderSizeMeanKSqr, ref BushNearTime, BushNearUpdatePeriod, ref LastBushNear, BushNear)==true)
				{
					// Turns off bending on the previous owner first, so only the last touched bush
					// bends.
					Transform SoundParent=Bushes.BushSoundTransform.parent;
					if (SoundParent)
					{
						SetTouchBendingActiveness(SoundParent, false);
					}
					Bushes.BushSoundTransform.position=t.position;
					Bushes.BushSoundTransform.parent=t;
					Helpers.PlaySoundWithRandomPitch(Bushes.BushesSoundSource);
					SetTouchBendingActiveness(t, true);
				}
			}
		}
	}
}
