using UnityEngine;
using System.Collections.Generic;

public class Stones : MonoBehaviour
{	
	public static List <GameObject> StonesPrefabs = new List <GameObject>();
	public static int StonesVersionsCount;
	public static List <int> StonesVersionsRandomList;
	public static int StonesVersionsLastNumber;
	public static Transform StonesTransform;
		
	/// <summary>
	/// Every child of the scene object "Stones" becomes a template; they are used in a random order.
	/// </summary>
	public static void LoadStonesData ()
	{
		StonesTransform = GameObject.Find("Stones").transform;
		StonesVersionsCount = StonesTransform.childCount;
		StonesVersionsRandomList = Helpers.GenerateRandomNumbersList(StonesVersionsCount);
		for(int i = 0; i < StonesVersionsCount; i++)
		{
			StonesPrefabs.Add(StonesTransform.GetChild(i).gameObject);
		}
	}
	
	public static Transform InstantiateStone(Transform p)
	{
		// Cycles through the templates in the random list's order, wrapping at its end.
		GameObject go = Instantiate(StonesPrefabs[StonesVersionsRandomList[StonesVersionsLastNumber]]) as GameObject;
		Transform t = go.transform;
		t.position = p.position;
		t.eulerAngles = p.eulerAngles;
		// Copies the parent's pose before parenting, so the stone sits at the batch origin until
		// the caller offsets it.
		t.parent = p;
		StonesVersionsLastNumber++;
		if (StonesVersionsLastNumber >= StonesVersionsRandomList.Count) StonesVersionsLastNumber = 0;
		return t;
	}
	
	public static void DestroyStonesPrefabs()
	{
		// Destroys the template root; call only after all stones are placed.
		Destroy(StonesTransform.gameObject);
		StonesPrefabs.Clear();
	}
}
