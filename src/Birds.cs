/*
 * Spawns one bird flock from Main.BirdsPrefab as a child of the given tile, 25 units above it
 * locally, and counts spawns in a static total.
 */
using System;
using UnityEngine;

[Serializable]
public class Birds : MonoBehaviour
{
	public static int BirdsInstantiatedCount;
	public static int BirdsBatchesCount=5;
	
	public static void InstantiateBirdsBatch(Transform t)
	{
		Transform obj=(Instantiate(Main.BirdsPrefab) as GameObject).transform;
		obj.parent=t;//parent optimization
		obj.localPosition=new Vector3(0, 25, 0);
		obj.localEulerAngles=new Vector3(0, 0, 0);
		obj.localScale=new Vector3(1, 1, 1);
		BirdsInstantiatedCount++;
	}
}
