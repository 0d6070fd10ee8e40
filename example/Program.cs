// Starts the game as the host would: builds the placeholder scene, adds Main to the player, steps
// frames and plays the player's hands, printing what the game computed.
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Android;
using UnityEngine;

static class Program
{
	static void Print(string format, params object[] args) { Console.WriteLine(string.Format(format, args)); }

	/// <summary>
	/// Summarises one ring of batch tiles for printing. A tile counts as upright when its up axis
	/// lies within 0.5 degrees of the line from the world origin through its position, so it stands
	/// on the sphere centred at the origin.
	/// </summary>
	static string Ring(string name, Batches b)
	{
		List<Transform> tiles = b.BatchesEntities;
		bool upright = tiles.All(t => Vector3.Angle(t.up, t.position) < 0.5f);
		// Smallest distance over every unordered pair: tile i is paired only with the tiles after
		// it, so 8 tiles give 28 distances. Min throws on an empty sequence, so a ring of fewer
		// than two tiles ends the run with an exception.
		float closest = tiles.SelectMany((a, i) => tiles.Skip(i + 1).Select(c => (a.position - c.position).magnitude)).Min();
		return string.Format("{0}: {1} tiles, nearest tile {2}, all upright {3}, closest two tiles {4:F1} apart (tile width {5})",
			name, tiles.Count, b.Nearest, upright, closest, b.BatchWidth);
	}

	/// <summary>
	/// Names the creature's state by casting the first child Animator's "Action" float to int and
	/// then to Creatures.CreatureStates, so 2.7 reads as state 2, with the raw value printed beside
	/// it. Indexing [0] throws when the creature has no Animator.
	/// </summary>
	static string State(CreatureUpdate c)
	{
		Animator a = c.GetComponentsInChildren<Animator>()[0];
		return string.Format("{0} {1} (Action {2}), spotted {3}, {4:F1} m from the player", c.CreatureType, (Creatures.CreatureStates)(int)a.GetFloat("Action"),
			a.GetFloat("Action"), c.SpottedEnemy, (c.transform.position - global::Main.t.position).magnitude);
	}

	static void Watch(float seconds, params CreatureUpdate[] creatures)
	{
		// Steps half a second per pass and prints after each, so the times run 0.5, 1.0 and on; a
		// length that is not a multiple of 0.5 rounds up, as 1.2 s gives three passes ending at
		// 1.5 s.
		for (float s = 0f; s < seconds; s += 0.5f)
		{
			Scene.Frames(0.5f);
			foreach (CreatureUpdate c in creatures) Print("  {0:F1} s: {1}", s + 0.5f, State(c));
		}
	}

	static string Deviation(Material m)
	{
		// Material.GetMatrix returns default(Matrix4x4) for a key never set, whose elements read
		// as zero, while a set rotation matrix has 1 at [3, 3]; a zero there is reported as not
		// set.
		Matrix4x4 r = m.GetMatrix("_RotMatrix"), i = Matrix4x4.identity;
		if (r[3, 3] == 0f) return "not set";
		float d = 0f;
		// k walks all 16 elements, row k / 4 and column k % 4 (k = 6 is row 1, column 2); the
		// result is the largest absolute difference from the identity, so 0.0000 means no bend.
		for (int k = 0; k < 16; k++) d = Math.Max(d, Math.Abs(r[k / 4, k % 4] - i[k / 4, k % 4]));
		return d.ToString("F4");
	}

	static void Main(string[] args)
	{
		GameObject player = Scene.Build();
		player.AddComponent<global::Main>();
		Print("== Start, fade and ads ==");
		// -1 means no ad yet; the loop stores Time.time only on the first frame Ads.AdShown is
		// true, and -1 is printed if it never is.
		float adTime = -1f;
		// 121 frames, 0 through 120 inclusive; the fade line prints on frames 0, 60 and 120.
		for (int frame = 0; frame <= 120; frame++)
		{
			Host.Step(Scene.FrameTime);
			if (Ads.AdShown && adTime < 0f) adTime = Time.time;
			if (frame % 60 == 0)
				Print("after {0:F2} s: fade {1:F3}, fade screen shown {2}", Time.time, FadeScreen.FadeValue, FadeScreen.FadeScreenEntity.tPlane.gameObject.activeSelf);
		}
		// InitializedTypes is the bitwise OR of every ad type passed to initialize, and Shown
		// gains one entry per show that found its type loaded.
		Print("ads initialised for type {0}; {1} shown, at {2:F2} s", AndroidAppodealClient.InitializedTypes, AndroidAppodealClient.Shown.Count, adTime);
		Print("camera: field of view {0}, far plane {1}, height {2:F3}", Camera.main.fieldOfView, Camera.main.farClipPlane, global::Main.ct.localPosition.y);
		Print("player at {0}, gravity {1}", global::Main.t.position, Physics.gravity);
		int hidden = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l).Count(o => !o.gameObject.activeSelf);
		Print("vegetation objects hidden near the base: {0} of {1}", hidden, TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l).Count());
		Print(Ring("terrain", TerrainObject.TerrainBatches));
		Print(Ring("grass", Grass.GrassBatches));
		Print(Ring("creatures", Creatures.CreaturesBatches));

		Print("== Walk ==");
		// Positions are kept by index and compared by the same index afterwards, so the moved
		// count assumes BatchesEntities keeps its order and length during the walk.
		List<Vector3> before = TerrainObject.TerrainBatches.BatchesEntities.Select(t => t.position).ToList();
		float skyBefore = Sky.SkyTransform.localEulerAngles.y, timeBefore = Time.time;
		// Turns the base position about Y by the angle whose arc on the sphere is 200 m: 200 /
		// 1000 = 0.2 rad, about 11.46 degrees. The walked distance printed below reverses this,
		// degrees times Deg2Rad times the radius.
		Vector3 end = Quaternion.AngleAxis(200f / Settings.worldRadius * Mathf.Rad2Deg, Vector3.up) * global::Main.LocationBasePosition;
		Scene.Walk(end, 6f);
		int moved = TerrainObject.TerrainBatches.BatchesEntities.Where((t, i) => (t.position - before[i]).magnitude > 1f).Count();
		Print("walked {0:F0} m in {1:F1} s to {2}", Vector3.Angle(global::Main.LocationBasePosition, end) * Mathf.Deg2Rad * Settings.worldRadius, Time.time - timeBefore, global::Main.t.position);
		Print("terrain tiles moved: {0}", moved);
		Print(Ring("terrain", TerrainObject.TerrainBatches));
		Print(Ring("grass", Grass.GrassBatches));
		Print(Ring("creatures", Creatures.CreaturesBatches));
		Print("gravity {0}", Physics.gravity);
		Print("sky turned {0:F2} degrees in {1:F1} s", Sky.SkyTransform.localEulerAngles.y - skyBefore, Time.time - timeBefore);
	

		Print("== Creatures ==");
		// First throws if no creature has the wanted AttacksIfNear value, so the scene needs at
		// least one of each kind.
		CreatureUpdate passive = Creatures.CreatureUpdateObject.First(c => !c.AttacksIfNear);
		CreatureUpdate aggressive = Creatures.CreatureUpdateObject.First(c => c.AttacksIfNear);
		Scene.StandNear(passive.transform.position, 20f);
		Print("standing 20 m from a {0}:", passive.CreatureType);
		Watch(1f, passive);
		Scene.StandNear(passive.transform.position, 6f);
		Print("standing 6 m from it:");
		Watch(5f, passive);
		Scene.StandNear(aggressive.transform.position, 12f);
		Print("standing 12 m from a {0}:", aggressive.CreatureType);
		Watch(1f, aggressive);
		// Taken before the shot; its played list only grows with each PlayOneShot, so the later
		// print lists every clip it has played up to then.
		AudioSource voice = aggressive.GetComponentsInChildren<AudioSource>()[0];
		Scene.Fire(aggressive.GetComponent<CapsuleCollider>().bounds.center);
		Print("shot it once: damage {0}", aggressive.currentDamage);
		Watch(3f, aggressive);
		Print("its sounds on coming near: {0}", string.Join(", ", voice.played.Select(c => c.name)));
		Interface.CurrentScreen = Interface.Screens.Pause;
		Print("pause screen shown:");
		Watch(3f, aggressive);
		Interface.CurrentScreen = Interface.Screens.Play;
		Print("back to play:");
		Watch(1f, aggressive);

		Print("== Shooting ==");
		CreatureUpdate prey = Creatures.CreatureUpdateObject.First(c => c != aggressive && c != passive);
		Scene.StandNear(prey.transform.position, 10f);
		// Fires at the capsule centre once per pass and leaves the loop only when Died becomes
		// true.
		while (!prey.Died)
		{
			Scene.Fire(prey.GetComponent<CapsuleCollider>().bounds.center);
			Print("shot the {0}: damage {1}, died {2}, creatures killed {3}", prey.CreatureType, prey.currentDamage, prey.Died, global::Main.CreaturesKilled);
		}
		Scene.Frames(0.5f);
		// The Animator gives 0 for a float never set, so a 0 here cannot tell an unset value from
		// one written as 0.
		Print("the dead {0}: animator Die {1}, Action left at {2}", prey.CreatureType, prey.GetComponentsInChildren<Animator>()[0].GetFloat("Die"), prey.GetComponentsInChildren<Animator>()[0].GetFloat("Action"));
		// Layers.StoneLayerMask holds a layer index (9), not a bit mask, so it is compared with
		// gameObject.layer directly.
		Transform stone = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l).First(o => o.gameObject.layer == Layers.StoneLayerMask && o.gameObject.activeInHierarchy);
		Scene.StandNear(stone.position, 6f);
		Scene.Fire(stone.GetComponent<Collider>().bounds.center);
		// Each (bool) cast tells whether an object of that name exists; "(Clone)" is the suffix
		// Unity gives to copies made by Instantiate.
		Print("shot at a stone: stone impact {0}, dirt impact {1}", (bool)GameObject.Find("StoneImpact(Clone)"), (bool)GameObject.Find("DirtImpact(Clone)"));
		Scene.Frames(2.5f);
		TerrainHit.SetTransformOnTerrain(global::Main.t, global::Main.LocationBasePosition);
		Scene.Fire(global::Main.t.position + global::Main.t.forward * 4f);
		Print("shot at the ground: stone impact {0}, dirt impact {1}", (bool)GameObject.Find("StoneImpact(Clone)"), (bool)GameObject.Find("DirtImpact(Clone)"));

		Print("== Explosion ==");
		CreatureUpdate target = Creatures.CreatureUpdateObject.First(c => !c.Died && c != passive && c != aggressive);
		Scene.StandNear(target.transform.position, 4f);
		// The blast is the midpoint of the creature and the player, so with the player 4 m away it
		// lands about 2 m from each.
		Vector3 blast = Vector3.Lerp(target.transform.position, global::Main.t.position, 0.5f);
		float damageBefore = target.currentDamage;
		GameObject explosion = Scene.Explode(blast);
		// FindChild can give null, so the message falls back to "none" and 0 for the fire's
		// distance.
		Transform fire = explosion.transform.FindChild("Fire");
		Print("explosion 2 m from a {0}: damage {1:F2} -> {2:F2}, fire {3} at {4:F1} m from the blast, camera shake {5}, sound {6}",
			target.CreatureType, damageBefore, target.currentDamage, fire ? fire.gameObject.name : "none", fire ? (fire.position - blast).magnitude : 0f,
			CameraShake.ExplosionK, explosion.GetComponent<AudioSource>().played.Count);

		Print("== Scope ==");
		WeaponScript weapon = GameObject.Find("Weapon").GetComponent<WeaponScript>();
		SniperScope scope = weapon.GetComponent<SniperScope>();
		// aim runs 1 then 0, so the scope is read aimed first and then lowered, one frame after
		// each change.
		for (int aim = 1; aim >= 0; aim--)
		{
			weapon.aimed = aim == 1;
			Scene.Frames(Scene.FrameTime);
			Print("aimed {0}: scope shown {1}, size {2} at {3:F1} m, weapon model shown {4}", weapon.aimed, scope.t.tPlane.gameObject.activeSelf,
				scope.t.tPlane.localScale, (scope.t.tPlane.position - global::Main.WeaponCamera.transform.position).magnitude, scope.objectsToDeactivate[0].activeSelf);
		}

		Print("== Bush ==");
		// The "o &&" test skips objects with no "Lod_0" child before GetComponent is called on it.
		Transform bush = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l)
			.Where(o => o.gameObject.activeInHierarchy).Select(o => o.FindChild("Lod_0")).First(o => o && o.GetComponent<BushUpdate>());
		TouchBendingCollision bending = bush.GetComponent<TouchBendingCollision>();
		Scene.StandNear(bush.position, 5f);
		Scene.Frames(1f);
		Print("before: rustles {0}, bending on {1}, bend {2}, slowed {3}", Bushes.BushesSoundSource.played.Count, bending.enabled, Deviation(bush.renderer.sharedMaterial), CharacterMovement.BushSpeedFactor);
		bool slowed = false;
		Vector3 from = global::Main.t.position;
		// Moves toward the bush centre in up to 60 equal steps, step / 60 of the way each time
		// (step 30 is halfway), stopping at the first step after which BushSpeedFactor is set.
		for (int step = 1; step <= 60 && !slowed; step++)
		{
			Scene.Walk(Vector3.Lerp(from, bush.position, step / 60f), 3f, false);
			slowed = CharacterMovement.BushSpeedFactor;
		}
		Print("walked into it: rustles {0}, bending on {1}, bend {2}, slowed {3}", Bushes.BushesSoundSource.played.Count, bending.enabled, Deviation(bush.renderer.sharedMaterial), slowed);
		for (int second = 1; second <= 4; second++)
		{
			Scene.Frames(1f);
			Print("{0} s later: bend {1}, slowed {2}", second, Deviation(bush.renderer.sharedMaterial), CharacterMovement.BushSpeedFactor);
		}

		Print("== Frame rate and bounds ==");
		Print("frame-rate label: {0}", GUI.lastLabel);
		Print("bounds size shown for a 2 x 1 x 3 crate: {0}", GameObject.Find("Crate").GetComponent<ShowObjectRendererBoundsSize>().ObjectRendererBoundsSize);
	}
}
