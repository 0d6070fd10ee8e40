/*
 * Keeps a disc of terrain tiles around the player on a spherical world by reusing a fixed set of
 * tile transforms. InitValues derives the sizes, and InitBatchesPositions lays every tile out once
 * while caching each cell's offset and terrain rotation. UpdateBatchesPositions, run repeatedly,
 * finds the tile nearest Main.ct. When that tile changes, tiles farther than k from it are moved
 * into unoccupied cells around it, and their objects are re-rotated and creatures reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Batches
{
	public float BatchesSphereRadius;
	public int BatchesRowCountK;
	public List<Transform> BatchesEntities=new List<Transform>();
	public int LastBatchNearest=-1;
	public int Nearest=-1;
	public float BatchWidth;
	public float BatchWidthHalf;
	public int BatchesRowCount;
	public float BatchesRowCountHalf;
	public float k;
	public float kSqr;
	public float pkSqr;
	public List<Vector3> BatchesToPositions=new List<Vector3>();
	public List<Quaternion> BatchesToRotations=new List<Quaternion>();
	public List<int> TempBatches=new List<int>();
	public int BatchObjectsRowCount;
	public float BatchObjectsRowCountHalf;
	public int BatchObjectsCount;
	public float BatchObjectWidth;
	public Vector3 ObjectsOffset;
	public float sk;
	public float skSqr;
	public Vector2 CentralBatch;
	
	public List<Vector3> gp=new List<Vector3>();
	
	public List<Vector3> BatchObjectsOffsets=new List<Vector3>();
	public List<List<Transform>> BatchAdditionalObjects=new List<List<Transform>>();
	
	public bool BatchesObjectsNearLocationBaseTurnedOff=true;
	public bool RotateBatchesObjects=true;
	public bool OffsetBatchesObjects=true;
	
	public void InitValues()
	{
		BatchWidth=BatchObjectWidth*BatchObjectsRowCount;//calculation of widths
		BatchWidthHalf=BatchWidth*0.5f;
		ObjectsOffset=new Vector3(BatchWidthHalf, 0, BatchWidthHalf);
		BatchObjectsRowCountHalf=BatchObjectsRowCount*0.5f;
		// Forces an odd row count so there is a central cell: K=6 or 7 gives 7, K=8 gives 9.
		BatchesRowCount=BatchesRowCountK-(BatchesRowCountK%2)+1;
		BatchesRowCountHalf=BatchesRowCount*0.5f;
		BatchObjectsCount=BatchObjectsRowCount*BatchObjectsRowCount;
		// sk is the disc radius in cells; with 7 rows sk=3 and CentralBatch is (3,3).
		// k=sk*BatchWidth is that radius in world units, beyond which a tile counts as free to
		// move.
		sk=(BatchesRowCount-1)*0.5f;// radius calc
		skSqr=sk*sk;
		CentralBatch=new Vector2(sk, sk);
		k=sk*BatchWidth;
		kSqr=k*k;
		float pk=BatchWidthHalf*Main.DiagonalK;
		pkSqr=pk*pk;
	}
	
	/// <summary>
	/// Offsets and rotations cached on the first layout in grid-loop cell order, so later layouts
	/// need no terrain sampling.
	/// </summary>
	List<Vector3> ap=new List<Vector3>();
	List<Quaternion> ar=new List<Quaternion>();
	
	/// <summary>
	/// Fills BatchesToPositions and BatchesToRotations with the disc cells around p that no tile
	/// occupies. While Nearest is -1 it steps out from p and caches each cell; afterwards it
	/// rebuilds cells from the cache in the nearest tile's LookRotation frame.
	/// </summary>
	public void UpdateBatchesPositionsAndRotationsData(Vector3 p)
	{
		BatchesToPositions.Clear();
		BatchesToRotations.Clear();	
		int TempNumber=0;
		for(int zn=0;zn<BatchesRowCount;zn++)
		{
			for(int xn=0;xn<BatchesRowCount;xn++)
			{
				if (IsPositionNumberInsideBatchCircle(xn, zn)==true)
				{
					Vector3 pos;
					Vector2 CentralBatchOffset=GetBatchCentralOffset(xn, zn);
					if (Nearest==-1)
					{
						pos =BatchesHelpers.GetBatchPosition(p, BatchWidth, (int)CentralBatchOffset.x, (int)CentralBatchOffset.y);
						// Stores the offset in p's own frame (inverse LookRotation of its
						// direction) so it can be re-applied around any other tile.
						ap.Add(Quaternion.Inverse(Quaternion.LookRotation(p.normalized))*(pos-p));
					}
					else
					{
						pos=BatchesEntities[Nearest].position+Quaternion.LookRotation(BatchesEntities[Nearest].position.normalized)*ap[TempNumber];
					}
					// Cells that Helpers.PositionNearPosition matches in gp within pkSqr are
					// skipped, so a queued position never lands on an existing tile; queued points
					// are pushed onto the sphere of radius Settings.worldRadius.
					if (Helpers.PositionNearPosition (gp, pos, pkSqr)==-1)
					{
						BatchesToPositions.Add (pos.normalized*Settings.worldRadius);
						Quaternion r;
						if (Nearest==(-1))
						{
							r=TerrainHit.GetRotationOnTerrain (pos);
							ar.Add(r);
						}
						else
						{
							r=Quaternion.LookRotation(BatchesEntities[Nearest].position.normalized)*ar[TempNumber];
						}
						BatchesToRotations.Add (r);
					}
					// Counts every disc cell, queued or skipped, so the index stays in step with
					// the cached ap entries.
					TempNumber++;
				}
			}
		}
	}
	
	public void UpdateBatchesPositionsList()
	{
		gp.Clear()	;
		for(int i=0;i<BatchesEntities.Count;i++)
		{
			Vector3 TempPos=BatchesEntities[i].position;
			gp.Add (TempPos);
		}
	}
	
	/// <summary>
	/// Collects indices of tiles farther than k from the nearest tile, which are the ones free to
	/// move; Nearest must be a valid index into gp, which UpdateBatchesPositions checks first.
	/// </summary>
	public void UpdateTempBatchesList()
	{
		TempBatches.Clear();
		for(int i=0;i<gp.Count;i++)
		{
			if ((gp[Nearest] -gp[i]).sqrMagnitude>kSqr)
			{
				TempBatches.Add (i);
			}
		}
	}
	
	/// <summary>
	/// With 7 rows (sk=3), offsets where dx²+dz² is at most 9 give 7 + 2×5 + 2×5 + 2×1 = 29 cells.
	/// </summary>
	public int GetBatchesCount()
	{
		int count=0;
		for(int zn=0;zn<BatchesRowCount;zn++)
		{
			for(int xn=0;xn<BatchesRowCount;xn++)
			{
				if (IsPositionNumberInsideBatchCircle(xn, zn)==true)
				{
					count++;
				}
			}
		}
		return count;
	}
	
	public Vector2 GetBatchCentralOffset(int txn, int tzn)
	{
		Vector2 central =new Vector2(txn, tzn)-CentralBatch;
		return central;
	}
	
	public bool IsPositionNumberInsideBatchCircle(int txn, int tzn)
	{
		bool t=false;
		Vector2 central=GetBatchCentralOffset (txn, tzn);
		float sqrM=central.sqrMagnitude;
		// Approximately lets rim cells such as offset (0,-3) with sk=3 count as inside despite
		// float error.
		if (sqrM<=skSqr || Mathf.Approximately(sqrM,skSqr)==true)
		{
			t=true;
		}
		return t;
	}
	
	public int GetOneBatchObjectsCount()
	{
		int objectsCount=BatchObjectsRowCount*BatchObjectsRowCount;
		return objectsCount;
	}
	
	public void SetBatchesPositionsAndRotations()
	{
		// Does nothing while LastBatchNearest is -1. UpdateBatchesPositions sets it only after its
		// first UpdateBatchesDynamically call, so the first nearest-tile change moves no tiles.
		if (LastBatchNearest!=-1)
		{
			int TempNumber=0;
			// Pairs queued cells with free tiles in order and stops at the shorter list, so extra
			// cells stay empty and extra far tiles stay put.
			for(int i=0;i<BatchesToPositions.Count && TempNumber<TempBatches.Count;i++, TempNumber++)
			{
				Vector3 BatchPosition=BatchesToPositions[i];
				int BatchNumber=TempBatches[TempNumber];
				BatchesEntities[BatchNumber].position=BatchPosition;
				BatchesEntities[BatchNumber].rotation=BatchesToRotations[i];
				if (RotateBatchesObjects==true)
				{
					RotateBatchObjectsOnTerrain (BatchNumber);
				}
				ResetCreaturesStates(BatchNumber);
			}
			if (BatchesObjectsNearLocationBaseTurnedOff==true)
			{
				SetBatchesObjectsNearPointTurnedOff(Main.LocationBasePosition, Main.LocationBaseVegetationOffsetSqr);
			}
			
		}
	}
	
	/// <summary>
	/// Adds a random yaw on top of the current rotation of the first BatchObjectsCount children and
	/// of this tile's extra objects.
	/// </summary>
	public void RotateBatchObjectsOnTerrain(int BatchNumber)
	{
		Transform SingleBatch=BatchesEntities[BatchNumber];
		int childCount=SingleBatch.childCount;
		for(int i=0;i<childCount && i<BatchObjectsCount;i++)
		{
			Transform child=SingleBatch.GetChild(i);
			child.localRotation*=Quaternion.Euler (0, UnityEngine.Random.Range(0f, 360f), 0f);//randomize island vegetation rotation
		}
		if (BatchAdditionalObjects.Count>BatchNumber)
		{
			for(int i=0;i<BatchAdditionalObjects[BatchNumber].Count;i++)
			{
				Transform child=BatchAdditionalObjects[BatchNumber][i];
				child.localRotation*=Quaternion.Euler (0, UnityEngine.Random.Range(0f, 360f), 0f);//randomize island vegetation rotation
			}
		}
	}
	
	public void InitBatchesPositions(Vector3 p)
	{
		UpdateBatchesPositionsAndRotationsData(p);
		SetBaseBatchesPositionsAndRotations (p);
	}
	
	public void SetBaseBatchesPositionsAndRotations(Vector3 NearestBatchPosition)
	{
		for(int i=0;i<BatchesEntities.Count && i<BatchesToPositions.Count;i++)
		{
			BatchesEntities[i].position=BatchesToPositions[i];
			BatchesEntities[i].rotation=BatchesToRotations[i];
			if (RotateBatchesObjects==true)
			{
				RotateBatchObjectsOnTerrain (i);
			}
		}
		if (BatchesObjectsNearLocationBaseTurnedOff==true)
		{
			SetBatchesObjectsNearPointTurnedOff(Main.LocationBasePosition, Main.LocationBaseVegetationOffsetSqr);
		}
	}
	
	/// <summary>
	/// Order matters: the free-tile list and the queued cells must both be built for the current
	/// Nearest before they are paired.
	/// </summary>
	public void UpdateBatchesDynamically(Vector3 NearestBatchPosition)
	{
		UpdateTempBatchesList();
		UpdateBatchesPositionsAndRotationsData(NearestBatchPosition);
		SetBatchesPositionsAndRotations();
	}
	
	public void ResetCreaturesStates(int bn)
	{
		CreatureUpdate[] creatures=BatchesEntities[bn].GetComponentsInChildren<CreatureUpdate>();
		for(int i=0;i<creatures.Length;i++)
		{
			creatures[i].Died=false;
			creatures[i].currentDamage=0;
			creatures[i].SpottedEnemy=false;
		}
	}
	
	/// <summary>
	/// Hides objects within sqrt(dSqr) of p and shows all others; if p lies farther than k from the
	/// nearest tile everything is shown, and before any nearest tile is known the distance test
	/// always applies.
	/// </summary>
	public void SetBatchesObjectsNearPointTurnedOff(Vector3 p, float dSqr)
	{
		bool PointNear=true;
		if (Nearest!=-1)
		{
			PointNear=(p-BatchesEntities[Nearest].position).sqrMagnitude<=kSqr;
		}
		for(int BatchN=0;BatchN<BatchesEntities.Count;BatchN++)
		{
			Transform SingleBatch=BatchesEntities[BatchN];
			int childCount=SingleBatch.childCount;
			for(int j=0;j<BatchObjectsCount;j++)
			{
				for(int i=0;i<childCount && i<BatchObjectsCount;i++)
				{
					Transform child=SingleBatch.GetChild(i);
					bool active=true;
					if (PointNear==true)
					{
						active=(p-child.position).sqrMagnitude>dSqr;
					}
					GameObject obj=child.gameObject;
					if (obj.activeSelf!=active)
					{
						obj.SetActive(active);
					}
				}
			}
			if (BatchAdditionalObjects.Count>BatchN)
			{
				for(int i=0;i<BatchAdditionalObjects[BatchN].Count;i++)
				{
					Transform child=BatchAdditionalObjects[BatchN][i];
					bool active=true;
					if (PointNear==true)
					{
						active=(p-child.position).sqrMagnitude>dSqr;
					}
					GameObject obj=child.gameObject;
					if (obj.activeSelf!=active)
					{
						obj.SetActive(active);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Re-lays tiles only when the nearest index changes, so moving within one tile costs no
	/// recycling.
	/// </summary>
	public void UpdateBatchesPositions()
	{
		UpdateBatchesPositionsList();
		Nearest=Helpers.FindNearestPositionFromList(gp, Main.ct.position);
		if (Nearest!=-1 && LastBatchNearest!=Nearest)
		{
			Vector3 NearestBatchPosition=BatchesEntities[Nearest].position;
			UpdateBatchesDynamically(NearestBatchPosition);
			LastBatchNearest=Nearest;
		}
	}
}
