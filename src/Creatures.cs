/*
 * Loads creature prefabs and sound clips from Resources into static lists. It then places one
 * creature in each cell of a square grid of batches and hands the grid to a Batches object, which
 * UpdateCreatures repositions each frame. InstantiateCreatures fixes the order: meshes first,
 * because batch creation picks prefabs by index into CreatureMesh, then sound counts and clips,
 * then batches. CreatureSoundsCount and CreatureSound are filled by Add, so their indices match
 * the enum values only when each loader runs once on empty lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Creatures : MonoBehaviour {

	public enum CreatureTypes {
		Bear=0,
		Bison,
		Boar,
		Wolf,
		FallowDeer,
		Rabbit,
		Stag,
		Count
	}

	/// <summary>
	/// Filled in the order FallowDeer, Wolf, Bison, Bear, Boar, Rabbit, Stag, which differs from
	/// CreatureTypes: index 1 is Wolf here but Bison in the enum.
	/// </summary>
	public static List<GameObject> CreatureMesh = new List<GameObject>();
	public static Batches CreaturesBatches = new Batches();
	public static List<CreatureUpdate> CreatureUpdateObject = new List<CreatureUpdate>();

	public static float BatchWidth = 120f;
	/// <summary>
	/// Static initializers run in text order, so this reads BatchWidth as 120 and yields 60.
	/// </summary>
	public static float BatchWidthHalf = BatchWidth*0.5f;
	
	public static float CreatureNearDistance = 25f;
	/// <summary>
	/// Squared value, 625, for comparing against squared distances.
	/// </summary>
	public static float CreatureNearDistanceSqr = CreatureNearDistance*CreatureNearDistance;
	public static float CreatureNearUpdatePeriod = 0.125f;
	public static float RatherNearDistance = 20f;

	/// <summary>
	/// Index i holds the clips of CreatureTypes value i, because LoadCreatureSounds appends and is
	/// called for each type in enum order.
	/// </summary>
	public static List<List<AudioClip>> CreatureSound = new List<List<AudioClip>>();
	public static List<int> CreatureSoundsCount = new List<int>();

	public enum CreatureStates {
		Idle=0,
		Walk,
		Run,
		Attack,
		Die,
		Count
	}

	/// <summary>
	/// Builds paths as Sounds/Creatures/&lt;Type&gt;/&lt;Type&gt;&lt;n&gt; with n starting at 1, so
	/// Bison with count 4 loads Bison1 to Bison4. A count of 0 appends an empty list, which keeps
	/// later indices aligned. A missing or non-audio resource is stored as null through the as
	/// cast. CreatureSoundsCount must already hold an entry for c, or the indexer throws.
	/// </summary>
	public static void LoadCreatureSounds (CreatureTypes c ) {
		string s = c.ToString();
		List<AudioClip> creatureClip = new List<AudioClip>();
		for(int i = 0; i < CreatureSoundsCount[(int)c]; i++) {
			string extra = (i+1).ToString();
			creatureClip.Add(Resources.Load("Sounds/Creatures/"+s+"/"+s + extra) as AudioClip);
		}
		CreatureSound.Add(creatureClip);
	}

	public static void LoadCreaturesMeshes () {
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/FallowDeer") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Wolf") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Bison") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Bear") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Boar") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Rabbit") as GameObject);
		CreatureMesh.Add(Resources.Load("Prefabs/Creatures/Stag") as GameObject);
	}

	/// <summary>
	/// Walks a fixed bone path and throws NullReferenceException if the prefab hierarchy is
	/// renamed. It attaches an audio source to the chest bone.
	/// </summary>
	public static void AddAudioSourceToBison (Transform t ) {
		Transform myT1 = t.FindChild("Scene_Root01");
		Transform myT2 = myT1.FindChild("Scene_Root0");
		Transform myT3 = myT2.FindChild("Scene_Root");
		Transform myT4 = myT3.FindChild("Quadruped_Skeleton");
		Transform myT5 = myT4.FindChild("Quadruped_Skeleton_GlobalSRT");
		Transform myT6 = myT5.FindChild("Quadruped_Skeleton_UpperBody");
		Transform myT7 = myT6.FindChild("Quadruped_Skeleton_SpineRoot");
		Transform myT8 = myT7.FindChild("Quadruped_Skeleton_Spine1");
		Transform myT9 = myT8.FindChild("Quadruped_Skeleton_Spine2");
		Transform myT10 = myT9.FindChild("Quadruped_Skeleton_Spine3");
		Transform myT11 = myT10.FindChild("Quadruped_Skeleton_Chest");
		Transform myT12 = myT11.FindChild("Quadruped_Skeleton_ChestEffector");
		Transform myT13 = myT12.FindChild("Quadruped_Skeleton_SpineRoot1");
		Transform myT14 = myT13.FindChild("Quadruped_Skeleton_Spine4");
		Transform myT15 = myT14.FindChild("Quadruped_Skeleton_Spine5");
		Transform myT16 = myT15.FindChild("Quadruped_Skeleton_Spine6");
		Transform myT17 = myT16.FindChild("Quadruped_Skeleton_Chest1");
		CreatureHelpers.AddAudioSourceToCreature(myT17);
	}

	/// <summary>
	/// Walks from Lod_0 down the wolf rig to the head bone by exact child names. A renamed bone
	/// leaves a null that the next FindChild call dereferences.
	/// </summary>
	public static void AddAudioSourceToWolf (Transform t ) {
		Transform myT1 = t.FindChild("STANDARD_WOLF_");
		Transform myT2 = myT1.FindChild("STANDARD_WOLF_ Spine");
		Transform myT3 = myT2.FindChild("STANDARD_WOLF_ Spine1");
		Transform myT4 = myT3.FindChild("STANDARD_WOLF_ Neck");
		Transform myT5 = myT4.FindChild("STANDARD_WOLF_ Neck1");
		Transform myT6 = myT5.FindChild("STANDARD_WOLF_ Neck2");
		Transform myT7 = myT6.FindChild("STANDARD_WOLF_ Head");

		CreatureHelpers.AddAudioSourceToCreature(myT7);
	}

	/// <summary>
	/// Same fixed walk on the bear rig, from pelvis to head.
	/// </summary>
	public static void AddAudioSourceToBear (Transform t ) {
		Transform myT1 = t.FindChild("BEAR_");
		Transform myT2 = myT1.FindChild("BEAR_ Pelvis");
		Transform myT3 = myT2.FindChild("BEAR_ Spine");
		Transform myT4 = myT3.FindChild("BEAR_ Spine1");
		Transform myT5 = myT4.FindChild("BEAR_ Neck");
		Transform myT6 = myT5.FindChild("BEAR_ Neck1");
		Transform myT7 = myT6.FindChild("BEAR_ Head");

		CreatureHelpers.AddAudioSourceToCreature(myT7);
	}

	/// <summary>
	/// The boar chain has a third neck bone before the head.
	/// </summary>
	public static void AddAudioSourceToBoar (Transform t ) {
		Transform myT1 = t.FindChild("BOAR_");
		Transform myT2 = myT1.FindChild("BOAR_ Pelvis");
		Transform myT3 = myT2.FindChild("BOAR_ Spine");
		Transform myT4 = myT3.FindChild("BOAR_ Spine1");
		Transform myT5 = myT4.FindChild("BOAR_ Neck");
		Transform myT6 = myT5.FindChild("BOAR_ Neck1");
		Transform myT7 = myT6.FindChild("BOAR_ Neck2");
		Transform myT8 = myT7.FindChild("BOAR_ Head");

		CreatureHelpers.AddAudioSourceToCreature(myT8);
	}

	public static void InstantiateCreaturesSounds () {
		// The list must be sized before the indexed assignments below.
		for(int i = 0; i < (int)CreatureTypes.Count; i++) {
			CreatureSoundsCount.Add(0);
		}
		CreatureSoundsCount[(int)CreatureTypes.Bear] = 1;
		CreatureSoundsCount[(int)CreatureTypes.Boar] = 2;
		CreatureSoundsCount[(int)CreatureTypes.FallowDeer] = 0;
		CreatureSoundsCount[(int)CreatureTypes.Wolf] = 1;
		CreatureSoundsCount[(int)CreatureTypes.Bison] = 4;
		CreatureSoundsCount[(int)CreatureTypes.Rabbit] = 0;
		CreatureSoundsCount[(int)CreatureTypes.Stag] = 0;
		// Loads in enum order so that CreatureSound indices equal the enum values.
		for(int i = 0; i < (int)CreatureTypes.Count; i++) {
			LoadCreatureSounds((CreatureTypes)i);
		}
	}
	
	/// <summary>
	/// Batches need CreatureMesh filled first, since prefab indices are drawn from its count.
	/// </summary>
	public static void InstantiateCreatures () {
		LoadCreaturesMeshes ();
		InstantiateCreaturesSounds ();
		InstantiateCreaturesBatches (5, BatchWidth);
	}

	public static void InstantiateCreaturesBatches (int BatchesRowCountK, float BatchObjectWidth) {
		// Parameters are assigned before InitValues. The loops below then read BatchesRowCount and
		// ObjectsOffset from the same object.
		CreaturesBatches.BatchesRowCountK = BatchesRowCountK;
		CreaturesBatches.BatchObjectWidth = BatchObjectWidth;
		CreaturesBatches.BatchesSphereRadius = Settings.worldRadius;
		// One object per batch cell, so the two inner loops run once and each creature's offset is
		// zero minus ObjectsOffset.
		CreaturesBatches.BatchObjectsRowCount = 1;
		CreaturesBatches.BatchesObjectsNearLocationBaseTurnedOff = false;
		CreaturesBatches.InitValues ();

		List<Vector3> tempOffsets = new List<Vector3>();
		
		// These values are used as indices into CreatureMesh and are cycled with modulo below.
		// With 7 entries, the eighth creature reuses the first drawn index. An empty list would
		// make the modulo divide by zero.
		List<int> lotteryNumbers = Helpers.GenerateRandomNumbersList(CreatureMesh.Count);
		int positionsCount = lotteryNumbers.Count;
		int currentNumberIndex = 0;
		
		for(int y = 0; y < CreaturesBatches.BatchesRowCount; ++y) {
			for(int x = 0; x < CreaturesBatches.BatchesRowCount; ++x) {
				// Only grid cells inside the batch circle get a parent and a creature.
				if(CreaturesBatches.IsPositionNumberInsideBatchCircle(x, y)){
					Transform batchParent = new GameObject("CreaturesBatch").transform;
					for(int i = 0; i < CreaturesBatches.BatchObjectsRowCount; ++i) {
						for(int j = 0; j < CreaturesBatches.BatchObjectsRowCount; ++j) {
							int num = lotteryNumbers[currentNumberIndex%positionsCount];
							currentNumberIndex++;

							Vector3 tempVector3 = new Vector3(j*CreaturesBatches.BatchObjectWidth,0f, i*CreaturesBatches.BatchObjectWidth)-CreaturesBatches.ObjectsOffset;
							tempOffsets.Add(tempVector3);
							
							Transform t = (Instantiate(CreatureMesh[num]) as GameObject).transform;
							t.parent = batchParent;
							Transform creatureSceneT = t.FindChild("Lod_0");
							
							// These numbers follow CreatureMesh load order, not CreatureTypes: 1
							// Wolf, 2 Bison, 3 Bear, 4 Boar. Other prefabs get no audio source
							// here.
							if(num == 1) AddAudioSourceToWolf(creatureSceneT);
							else if(num == 2) AddAudioSourceToBison(creatureSceneT);
							else if(num == 3) AddAudioSourceToBear(creatureSceneT);
							else if(num == 4) AddAudioSourceToBoar(creatureSceneT);

							// The offset is rotated by the prefab's own rotation before it is
							// added, so it acts along the creature's local axes.
							t.position += t.rotation*tempVector3;

							// Holds null for a prefab that has no CreatureUpdate component.
							CreatureUpdateObject.Add(t.GetComponent<CreatureUpdate>());
						}
					}
					CreaturesBatches.BatchesEntities.Add(batchParent);
				}
			}
		}
		// Offsets were recorded one per creature, in creation order.
		CreaturesBatches.BatchObjectsOffsets = tempOffsets;
	}

	public static void UpdateCreatures () {
		CreaturesBatches.UpdateBatchesPositions();
	}
}
