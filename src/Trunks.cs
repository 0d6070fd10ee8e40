/*
 * Treats each child of the scene object Trunks as a trunk template and clones them in a shuffled
 * cycle under a given parent. It destroys the template holder when placement ends. LoadTrunksData
 * must run before InstantiateTrunk.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trunks : MonoBehaviour
{
	public static List <GameObject> TrunksPrefabs = new List <GameObject>();
	public static int TrunksVersionsCount;
	public static List <int> TrunksVersionsRandomList;
	public static int TrunksVersionsLastNumber;
	public static Transform TrunksTransform;
		
	public static void LoadTrunksData ()
	{
		TrunksTransform = GameObject.Find("Trunks").transform;
		TrunksVersionsCount = TrunksTransform.childCount;
		TrunksVersionsRandomList = Helpers.GenerateRandomNumbersList(TrunksVersionsCount);
		for(int i = 0; i < TrunksVersionsCount; i++)
		{
			TrunksPrefabs.Add(TrunksTransform.GetChild(i).gameObject);
		}
	}
	
	public static Transform InstantiateTrunk(Transform p)
	{
		// Cycles through templates in the random list's order, wrapping at its end.
		GameObject go = Instantiate(TrunksPrefabs[TrunksVersionsRandomList[TrunksVersionsLastNumber]]) as GameObject;
		Transform t = go.transform;
		t.position = p.position;
		t.eulerAngles = p.eulerAngles;
		t.parent = p;
		TrunksVersionsLastNumber++;
		if (TrunksVersionsLastNumber >= TrunksVersionsRandomList.Count) TrunksVersionsLastNumber = 0;
		return t;
	}
	
	public static void DestroyTrunksPrefabs()
	{
		// Destroying the holder removes every template child with it, while clones live under
		// other parents and remain.
		Destroy(TrunksTransform.gameObject);
		TrunksPrefabs.Clear();
	}
}
