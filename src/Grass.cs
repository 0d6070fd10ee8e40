/*
 * Clones a scene grass object into a grid of batches and drives the shared grass materials: wind
 * values once at load, and a flattening position from Main.t every frame. The scene template is
 * read before the batches are built. It is destroyed only after all clones exist, since each clone
 * is instantiated from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grass : MonoBehaviour {

	public static GameObject GrassModel;
	public static float GrassFlatteningDistance = 4.5f;
	public static Color GrassColor = new Color(120f/255f, 160f/255f, 70f/255f, 1f);
	public static float GrassWindForce = 0.03f;
	public static List<Material> GrassMaterials = new List<Material>();
	public static Batches GrassBatches = new Batches();
	public static float GrassBatchWidth = 9f;

	public static void LoadGrassData () {
		GrassModel = GameObject.Find("GrassBatch");
		Transform lodZero = GrassModel.transform.FindChild("Lod_0");
		// Shared materials, so values set here reach every clone. BranchBase must exist;
		// BranchLeaf is optional.
		GrassMaterials.Add(lodZero.FindChild("BranchBase").renderer.sharedMaterial);
		Transform BranchLeaf = lodZero.FindChild("BranchLeaf");
		if(BranchLeaf != null) {
			GrassMaterials.Add(BranchLeaf.renderer.sharedMaterial);
		}
		for(int i = 0; i < GrassMaterials.Count; ++i) {
			GrassMaterials[i].SetFloat("WindForce",GrassWindForce);
			GrassMaterials[i].SetFloat("WindDistance", Main.WindDistance);
		}
	}
	
	public static void InstantiateGrass () {
		LoadGrassData ();
		InstantiateGrassBatches (7, GrassBatchWidth);
	}

	public static void InstantiateGrassBatches (int BatchesRowCountK, float BatchObjectWidth) {
		GrassBatches.BatchesRowCountK = BatchesRowCountK;
		GrassBatches.BatchObjectWidth = BatchObjectWidth;
		GrassBatches.BatchesSphereRadius = Settings.worldRadius;
		// Each batch cell holds a 2 by 2 block. With width 9 the offsets are (0,0,0), (9,0,0),
		// (0,0,9) and (9,0,9), each minus ObjectsOffset.
		GrassBatches.BatchObjectsRowCount = 2;
		GrassBatches.InitValues ();

		List<Vector3> tempOffsets = new List<Vector3>();

		int num = 0; // number of batches
		for(int y = 0; y < GrassBatches.BatchesRowCount; ++y) {
			for(int x = 0; x < GrassBatches.BatchesRowCount; ++x) {
				if(GrassBatches.IsPositionNumberInsideBatchCircle(x, y)){
					Transform batchParent = new GameObject("GrassBatch").transform;
					for(int i = 0; i < GrassBatches.BatchObjectsRowCount; ++i) {
						for(int j = 0; j < GrassBatches.BatchObjectsRowCount; ++j) {
							Transform t = (Instantiate(GrassModel) as GameObject).transform;
							t.parent = batchParent;

							Vector3 tempVector3 = new Vector3(j*GrassBatches.BatchObjectWidth,0f, i*GrassBatches.BatchObjectWidth)-GrassBatches.ObjectsOffset;
							// The offset is rotated into the clone's own axes before it is added
							// to its position.
							t.position += t.rotation*tempVector3;
							tempOffsets.Add(tempVector3);
						}
					}
					GrassBatches.BatchesEntities.Add(batchParent);
					num++;
				}
			}
		}
		// Runs only after every clone has been instantiated from the template.
		DestroyGrassPrefabs ();
		GrassBatches.BatchObjectsOffsets = tempOffsets;
	}

	public static void DestroyGrassPrefabs () {
		Destroy(GrassModel);
		// Also removes the scene object named Grass. Unity carries out both destructions at the
		// end of the frame.
		Destroy(GameObject.Find("Grass"));
	}

	public static void UpdateGrass () {
		GrassBatches.UpdateBatchesPositions();
		Vector3 _tempVector3 = Main.t.position;
		 // Packs Main.t's position into xyz and the flattening distance into w for the
		 // _FlatteningPos shader vector.
		 Vector4 _tempVector4 = new Vector4(_tempVector3.x, _tempVector3.y, _tempVector3.z, GrassFlatteningDistance);
		for(int i = 0; i < GrassMaterials.Count; i++) {
			GrassMaterials[i].SetVector("_FlatteningPos", _tempVector4);
		}
	}
}
