using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the placeholder scene once, adds Main to the player as the example does, and records
/// the first two seconds.
/// </summary>
public class WorldFixture
{
	public readonly List<float> FadeAtSeconds = new List<float>();
	public readonly Vector3 GravityAtStart;
	public readonly float AdShownAt = -1f;

	public WorldFixture()
	{
		Scene.Build().AddComponent<Main>();
		for (int frame = 0; frame <= 120; frame++)
		{
			Host.Step(Scene.FrameTime);
			if (frame % 60 == 0) FadeAtSeconds.Add(FadeScreen.FadeValue);
			if (Ads.AdShown && AdShownAt < 0f) AdShownAt = Time.time;
		}
		GravityAtStart = Physics.gravity;
	}
}

[CollectionDefinition("World")]
public class WorldCollection : ICollectionFixture<WorldFixture> { }
