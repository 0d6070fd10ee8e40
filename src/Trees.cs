/*
 * Gathers eleven named scene objects as tree templates and clones them for terrain slots in a
 * shuffled cycle. It destroys the templates once placement is done. LoadTreesData must run before
 * InstantiateTree, because the clone index reads TreesTypesRandomList.
 * TerrainObject.InstantiateTerrainBatches calls InstantiateTree for each tree slot and
 * RemoveTreesPrefabs afterwards. Each clone takes the given transform's position and rotation,
 * becomes its child, and may receive a bird batch.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trees : MonoBehaviour
{
	public static List <GameObject> Tree = new List <GameObject>();
	public static List <int> TreesTypesRandomList;
	public static int TreesTypesLastNumber;
	public static GameObject OakPrefab;
	public static GameObject PinePrefab;
	public static GameObject FirTree1Prefab;
	public static GameObject FirTree2Prefab;
	public static GameObject FirTree3Prefab;
	public static GameObject Tree1Prefab;
	public static GameObject Tree2Prefab;
	public static GameObject Tree3Prefab;
	public static GameObject Tree4Prefab;
	public static GameObject Tree5Prefab;
	public static GameObject Tree6Prefab;
		
	/// <summary>
	/// The random list sets the order of the tree types and the wrap point of the cycle.
	/// </summary>
	public static void LoadTreesData()
	{
		LoadTreesMeshes();
		TreesTypesRandomList = Helpers.GenerateRandomNumbersList(Tree.Count);
	}
	
	public static void LoadTreesMeshes()
	{
		// GameObject.Find returns only active objects, so each named template must be active in
		// the scene at load time.
		OakPrefab = GameObject.Find("Oak");
		Tree.Add(OakPrefab);
		
		PinePrefab = GameObject.Find("Pine");
		Tree.Add(PinePrefab);
		
		FirTree1Prefab = GameObject.Find("FirTree1");
		Tree.Add(FirTree1Prefab);
		
		FirTree2Prefab = GameObject.Find("FirTree2");
		Tree.Add(FirTree2Prefab);
		
		FirTree3Prefab = GameObject.Find("FirTree3");
		Tree.Add(FirTree3Prefab);
		
		Tree1Prefab = GameObject.Find("Tree1");
		Tree.Add(Tree1Prefab);
		
		Tree2Prefab = GameObject.Find("Tree2");
		Tree.Add(Tree2Prefab);

		Tree3Prefab = GameObject.Find("Tree3");
		Tree.Add(Tree3Prefab);
		
		Tree4Prefab = GameObject.Find("Tree4");
		Tree.Add(Tree4Prefab);
		
		Tree5Prefab = GameObject.Find("Tree5");
		Tree.Add(Tree5Prefab);
		
		Tree6Prefab = GameObject.Find("Tree6");
		Tree.Add(Tree6Prefab);
	}
	
	public static Transform InstantiateTree(Transform p)
	{
		// Trees are taken in the random order of TreesTypesRandomList.
		GameObject go = Instantiate(Tree[TreesTypesRandomList[TreesTypesLastNumber]]) as GameObject;
		Transform t = go.transform;
		t.position = p.position;
		t.eulerAngles = p.eulerAngles;
		t.parent = p;
		
		// Birds attach only to copies of the first template in that order, up to the batch limit.
		if(TreesTypesLastNumber == 0 && Birds.BirdsInstantiatedCount < Birds.BirdsBatchesCount)
		{
			Birds.InstantiateBirdsBatch(t);
		}
		
		TreesTypesLastNumber++;
		// With eleven templates the index runs from 0 to 10 and then wraps, so every eleventh tree
		// comes from the first template in the order.
		if (TreesTypesLastNumber >= TreesTypesRandomList.Count) TreesTypesLastNumber = 0;
		return t;
	}
	
	public static void RemoveTreesPrefabs()
	{
		// The clones are separate objects under batch parents, so destroying the templates leaves
		// them in place.
		Destroy(OakPrefab);
		Destroy(PinePrefab);
		Destroy(FirTree1Prefab);
		Destroy(FirTree2Prefab);
		Destroy(FirTree3Prefab);
		Destroy(Tree1Prefab);
		Destroy(Tree2Prefab);
		Destroy(Tree3Prefab);
		Destroy(Tree4Prefab);
		Destroy(Tree5Prefab);
		Destroy(Tree6Prefab);	
	}
}
