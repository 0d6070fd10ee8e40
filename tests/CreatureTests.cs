/*
 * Runs the shared world frame by frame to check how creatures behave: passive ones flee and
 * aggressive ones charge and attack. It also checks that damage kills a creature and is counted,
 * and that bullets and explosions hurt creatures and leave effects. The helpers pick a living
 * creature by AttacksIfNear, read its state from the first Animator's "Action" float and measure
 * its distance to the player transform Main.t. Damage is sent as an "ApplyDamage" message. The
 * World collection shares its scene between tests, so tests that change Died, currentDamage or the
 * current screen set them back before they end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class CreatureTests
{
	/// <summary>
	/// Takes the collection fixture only so that xUnit builds the world before these tests run; the
	/// instance is not kept.
	/// </summary>
	public CreatureTests(WorldFixture world) { }

	static CreatureUpdate Pick(bool aggressive, int skip = 0)
	{
		// Picks in CreatureUpdateObject order and skips the first skip matches; First throws if
		// too few living creatures match, so skip 2 needs at least three.
		return Creatures.CreatureUpdateObject.Where(c => c.AttacksIfNear == aggressive && !c.Died).Skip(skip).First();
	}

	static Creatures.CreatureStates State(CreatureUpdate c)
	{
		// The cast goes through int, so a blended value such as 2.7 is cut down to state 2.
		return (Creatures.CreatureStates)(int)c.GetComponentsInChildren<Animator>()[0].GetFloat("Action");
	}

	static float Distance(CreatureUpdate c) { return (c.transform.position - Main.t.position).magnitude; }

	static void Hurt(CreatureUpdate c, float damage)
	{
		// SendMessageUpwards reaches the collider's own GameObject and all its parents;
		// DontRequireReceiver means a hierarchy with no ApplyDamage handler is not an error.
		c.GetComponent<Collider>().SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
	}

	static int Count(string name)
	{
		// FindObjectsOfTypeAll also returns inactive objects, so hidden clones are counted as
		// well.
		return Resources.FindObjectsOfTypeAll<Transform>().Count(t => t.name == name);
	}

	[Fact]
	public void PassiveCreaturesFleeAndAggressiveOnesChargeAndAttack()
	{
		CreatureUpdate deer = Pick(false);
		// Two units inside SmallDistance; one second later the deer must be running and already
		// outside SmallDistance.
		Scene.StandNear(deer.transform.position, deer.SmallDistance - 2f);
		Scene.Frames(1f);
		Assert.Equal(Creatures.CreatureStates.Run, State(deer));
		Assert.True(Distance(deer) > deer.SmallDistance);

		CreatureUpdate wolf = Pick(true);
		AudioSource voice = wolf.GetComponentsInChildren<AudioSource>()[0];
		// The clip count is taken before the charge so that exactly one new sound can be checked
		// after it.
		int sounds = voice.played.Count;
		// At 12 units the wolf must not notice the player by itself, so the hit that follows is
		// what starts the charge.
		Scene.StandNear(wolf.transform.position, 12f);
		Scene.Frames(0.5f);
		Assert.False(wolf.SpottedEnemy);
		Hurt(wolf, 1f);
		Scene.Frames(0.5f);
		Assert.Equal(Creatures.CreatureStates.Run, State(wolf));
		Scene.Frames(3f);
		Assert.Equal(Creatures.CreatureStates.Attack, State(wolf));
		// Allows half a unit past SmallDistance where the charge ends.
		Assert.True(Distance(wolf) <= wolf.SmallDistance + 0.5f);
		Assert.Equal(sounds + 1, voice.played.Count);
		// The last clip must be one of the clips listed for this creature's type.
		Assert.Contains(voice.played.Last(), Creatures.CreatureSound[(int)wolf.CreatureType]);

		CapsuleCollider capsule = wolf.GetComponent<CapsuleCollider>();
		// The head bone is found by either name ending, and it must lie inside or on the capsule's
		// bounds, because ClosestPoint returns the point itself when the point is inside.
		Transform head = wolf.GetComponentsInChildren<Transform>().First(t => t.name.EndsWith(" Head") || t.name.EndsWith("_Chest1"));
		// Direction 2 is the Z axis for a Unity CapsuleCollider.
		Assert.Equal(2, capsule.direction);
		Assert.True((capsule.bounds.ClosestPoint(head.position) - head.position).magnitude < 1e-3f);
	}

	[Fact]
	public void SpottingRunDistanceAndAttackTimer()
	{
		// Skip 1 takes a different passive creature from the one Pick(false) returns.
		CreatureUpdate deer = Pick(false, 1);
		Scene.StandNear(deer.transform.position, deer.SmallDistance + 3f);
		Scene.Frames(0.5f);
		Assert.False(deer.SpottedEnemy);
		// While the Pause screen is showing, even standing three units inside SmallDistance must
		// not get the player spotted; once Play returns, half a second is enough.
		Interface.CurrentScreen = Interface.Screens.Pause;
		Scene.StandNear(deer.transform.position, deer.SmallDistance - 3f);
		Scene.Frames(0.5f);
		Assert.False(deer.SpottedEnemy);
		Interface.CurrentScreen = Interface.Screens.Play;
		Scene.Frames(0.5f);
		Assert.True(deer.SpottedEnemy);
		// A fleeing creature stops once it is past seven times MiddleDistance.
		Scene.Frames(6f);
		Assert.False(deer.SpottedEnemy);
		Assert.True(Distance(deer) > deer.MiddleDistance * 7f);
		Assert.NotEqual(Creatures.CreatureStates.Run, State(deer));

		CreatureUpdate bear = Pick(true, 1);
		Scene.StandNear(bear.transform.position, 1f);
		Scene.Frames(0.5f);
		Assert.Equal(Creatures.CreatureStates.Attack, State(bear));
		// An attack that is under way stays in Attack for the first 0.2 s of pause, but within two
		// more seconds it ends and the target is dropped, while the game is still paused.
		Interface.CurrentScreen = Interface.Screens.Pause;
		Scene.Frames(0.2f);
		Assert.Equal(Creatures.CreatureStates.Attack, State(bear));
		Scene.Frames(2f);
		Interface.CurrentScreen = Interface.Screens.Play;
		Assert.False(bear.SpottedEnemy);
		Assert.NotEqual(Creatures.CreatureStates.Attack, State(bear));
	}

	[Fact]
	public void DamagePastMaximumKillsAndCountsOnceUnlessTheGameEnded()
	{
		CreatureUpdate first = Pick(false), second = Pick(true);
		int killed = Main.CreaturesKilled;
		// One hit of maxDamage leaves the creature alive; the next two hits kill it, and
		// CreaturesKilled goes up by one only, across both of those hits.
		Hurt(first, first.maxDamage);
		Assert.False(first.Died);
		Hurt(first, 0.5f);
		Hurt(first, 100f);
		Assert.True(first.Died);
		Assert.Equal(killed + 1, Main.CreaturesKilled);
		Scene.Frames(0.2f);
		Assert.Equal(1f, first.GetComponentsInChildren<Animator>()[0].GetFloat("Die"));

		// With GameEnded set, the creature still dies but the kill is not counted.
		Main.GameEnded = true;
		Hurt(second, 100f);
		Main.GameEnded = false;
		Assert.True(second.Died);
		Assert.Equal(killed + 1, Main.CreaturesKilled);
		// Clears Died so that later tests in the shared world can pick these creatures again.
		first.Died = second.Died = false;
	}

	[Fact]
	public void BulletsDamageCreaturesAndLeaveImpactsByLayer()
	{
		CreatureUpdate stag = Pick(false);
		Scene.StandNear(stag.transform.position, 8f);
		float damage = stag.currentDamage;
		Scene.Fire(stag.GetComponent<Collider>().bounds.center);
		// One shot at the collider's centre from 8 units must add exactly 12 damage.
		Assert.Equal(damage + 12f, stag.currentDamage);

		// The 2.1 s wait lets earlier impacts expire, because the end of this test shows that
		// impacts are gone after that long, so each Count below starts from zero.
		Scene.Frames(2.1f);
		// StoneLayerMask is compared with gameObject.layer, so here it holds a layer index.
		Transform stone = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l).First(o => o.gameObject.layer == Layers.StoneLayerMask && o.gameObject.activeInHierarchy);
		Scene.StandNear(stone.position, 5f);
		Scene.Fire(stone.GetComponent<Collider>().bounds.center);
		Assert.Equal(1, Count("StoneImpact(Clone)"));
		Transform tree = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l).First(o => o.name.StartsWith("Oak") && o.gameObject.activeInHierarchy);
		Scene.StandNear(tree.position, 5f);
		Scene.Fire(tree.GetComponent<Collider>().bounds.center);
		Assert.Equal(1, Count("WoodImpact(Clone)"));

		// Hits farther from the player than the LOD distance leave no impact.
		Vector3 from = stone.position + (Main.t.position - stone.position).normalized * 3f;
		// From 150 units away the bullet is spawned 3 units from the stone and aimed at it; one
		// frame later there must still be only one stone impact.
		Scene.StandNear(stone.position, 150f);
		Object.Instantiate(Resources.Load("Prefabs/Bullet"), from, Quaternion.LookRotation(stone.position - from));
		Scene.Frames(Scene.FrameTime);
		Assert.Equal(1, Count("StoneImpact(Clone)"));

		// Back at the base, a shot 4 units ahead hits the ground and leaves a dirt impact.
		TerrainHit.SetTransformOnTerrain(Main.t, Main.LocationBasePosition);
		Scene.Fire(Main.t.position + Main.t.forward * 4f);
		Assert.Equal(1, Count("DirtImpact(Clone)"));
		Scene.Frames(2.1f);
		Assert.Equal(0, Count("StoneImpact(Clone)") + Count("WoodImpact(Clone)") + Count("DirtImpact(Clone)"));
	}

	[Fact]
	public void ExplosionsDamageByDistanceStartAFireAndShakeTheCamera()
	{
		CreatureUpdate boar = Pick(true, 2);
		Scene.StandNear(boar.transform.position, 4f);
		Vector3 blast = Vector3.Lerp(boar.transform.position, Main.t.position, 0.5f);
		Collider body = boar.GetComponent<Collider>();
		// Measured to the nearest point of the body's bounds rather than to its centre, as the
		// damage formula uses.
		float distance = (body.ClosestPointOnBounds(blast) - blast).magnitude;
		float damage = boar.currentDamage;
		CameraShake.ExplosionK = 0f;
		GameObject explosion = Scene.Explode(blast);
		// Damage falls off linearly to zero at radius 5 from full = ExplosionWaveK² × 0.5 × 5; for
		// example, with ExplosionWaveK 2 and the body 1.5 units away, 10 × (1 − 1.5/5) = 7.
		float full = Main.ExplosionWaveK * Main.ExplosionWaveK * 0.5f * 5f;
		Assert.Equal(damage + (1f - distance / 5f) * full, boar.currentDamage, 3);
		Assert.Equal(1f, CameraShake.ExplosionK);
		Assert.Single(explosion.GetComponent<AudioSource>().played);
		Transform fire = explosion.transform.FindChild("Fire");
		Assert.NotNull(fire);
		// The fire's up axis must point away from the planet centre at the origin, to within half
		// a degree.
		Assert.True(Vector3.Angle(fire.up, fire.position) < 0.5f);

		CameraShake.ExplosionK = 0f;
		Scene.StandNear(boar.transform.position, 12f);
		damage = boar.currentDamage;
		// This blast lands 8 units past the creature, on the side away from the player who stands
		// 12 units off, so it is outside the 5-unit damage radius and too far away to shake the
		// camera.
		Scene.Explode(boar.transform.position + (boar.transform.position - Main.t.position).normalized * 8f);
		Assert.Equal(damage, boar.currentDamage);
		Assert.Equal(0f, CameraShake.ExplosionK);
		// Sets the damage back for later tests in the shared world.
		boar.currentDamage = 0f;
	}
}
