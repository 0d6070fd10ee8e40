// The host's placeholder scene and assets, with blank art: empty transforms, small cube meshes,
// silent clips and plain materials. The example and the tests both build the world from it.
using UnityEngine;

/// <summary>
/// Every helper below Build reads Main.t or Main.ct, which Main.Start fills in. So Build must run
/// first, the caller must add Main to the player, and at least one Host.Step must pass before Walk,
/// StandNear, Fire or Explode are called.
/// </summary>
public static class Scene
{
	/// <summary>
	/// One unit cube mesh is shared by every block, and each block gets its size only from
	/// localScale.
	/// </summary>
	static readonly Mesh Cube = Helpers.GetCubeMesh(1f);

	static Material NewMaterial(string name)
	{
		// Each call makes a new material, so no two blocks share one.
		return new Material(Shader.Find("Diffuse")) { name = name };
	}

	static GameObject Node(string name, Transform parent, int layer = 0)
	{
		GameObject g = new GameObject(name);
		g.layer = layer;
		// With a null parent the object stays at the scene root. Layer 0 is Default.
		if (parent) g.transform.parent = parent;
		return g;
	}

	// A blank cube of the given size with a renderer and, on a layer other than Default, a box
	// collider.
	static GameObject Block(string name, Transform parent, Vector3 size, int layer = 0)
	{
		GameObject g = Node(name, parent, layer);
		g.AddComponent<MeshFilter>().sharedMesh = Cube;
		g.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial(name);
		g.transform.localScale = size;
		// Only Default-layer blocks go without a collider: the sky, crate, bushes, grass parts and
		// weapon-free props. Stones, trunks, trees and the weapon model get box colliders.
		if (layer != 0) g.AddComponent<BoxCollider>();
		return g;
	}

	// Makes the chain of bones named by the path (reusing the ones already there) and returns
	// the last.
	static Transform Bone(Transform root, string path)
	{
		// Each name is looked up under the current node and created there when missing. For
		// "A/B/C" with only A present, A is reused, B is made under A and C under B, and C is
		// returned.
		foreach (string n in path.Split('/')) root = root.Find(n) ?? Node(n, root).transform;
		return root;
	}

	static void Limbs(Transform lod, float size, string head, string lArm, string rArm, string lLeg, string rLeg)
	{
		// Only the last bone of each chain is placed, and every bone on the way stays at the
		// origin. At size 1 the five ends span x -0.3..0.3, y -0.05..1 and z -0.6..1.
		Bone(lod, head).localPosition = new Vector3(0f, 1f, 1f) * size;
		Bone(lod, lArm).localPosition = new Vector3(-0.3f, -0.05f, 0.6f) * size;
		Bone(lod, rArm).localPosition = new Vector3(0.3f, -0.05f, 0.6f) * size;
		Bone(lod, lLeg).localPosition = new Vector3(-0.3f, -0.05f, -0.6f) * size;
		Bone(lod, rLeg).localPosition = new Vector3(0.3f, -0.05f, -0.6f) * size;
	}

	static void QuadrupedBones(Transform lod, float size, string root, string p)
	{
		// The head chain and both front legs share the chest prefix, so Bone reuses those nodes.
		// The front legs end in "Thigh" bones but take the arm slots, and the back legs take the
		// leg slots.
		string body = root + "/" + p + "/" + p + "_GlobalSRT/" + p + "_UpperBody/";
		string chest = body + p + "_SpineRoot/" + p + "_Spine1/" + p + "_Spine2/" + p + "_Spine3/" + p + "_Chest/" + p + "_ChestEffector/";
		Limbs(lod, size, chest + p + "_SpineRoot1/" + p + "_Spine4/" + p + "_Spine5/" + p + "_Spine6/" + p + "_Chest1",
			chest + p + "_LShoulderRoot/" + p + "_LShoulder/" + p + "_eff1/" + p + "_LRoot/" + p + "_LThigh",
			chest + p + "_RShoulderRoot/" + p + "_RShoulder/" + p + "_eff/" + p + "_RRoot/" + p + "_RThigh",
			body + p + "_BLLegRoot/" + p + "_BLFemur/" + p + "_BLTibia", body + p + "_BRLegRoot/" + p + "_BRFemur/" + p + "_BRTibia");
	}

	static void BipedBones(Transform lod, float size, string x, bool pelvisHoldsSpine, bool neck2)
	{
		// With pelvisHoldsSpine false (the wolf), the spine is "STANDARD_WOLF_/STANDARD_WOLF_
		// Spine" and the thighs hang from the Pelvis. With true (for example "BEAR_"), the spine
		// is "BEAR_/BEAR_ Pelvis/BEAR_ Spine" and the thighs hang from that spine.
		string spine = x + (pelvisHoldsSpine ? "/" + x + " Pelvis/" : "/") + x + " Spine";
		string neck = spine + "/" + x + " Spine1/" + x + " Neck";
		string legs = pelvisHoldsSpine ? spine : x + "/" + x + " Pelvis";
		// neck2 puts a Neck2 bone between Neck1 and Head.
		Limbs(lod, size, neck + "/" + x + " Neck1" + (neck2 ? "/" + x + " Neck2" : "") + "/" + x + " Head",
			neck + "/" + x + " L Clavicle/" + x + " L UpperArm", neck + "/" + x + " R Clavicle/" + x + " R UpperArm",
			legs + "/" + x + " L Thigh", legs + "/" + x + " R Thigh");
	}

	static void Creature(Creatures.CreatureTypes type, bool aggressive, float size)
	{
		// The creature template has no parent and sits on the creature layer, index 12.
		GameObject g = Node(type.ToString(), null, Layers.CreatureLayerMask);
		CreatureUpdate c = g.AddComponent<CreatureUpdate>();
		c.CreatureType = type;
		c.AttacksIfNear = aggressive;
		c.Speed = 1f;
		c.RunSpeed = 6f;
		c.MiddleDistance = 3f;
		// Aggressive kinds spot (and attack) the player close by; shy kinds notice from afar.
		c.SmallDistance = aggressive ? 2f : 8f;
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		// The Animator and the whole skeleton live under the "Lod_0" child, not on the root.
		Transform lod = Node("Lod_0", g.transform).transform;
		lod.gameObject.AddComponent<Animator>();
		// Boar and Stag take the else branch with prefixes "BOAR_" and "STAG_" and a Neck2 bone.
		// Bear and Rabbit take it too, but without Neck2.
		if (type == Creatures.CreatureTypes.FallowDeer) QuadrupedBones(lod, size, "Scene_Root/MapRoot/MapRoot_Scene_Root", "MapRoot_Quadruped_Skeleton");
		else if (type == Creatures.CreatureTypes.Bison) QuadrupedBones(lod, size, "Scene_Root01/Scene_Root0/Scene_Root", "Quadruped_Skeleton");
		else if (type == Creatures.CreatureTypes.Wolf) BipedBones(lod, size, "STANDARD_WOLF_", false, true);
		else BipedBones(lod, size, type.ToString().ToUpper() + "_", true, type != Creatures.CreatureTypes.Bear && type != Creatures.CreatureTypes.Rabbit);
		// The key comes from the enum name, for example "Prefabs/Creatures/Wolf".
		Host.AddResource("Prefabs/Creatures/" + type, g);
	}

	static void Sound(string path)
	{
		// The clip is named after the last path segment, so "Sounds/Creatures/Bison/Bison3" gives
		// "Bison3". A path with no '/' keeps its whole name, because LastIndexOf returns -1.
		Host.AddResource(path, new AudioClip { name = path.Substring(path.LastIndexOf('/') + 1) });
	}

	/// <summary>
	/// Builds the scene objects and assets and returns the player, with its camera, weapon
	/// camera and weapon; the caller adds Main to it.
	/// </summary>
	public static GameObject Build()
	{
		// 1280 by 720 is a width over height of about 1.78.
		Screen.width = 1280;
		Screen.height = 720;

		GameObject player = Node("Player", null);
		player.AddComponent<CharacterMovement>();
		player.AddComponent<TouchBendingPlayerListener>();
		GameObject mainCamera = Node("MainCamera", player.transform);
		// The tag makes this camera Camera.main, which Main.Start stores in Main.ct.
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<FramerateCounter>();
		// Main.Start looks this object up by the name "WeaponCamera".
		GameObject weaponCamera = Node("WeaponCamera", mainCamera.transform);
		// The layers are indices, so the mask is 1<<13 | 1<<14 = 24576. This camera draws only the
		// interface planes and the weapon.
		weaponCamera.AddComponent<Camera>().cullingMask = 1 << Layers.InterfaceLayerMask | 1 << Layers.WeaponLayerMask;
		GameObject weapon = Node("Weapon", weaponCamera.transform, Layers.WeaponLayerMask);
		weapon.AddComponent<WeaponScript>();
		// The model sits on the weapon layer, so only the weapon camera draws it, and SniperScope
		// is given it to hide.
		weapon.AddComponent<SniperScope>().objectsToDeactivate = new[] { Block("WeaponModel", weapon.transform, new Vector3(0.1f, 0.1f, 1f), Layers.WeaponLayerMask) };

		// The ground under the location base; the planet itself has no collider here.
		BoxCollider ground = Node("Terrain", null, Layers.TerrainLayerMask).AddComponent<BoxCollider>();
		// The box is one unit thick and spans z 999..1000 when the radius is 1000. Its top face is
		// at the radius, where LocationBasePosition puts the player.
		ground.center = new Vector3(0f, 0f, Settings.worldRadius - 0.5f);
		ground.size = new Vector3(100f, 100f, 1f);
		Block("Sky", null, Vector3.one);
		Block("Crate", null, new Vector3(2f, 1f, 3f)).AddComponent<ShowObjectRendererBoundsSize>();

		Transform stones = Node("Stones", null).transform;
		Block("Stone1", stones, new Vector3(1f, 0.6f, 1f), Layers.StoneLayerMask);
		Block("Stone2", stones, new Vector3(1.5f, 1f, 1.2f), Layers.StoneLayerMask);
		Transform trunks = Node("Trunks", null).transform;
		Block("Trunk1", trunks, new Vector3(0.5f, 0.5f, 4f), Layers.WoodLayerMask);
		Block("Trunk2", trunks, new Vector3(0.6f, 0.6f, 3f), Layers.WoodLayerMask);
		foreach (string tree in new[] { "Oak", "Pine", "FirTree1", "FirTree2", "FirTree3", "Tree1", "Tree2", "Tree3", "Tree4", "Tree5", "Tree6" })
			Block(tree, null, new Vector3(0.5f, 8f, 0.5f), Layers.WoodLayerMask);
		foreach (string bush in new[] { "Bush1", "Bush2", "Bush3" })
			Block("Lod_0", Node(bush, null).transform, new Vector3(2f, 1.5f, 2f)).AddComponent<TouchBendingCollision>().enabled = false;
		Transform grassLod = Node("Lod_0", Node("GrassBatch", null).transform).transform;
		Block("BranchBase", grassLod, new Vector3(9f, 0.3f, 9f));
		Block("BranchLeaf", grassLod, new Vector3(9f, 0.5f, 9f));
		Node("Grass", null);

		// Size scales the bone positions, and the flag sets AttacksIfNear and the SmallDistance
		// choice.
		Creature(Creatures.CreatureTypes.FallowDeer, false, 1.2f);
		Creature(Creatures.CreatureTypes.Wolf, true, 0.8f);
		Creature(Creatures.CreatureTypes.Bison, true, 1.8f);
		Creature(Creatures.CreatureTypes.Bear, true, 1.5f);
		Creature(Creatures.CreatureTypes.Boar, true, 0.9f);
		Creature(Creatures.CreatureTypes.Rabbit, false, 0.3f);
		Creature(Creatures.CreatureTypes.Stag, false, 1.4f);
		Sound("Sounds/BushRustle");
		Sound("Sounds/Creatures/Bear/Bear1");
		Sound("Sounds/Creatures/Boar/Boar1");
		Sound("Sounds/Creatures/Boar/Boar2");
		Sound("Sounds/Creatures/Wolf/Wolf1");
		// Registers Bison1 through Bison4.
		for (int i = 1; i <= 4; i++) Sound("Sounds/Creatures/Bison/Bison" + i);
		Host.AddResource("Materials/Terrain", NewMaterial("Terrain"));
		Host.AddResource("Materials/Interface/FadeScreen", NewMaterial("FadeScreen"));
		Host.AddResource("Materials/Interface/SniperScope", NewMaterial("SniperScope"));

		// Main.Start loads these empty objects by the same paths as its birds, impact and fire
		// prefabs.
		Host.AddResource("Prefabs/Birds", Node("Birds", null));
		foreach (string impact in new[] { "Stone", "Dirt", "Wood", "Metal" })
			Host.AddResource("Prefabs/Impacts/" + impact, Node(impact + "Impact", null));
		Host.AddResource("Prefabs/Fire/SmallFire", Node("SmallFire", null));
		Host.AddResource("Prefabs/Fire/VerySmallFire", Node("VerySmallFire", null));
		// The bullet layer is left out of Main.BulletsAndProjectilesRaycastLayers, so those
		// raycasts pass through other bullets.
		GameObject bullet = Node("Bullet", null, Layers.BulletLayerMask);
		bullet.AddComponent<Bullet>();
		Host.AddResource("Prefabs/Bullet", bullet);
		GameObject explosion = Node("Explosion", null);
		explosion.AddComponent<Explosion>().ExplosionSound = new AudioClip { name = "Explosion" };
		Host.AddResource("Prefabs/Explosion", explosion);
		return player;
	}

	// The player's hands: frames of 1/60 s, walking, firing and setting off explosions.

	public const float FrameTime = 1f / 60f;

	public static void Frames(float seconds)
	{
		// The 1e-4 margin absorbs float drift in s. For 1 second this gives 60 steps, not a 61st
		// when s lands just under 1. Zero or negative seconds give no steps.
		for (float s = 0f; s < seconds - 1e-4f; s += FrameTime) Host.Step(FrameTime);
	}

	/// <summary>
	/// Walks the player toward the point at the given speed, one frame a step, along the surface
	/// or, for a short way, straight.
	/// </summary>
	public static void Walk(Vector3 to, float speed, bool alongSurface = true)
	{
		Transform t = Main.t;
		// The walk ends once the player is within 1 mm of the target.
		while ((to - t.position).magnitude > 1e-3f)
		{
			Vector3 d = to - t.position;
			// When the target is within one frame's travel, the step lands on it. At speed 6 a
			// frame covers 0.1, so a gap of 0.05 snaps straight to the target.
			Vector3 p = d.magnitude <= speed * FrameTime ? to : t.position + d.normalized * speed * FrameTime;
			t.position = alongSurface ? TerrainHit.GetPositionOnTerrain(p, 0f) : p;
			// The rotation always comes from the unprojected point p, even when the position is
			// projected onto the terrain.
			t.rotation = TerrainHit.GetRotationOnTerrain(p);
			Host.Step(FrameTime);
		}
	}

	/// <summary>Stands the player on the surface beside the point, the given distance away.</summary>
	public static void StandNear(Vector3 p, float distance)
	{
		// At the location base, (0,0,1) × up = (-1,0,0), so the player stands distance away along
		// -X. A point straight along up gives a zero side, and the player stands on p itself.
		Vector3 side = Vector3.Cross(p.normalized, Vector3.up).normalized;
		TerrainHit.SetTransformOnTerrain(Main.t, p + side * distance);
	}

	/// <summary>Fires a bullet from the camera at the point; it hits during the next frame.</summary>
	public static void Fire(Vector3 at)
	{
		Vector3 from = Main.ct.position;
		// The bullet comes from the registered prefab, aimed from the camera at the target, and
		// the following step gives it the frame in which it hits.
		Object.Instantiate(Resources.Load("Prefabs/Bullet"), from, Quaternion.LookRotation(at - from));
		Host.Step(FrameTime);
	}

	public static GameObject Explode(Vector3 at)
	{
		// The explosion gets one frame to run, and the instance is returned so the caller can
		// check it afterwards.
		GameObject g = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Explosion"), at, Quaternion.identity);
		Host.Step(FrameTime);
		return g;
	}
}
