/*
 * Checks effects tied to the player in the shared world: the sniper scope overlay, and bush
 * contact that rustles, bends the plant and slows the player. It also checks the frame-rate label
 * and the readout of renderer bounds size. IsIdentity compares a matrix with identity entry by
 * entry within a tolerance, and the bending tests use it on the _RotMatrix shader property to tell
 * a bent plant from one that has settled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class PlayerTests
{
	public PlayerTests(WorldFixture world) { }

	static bool IsIdentity(Matrix4x4 m, float tolerance)
	{
		Matrix4x4 i = Matrix4x4.identity;
		// k / 4 and k % 4 walk the 16 entries row by row.
		for (int k = 0; k < 16; k++) if (Mathf.Abs(m[k / 4, k % 4] - i[k / 4, k % 4]) > tolerance) return false;
		return true;
	}

	[Fact]
	public void ScopeShowsWhileAimedAndHidesTheListedObjects()
	{
		WeaponScript weapon = GameObject.Find("Weapon").GetComponent<WeaponScript>();
		SniperScope scope = weapon.GetComponent<SniperScope>();
		weapon.aimed = true;
		Scene.Frames(Scene.FrameTime);
		Transform plane = scope.t.tPlane;
		Assert.True(plane.gameObject.activeSelf);
		Assert.False(scope.objectsToDeactivate[0].activeSelf);
		Assert.Equal(Layers.InterfaceLayerMask, plane.gameObject.layer);
		// The plane sits 10 units ahead of the weapon camera, so with a 20° vertical half-angle
		// its height is 2 × 10 × tan 20° ≈ 7.28, and its width is that height times the 1280 × 720
		// screen aspect.
		float height = 2f * 10f * Mathf.Tan(20f * Mathf.Deg2Rad);
		Assert.Equal(height, plane.localScale.z, 3);
		Assert.Equal(height * 1280f / 720f, plane.localScale.x, 3);
		Transform camera = Main.WeaponCamera.transform;
		Assert.True((plane.position - (camera.position + camera.forward * 10f)).magnitude < 1e-2f);
		Assert.Equal(Interface.ResolutionAspect, scope.m.GetFloat("ResolutionAspect"));

		weapon.aimed = false;
		Scene.Frames(Scene.FrameTime);
		Assert.False(plane.gameObject.activeSelf);
		Assert.True(scope.objectsToDeactivate[0].activeSelf);
	}

	[Fact]
	public void WalkingIntoABushRustlesBendsAndSlowsThePlayer()
	{
		// Takes the Lod_0 child of an active bush whose bending is still off, so the enabled check
		// later shows that contact turned it on.
		Transform bush = TerrainObject.TerrainBatches.BatchAdditionalObjects.SelectMany(l => l)
			.Where(o => o.gameObject.activeInHierarchy).Select(o => o.FindChild("Lod_0")).First(o => o && o.GetComponent<BushUpdate>() && !o.GetComponent<TouchBendingCollision>().enabled);
		TouchBendingCollision bending = bush.GetComponent<TouchBendingCollision>();
		int rustles = Bushes.BushesSoundSource.played.Count;
		Scene.StandNear(bush.position, 5f);
		Scene.Frames(0.5f);
		bool slowed = false;
		Vector3 from = Main.t.position;
		// Walks toward the bush in 30 equal steps and stops at the first step where the player is
		// slowed, so the checks that follow run while still in contact.
		for (int step = 1; step <= 30 && !slowed; step++)
		{
			Scene.Walk(Vector3.Lerp(from, bush.position, step / 30f), 3f, false);
			slowed = CharacterMovement.BushSpeedFactor;
		}
		Assert.True(slowed);
		Assert.True(bending.enabled);
		Assert.Equal(rustles + 1, Bushes.BushesSoundSource.played.Count);
		// The shared rustle sound object is moved under this bush.
		Assert.Equal(bush, Bushes.BushSoundTransform.parent);
		Scene.Frames(0.5f);
		// Half a second later the slowdown is over but the plant is still bent, and three seconds
		// after that the matrix is back at identity.
		Assert.False(CharacterMovement.BushSpeedFactor);
		Assert.False(IsIdentity(bush.renderer.sharedMaterial.GetMatrix("_RotMatrix"), 1e-4f));
		Scene.Frames(3f);
		Assert.True(IsIdentity(bush.renderer.sharedMaterial.GetMatrix("_RotMatrix"), 1e-3f));
	}

	[Fact]
	public void BendingNeedsThePlayerMovingAndSettlesAfterTheDuration()
	{
		TouchBendingPlayerListener playerListener = Main.CharacterTouchBendingPlayerListener;
		GameObject standIn = new GameObject("Listener");
		standIn.SetActive(false);
		TouchBendingPlayerListener listener = standIn.AddComponent<TouchBendingPlayerListener>();
		Main.CharacterTouchBendingPlayerListener = listener;
		GameObject plant = new GameObject("Plant");
		plant.AddComponent<MeshFilter>().sharedMesh = Helpers.GetCubeMesh(1f);
		plant.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		plant.AddComponent<TouchBendingCollision>();
		Material m = plant.renderer.sharedMaterial;

		Scene.Frames(0.3f);
		// Entry [3, 3] reads 0, unlike identity's 1, so no bend has been set while the player
		// stands still.
		Assert.Equal(0f, m.GetMatrix("_RotMatrix")[3, 3]);
		listener.Player_Speed = 1f;
		listener.Player_Direction = Vector3.forward;
		Scene.Frames(0.12f);
		// 0.12 s of movement is enough to slow the player; the bend then lasts after speed drops
		// to zero and settles within 3.5 s.
		Assert.True(CharacterMovement.BushSpeedFactor);
		listener.Player_Speed = 0f;
		Scene.Frames(1f);
		Assert.False(IsIdentity(m.GetMatrix("_RotMatrix"), 1e-4f));
		Scene.Frames(2.5f);
		Assert.True(IsIdentity(m.GetMatrix("_RotMatrix"), 1e-6f));
		Assert.False(CharacterMovement.BushSpeedFactor);
		Assert.Equal(0f, plant.GetComponent<TouchBendingCollision>().Bounce(5f));

		Main.CharacterTouchBendingPlayerListener = playerListener;
		Object.DestroyImmediate(plant);
		Object.DestroyImmediate(standIn);
	}

	[Fact]
	public void FrameRateLabelShowsTheAverageOverTwoSeconds()
	{
		Scene.Frames(2.1f);
		// After 2.1 s of frames the label shows the average over the last two seconds.
		Assert.Equal("60 fps", GUI.lastLabel);
	}

	[Fact]
	public void BoundsSizeOfTheObjectsRenderersIsShown()
	{
		GameObject crate = GameObject.Find("Crate");
		crate.transform.localScale = new Vector3(4f, 1f, 2f);
		Scene.Frames(Scene.FrameTime);
		// One frame after the rescale, the reported size follows the new scale.
		Vector3 size = crate.GetComponent<ShowObjectRendererBoundsSize>().ObjectRendererBoundsSize;
		Assert.True((size - new Vector3(4f, 1f, 2f)).magnitude < 1e-4f);
	}
}
