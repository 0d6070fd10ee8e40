/*
 * Holds three bush templates found in the scene by name, a random cycling order over them, and one
 * shared rustle sound that BushUpdate moves between bushes. LoadBushesData loads the templates
 * before building the order, because the order's length comes from BushMesh.Count, and it must run
 * before InstantiateBush.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bushes : MonoBehaviour {
	public static List<GameObject> BushMesh=new List<GameObject>();
	public static AudioSource BushesSoundSource;
	public static Transform BushSoundTransform;
	public static List<int> BushesTypesRandomList;
	public static int BushesTypesLastNumber;
	public static GameObject Bush1Prefab;
	public static GameObject Bush2Prefab;
	public static GameObject Bush3Prefab;
	public static void LoadBushesData()
	{
		LoadBushesMeshes();
		BushesTypesRandomList=Helpers.GenerateRandomNumbersList(BushMesh.Count);
		LoadBushesSound();
	}
	
	public static void LoadBushesSound()
	{
		BushSoundTransform=new GameObject("BushSound").transform;
		BushesSoundSource=BushSoundTransform.gameObject.AddComponent<AudioSource>();
		BushesSoundSource.rolloffMode=AudioRolloffMode.Linear;
		BushesSoundSource.playOnAwake=false;
		// The rustle plays at half the effects volume and fades linearly with distance;
		// playOnAwake is off, so it sounds only when triggered.
		BushesSoundSource.volume=Main.SoundEffectsVolume*0.5f;
		BushesSoundSource.clip=Resources.Load ("Sounds/BushRustle") as AudioClip;
	}

	public static void LoadBushesMeshes()
	{
		Bush1Prefab=GameObject.Find ("Bush1");
		BushMesh.Add (Bush1Prefab);
		Bush2Prefab=GameObject.Find ("Bush2");
		BushMesh.Add (Bush2Prefab);
		Bush3Prefab=GameObject.Find ("Bush3");
		BushMesh.Add (Bush3Prefab);
	}

	public static Transform InstantiateBush(Transform p)
	{
		// Cycles through bush types in the random order, wrapping to the first after the last.
		Transform bush=((Instantiate(BushMesh[BushesTypesRandomList[BushesTypesLastNumber]]) as GameObject).transform);
		bush.position=p.position;
		bush.eulerAngles=p.eulerAngles;
		bush.parent=p;
		BushesTypesLastNumber++;
		if (BushesTypesLastNumber>=BushesTypesRandomList.Count)
		{
			BushesTypesLastNumber=0;
		}
		// BushUpdate goes on the Lod_0 child, so the footprint and proximity checks use that child
		// rather than the bush root.
		bush.FindChild("Lod_0").gameObject.AddComponent<BushUpdate>();
		return bush;
	}
	
	public static void RemoveBushesPrefabs()
	{
		Destroy (Bush1Prefab);
		Destroy (Bush2Prefab);
		Destroy (Bush3Prefab);
	}
}
