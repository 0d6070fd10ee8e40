using UnityEngine;

/// <summary>
/// Sits on the player. Start builds the world around the location base and Update runs the
/// per-frame updates; the values here are shared by the other scripts.
/// </summary>
public class Main : MonoBehaviour
{
	/// <summary>
	/// Half a tile's diagonal over half its width: slots closer than that to a tile are taken.
	/// </summary>
	public static float DiagonalK = 1.41421356f;
	/// <summary>
	/// Where the player starts, on the +Z axis, where Quaternion.LookRotation of the position is
	/// defined (it is not at the poles) and is the identity.
	/// </summary>
	public static Vector3 LocationBasePosition = new Vector3(0.0f, 0.0f, Settings.worldRadius);
	public static float LocationBaseVegetationOffsetSqr = 30.0f * 30.0f;
	public static float LodDistanceSqr = 100.0f * 100.0f;
	public static float SoundEffectsVolume = 1.0f;
	public static float CharacterHeight = 1.95f;
	public static float ExplosionWaveK = 2.0f;
	public static float WindDistance = 20.0f;
	public static int BulletsAndProjectilesRaycastLayers = ~(1 << Layers.InterfaceLayerMask | 1 << Layers.WeaponLayerMask | 1 << Layers.BulletLayerMask);

	public static Transform t;
	public static Transform ct;
	public static GameObject WeaponCamera;
	public static TouchBendingPlayerListener CharacterTouchBendingPlayerListener;

	public static GameObject BirdsPrefab;
	public static GameObject StoneImpact;
	public static GameObject DirtImpact;
	public static GameObject WoodImpact;
	public static GameObject MetalImpact;
	public static GameObject SmallFirePrefab;
	public static GameObject VerySmallFirePrefab;

	public static bool GameEnded;
	public static int CreaturesKilled;

	void Start()
	{
		t = transform;
		ct = Camera.main.transform;
		WeaponCamera = GameObject.Find("WeaponCamera");
		CharacterTouchBendingPlayerListener = GetComponent<TouchBendingPlayerListener>();
		CharacterLook.LookX = t;

		BirdsPrefab = Resources.Load("Prefabs/Birds") as GameObject;
		StoneImpact = Resources.Load("Prefabs/Impacts/Stone") as GameObject;
		DirtImpact = Resources.Load("Prefabs/Impacts/Dirt") as GameObject;
		WoodImpact = Resources.Load("Prefabs/Impacts/Wood") as GameObject;
		MetalImpact = Resources.Load("Prefabs/Impacts/Metal") as GameObject;
		SmallFirePrefab = Resources.Load("Prefabs/Fire/SmallFire") as GameObject;
		VerySmallFirePrefab = Resources.Load("Prefabs/Fire/VerySmallFire") as GameObject;

		TerrainHit.SetTransformOnTerrain(t, LocationBasePosition);
		CameraControl.SetupCamera();

		// Trees and bushes are templates for the terrain tiles, so they load first; the sky is
		// parented to the terrain.
		Trees.LoadTreesData();
		Bushes.LoadBushesData();
		TerrainObject.LoadTerrainMaterial();
		TerrainObject.InstantiateTerrain();
		Sky.InstantiateSky();
		Grass.InstantiateGrass();
		Creatures.InstantiateCreatures();

		TerrainObject.TerrainBatches.InitBatchesPositions(t.position);
		Grass.GrassBatches.InitBatchesPositions(t.position);
		Creatures.CreaturesBatches.InitBatchesPositions(t.position);

		FadeScreen.InstantiateFadeScreen();
		Ads.InstantiateAds();
		Interface.CurrentScreen = Interface.Screens.Play;
	}

	void Update()
	{
		Interface.ResolutionAspect = Helpers.GetResolutionAspect();
		GravityForce.UpdateGravity();
		TerrainObject.UpdateTerrain();
		Grass.UpdateGrass();
		Creatures.UpdateCreatures();
		Sky.UpdateSky();
		FadeScreen.UpdateFadeScreen();
		Ads.UpdateAds();
	}
}
