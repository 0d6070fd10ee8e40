/*
 * Checks what the WorldFixture's start-up leaves in place and how the world follows the player.
 * This covers the tile rings for terrain, grass and creatures, vegetation hidden near the base,
 * gravity toward the planet centre, the turning sky, the fade-in and the timed ad. AssertRing
 * checks that every tile stands upright on the sphere, that no two tiles are closer than 90% of
 * BatchWidth, and that the tile at Nearest is within one BatchWidth of Main.ct. The fixture also
 * records gravity, fade levels and the time the ad showed during start-up, and the tests read
 * these back.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Android;
using UnityEngine;
using Xunit;

[Collection("World")]
public class StartTests
{
	readonly WorldFixture world;

	public StartTests(WorldFixture world) { this.world = world; }

	static void AssertRing(Batches b)
	{
		List<Transform> tiles = b.BatchesEntities;
		Assert.All(tiles, t => Assert.True(Vector3.Angle(t.up, t.position) < 0.5f, "tile not upright at " + t.position));
		for (int i = 0; i < tiles.Count; i++)
			for (int j = i + 1; j < tiles.Count; j++)
				Assert.True((tiles[i].position - tiles[j].position).magnitude > b.BatchWidth * 0.9f, "two tiles on one slot");
		Assert.True((tiles[b.Nearest].position - Main.ct.position).magnitude < b.BatchWidth, "the ring is not around the player");
	}

	[Fact]
	public void StartBuildsTheWorldAroundThePlayer()
	{
		Assert.Equal(Interface.Screens.Play, Interface.CurrentScreen);
		Assert.Equal(29, TerrainObject.TerrainBatches.BatchesEntities.Count);
		Assert.Equal(29, Grass.GrassBatches.BatchesEntities.Count);
		Assert.Equal(13, Creatures.CreaturesBatches.BatchesEntities.Count);
		Assert.Equal(Birds.BirdsBatchesCount, Birds.BirdsInstantiatedCount);
		Assert.Equal(40f, Camera.main.fieldOfView);
		Assert.NotNull(Sky.SunLight);
		Assert.Null(GameObject.Find("Oak"));
		Assert.NotNull(Main.CharacterTouchBendingPlayerListener);
		Assert.Contains(Creatures.CreatureUpdateObject, c => c.AttacksIfNear);
		Assert.Contains(Creatures.CreatureUpdateObject, c => !c.AttacksIfNear);
	}

	[Fact]
	public void VegetationNearTheBaseIsHidden()
	{
		TerrainObject.TerrainBatches.SetBatchesObjectsNearPointTurnedOff(Main.LocationBasePosition, Main.LocationBaseVegetationOffsetSqr);
		// Hiding applies only when the base lies within kSqr, a squared distance, of the ring's
		// nearest tile; otherwise every object stays active.
		bool baseInRing = (TerrainObject.TerrainBatches.BatchesEntities[TerrainObject.TerrainBatches.Nearest].position - Main.LocationBasePosition).sqrMagnitude <= TerrainObject.TerrainBatches.kSqr;
		foreach (Transform o in TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l))
			Assert.Equal(!baseInRing || (o.position - Main.LocationBasePosition).sqrMagnitude > Main.LocationBaseVegetationOffsetSqr, o.gameObject.activeSelf);
	}

	[Fact]
	public void WalkingMovesTheTilesAhead()
	{
		TerrainHit.SetTransformOnTerrain(Main.t, Main.LocationBasePosition);
		Scene.Frames(0.5f);
		int nearest = TerrainObject.TerrainBatches.Nearest;
		List<Vector3> before = TerrainObject.TerrainBatches.BatchesEntities.Select(t => t.position).ToList();
		// The creature whose tile lies farthest toward −X is marked dead; after the walk, its Died
		// flag must be false again.
		CreatureUpdate left = Creatures.CreatureUpdateObject.OrderBy(c => Vector3.Dot(c.transform.parent.position, Vector3.right)).First();
		left.Died = true;
		// The angle is 200 units of arc at worldRadius, converted to degrees.
		Vector3 end = Quaternion.AngleAxis(200f / Settings.worldRadius * Mathf.Rad2Deg, Vector3.up) * Main.LocationBasePosition;
		Scene.Walk(end, 20f);
		Assert.NotEqual(nearest, TerrainObject.TerrainBatches.Nearest);
		// At least 14 of the 29 terrain tiles must have moved more than a unit.
		Assert.True(TerrainObject.TerrainBatches.BatchesEntities.Where((t, i) => (t.position - before[i]).magnitude > 1f).Count() >= 14);
		AssertRing(TerrainObject.TerrainBatches);
		AssertRing(Grass.GrassBatches);
		AssertRing(Creatures.CreaturesBatches);
		Assert.False(left.Died);
		Vector3 off = new Vector3(0.6f, 0f, 0.8f) * Settings.worldRadius;
		// One step in either grid axis puts the batch position 75 units, one batch width, from the
		// given point.
		Assert.Equal(75f, (BatchesHelpers.GetBatchPosition(off, 75f, 1, 0) - off).magnitude, 2);
		Assert.Equal(75f, (BatchesHelpers.GetBatchPosition(off, 75f, 0, -1) - off).magnitude, 2);
	}

	[Fact]
	public void GravityPullsTowardThePlanetCentreUnderThePlayer()
	{
		Assert.True((world.GravityAtStart - new Vector3(0f, 0f, -9.81f)).magnitude < 1e-3f);
		Vector3 p = new Vector3(0f, 0.15f, 1f).normalized;
		TerrainHit.SetTransformOnTerrain(Main.t, p);
		Host.Step(Scene.FrameTime);
		// p is unit length, so gravity pointing at the centre is −p × 9.81.
		Assert.True((Physics.gravity + p * 9.81f).magnitude < 1e-3f);
	}

	[Fact]
	public void SkyTurnsSlowly()
	{
		float y = Sky.SkyTransform.localEulerAngles.y;
		Scene.Frames(1f);
		// Adding 360 and taking % 360 handles the wrap past 0°, and one second of turning equals
		// SkyRotationSpeed, so the speed is in degrees per second.
		Assert.Equal(Sky.SkyRotationSpeed, (Sky.SkyTransform.localEulerAngles.y - y + 360f) % 360f, 2);
		Assert.Equal(LightType.Directional, Sky.SunLight.type);
		// InterfaceLayerMask is a layer index shifted into a bit, and the sun must not light that
		// layer.
		Assert.Equal(0, Sky.SunLight.cullingMask & 1 << Layers.InterfaceLayerMask);
	}

	[Fact]
	public void ScreenFadesInFromBlack()
	{
		// The fade falls linearly from 1 to 0 over 1.5 s, so one frame in it is 1 − FrameTime /
		// 1.5, and after 61 frames it is 1 − 61 × FrameTime / 1.5.
		Assert.Equal(1f - Scene.FrameTime / 1.5f, world.FadeAtSeconds[0], 3);
		Assert.Equal(1f - 61 * Scene.FrameTime / 1.5f, world.FadeAtSeconds[1], 3);
		Assert.Equal(0f, world.FadeAtSeconds[2]);
		Assert.False(FadeScreen.FadeScreenEntity.tPlane.gameObject.activeSelf);
		Assert.Equal(0f, FadeScreen.FadeMaterial.color.a);
	}

	[Fact]
	public void AnAdIsShownOnceAfterThePeriod()
	{
		Assert.Equal(1, AndroidAppodealClient.InitializedTypes);
		// The ad must appear between 0.01 s before and 0.1 s after AdTimePeriod, and two more
		// seconds must not show a second one.
		Assert.InRange(world.AdShownAt, Ads.AdTimePeriod - 0.01f, Ads.AdTimePeriod + 0.1f);
		Scene.Frames(2f);
		Assert.Single(AndroidAppodealClient.Shown);
	}
}
