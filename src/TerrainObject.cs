/*
 * Builds the terrain's scattered objects. It loads the stone and trunk templates and finds the
 * scene's Terrain object. It then configures the shared Batches grid and fills each batch inside
 * the batch circle with a 5 × 5 grid of slots, some of which hold a cloned stone, tree, bush or
 * trunk. Slot kinds come from slicing one random number list by fixed fractions of the slot total.
 * Once the batches are built, the templates are removed and the offsets and per-batch object lists
 * go to TerrainBatches, which UpdateTerrain asks to update positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainObject : MonoBehaviour
{
	public static Material TerrainMaterial;
	public static Transform TerrainTransform;
	public static Batches TerrainBatches = new Batches();
	public static float TerrainBatchWidth = 15.0f;
	public static float TreesCountK = 0.2f;
	public static float BushesCountK = 0.075f;
	public static float StonesCountK = 0.05f;
	public static float TrunksCountK = 0.05f;

	
	public static void LoadTerrainMaterial()
	{
		TerrainMaterial = Resources.Load("Materials/Terrain") as Material;
	}
	
	/// <summary>
	/// Only stone and trunk templates load here, so tree and bush templates must already be loaded
	/// before InstantiateTerrain runs.
	/// </summary>
	public static void LoadTerrainData()
	{
		Stones.LoadStonesData();
		Trunks.LoadTrunksData();
	}
	
	public static void InstantiateTerrain()
	{
		LoadTerrainData();
		TerrainTransform = GameObject.Find("Terrain").transform;
		InstantiateTerrainBatches(7, TerrainBatchWidth);
	}
	
	public static void InstantiateTerrainBatches(int BatchesRowCountK, float BatchObjectWidth)
	{
		TerrainBatches.BatchesRowCountK 			= BatchesRowCountK;
		TerrainBatches.BatchObjectWidth 			= BatchObjectWidth;
		TerrainBatches.BatchesSphereRadius 		 	= Settings.worldRadius;
		// The loops below visit 5 × 5 = 25 slots in each batch.
		TerrainBatches.BatchObjectsRowCount 		= 5;
		
		TerrainBatches.InitValues();

		List <Vector3> tmpObjectsOffsets = new List<Vector3>();
		List <List <Transform>> tmpAdditionalObjects = new List <List <Transform>>();
	
		int BatchesCount = TerrainBatches.GetBatchesCount();
		int OneBatchObjectsCount = TerrainBatches.GetOneBatchObjectsCount();
		int ObjectsCount = BatchesCount * OneBatchObjectsCount;
		
		// These are fractions of the slot total, truncated. With 2500 slots this gives 500 trees,
		// 187 bushes, 125 stones and 125 trunks, leaving 1563 slots empty.
		int TreesCount = (int)(TreesCountK * ObjectsCount);
		int BushesCount = (int)(BushesCountK * ObjectsCount);
		int StonesCount = (int)(StonesCountK * ObjectsCount);
		int TrunksCount = (int)(TrunksCountK * ObjectsCount);
		
		List <int> SummaryRandomNumbersList = Helpers.GenerateRandomNumbersList(ObjectsCount);
		
		// Each kind takes the next block from the front of the same list, so the four kinds draw
		// from non-overlapping ranges of it.
		List <int> TreesPositions = SummaryRandomNumbersList.GetRange(0, TreesCount);
		SummaryRandomNumbersList.RemoveRange(0, TreesCount);
		
		List <int> BushesPositions = SummaryRandomNumbersList.GetRange(0, BushesCount);
		SummaryRandomNumbersList.RemoveRange(0, BushesCount);
		
		List <int> StonesPositions = SummaryRandomNumbersList.GetRange(0, StonesCount);
		SummaryRandomNumbersList.RemoveRange(0, StonesCount);
		
		List <int> TrunksPositions = SummaryRandomNumbersList.GetRange(0, TrunksCount);
		SummaryRandomNumbersList.RemoveRange(0, TrunksCount);
		
		int BatchCounter = 0;
		for(int y = 0; y < TerrainBatches.BatchesRowCount; y++)
		{
			for(int x = 0; x < TerrainBatches.BatchesRowCount; x++)
			{
				if (TerrainBatches.IsPositionNumberInsideBatchCircle(x,y) == true)
				{
					tmpAdditionalObjects.Add(new List<Transform>());	
					//Batch Parent
					Transform BatchTransformMain = new GameObject("TerrainBatch").transform;
					
					for(int yy = 0; yy < TerrainBatches.BatchObjectsRowCount; yy++)
					{				
						int yOffset = yy * TerrainBatches.BatchObjectsRowCount;		
						for(int xx = 0; xx < TerrainBatches.BatchObjectsRowCount; xx++)
						{
							int CurrentObjectNum = yOffset + xx;
							// This is the global slot number. For example, with 25 slots per
							// batch, batch 2, yy 1 and xx 3 give 2 × 25 + 1 × 5 + 3 = 58.
							int CurrentObjectNumSummary = (BatchCounter * OneBatchObjectsCount) + CurrentObjectNum;
							bool IsTree = TreesPositions.Contains(CurrentObjectNumSummary);
							bool IsBush = BushesPositions.Contains(CurrentObjectNumSummary);
							bool IsStone = StonesPositions.Contains(CurrentObjectNumSummary);
							bool IsTrunk = TrunksPositions.Contains(CurrentObjectNumSummary);

							Vector3 ObjectPositionOffset = new Vector3(xx * TerrainBatches.BatchObjectWidth, 0.0f, yy * TerrainBatches.BatchObjectWidth) - TerrainBatches.ObjectsOffset;
							// An offset is stored for every slot, empty ones included, in visiting
							// order.
							tmpObjectsOffsets.Add(ObjectPositionOffset);
							
							bool AddObject = (IsTree == true || IsBush == true || IsStone == true || IsTrunk == true);

							Transform t = null;
							
							if (AddObject == true)
							{
								// If a number appears in more than one list, stones win over
								// trees, trees over bushes, and bushes over trunks.
								if (IsStone == true) t = Stones.InstantiateStone(BatchTransformMain);
								else
								if (IsTree == true) t = Trees.InstantiateTree(BatchTransformMain);
								else
								if (IsBush == true) t = Bushes.InstantiateBush(BatchTransformMain);
								else
								if (IsTrunk == true) t = Trunks.InstantiateTrunk(BatchTransformMain);
								
								// The clone starts at the new batch parent's position, which is
								// the origin, so this line places it at its grid offset.
								t.position += ObjectPositionOffset;

								if (TerrainBatches.OffsetBatchesObjects == true)
								{
									// One random value is used for both x and z, so the shift runs
									// diagonally, up to a quarter of BatchWidthHalf either way.
									float randomOffset = UnityEngine.Random.Range(-0.5f, 0.5f) * TerrainBatches.BatchWidthHalf * 0.5f;
									t.position += BatchTransformMain.rotation * new Vector3(randomOffset, 0.0f, randomOffset);
								}
								
								// BatchCounter counts only batches inside the circle, so this list
								// index matches the batch's index in BatchesEntities.
								tmpAdditionalObjects[BatchCounter].Add(t);
							}	
						}
					}
					
					TerrainBatches.BatchesEntities.Add(BatchTransformMain);
					BatchCounter++;
				}
			}
		}
		
		// Templates are removed only after every batch is filled, so any later placement needs the
		// template data loaded again.
		Bushes.RemoveBushesPrefabs();
		Trees.RemoveTreesPrefabs();
		Stones.DestroyStonesPrefabs();
		Trunks.DestroyTrunksPrefabs();
		
		TerrainBatches.BatchObjectsOffsets = tmpObjectsOffsets;
		TerrainBatches.BatchAdditionalObjects = tmpAdditionalObjects;	
	}
	
	public static void UpdateTerrain()
	{
		TerrainBatches.UpdateBatchesPositions();
	}
}
