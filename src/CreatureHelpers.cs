using UnityEngine;

public class CreatureHelpers : MonoBehaviour
{
	/// <summary>
	/// Puts the creature's sound source on the given bone, so its sounds come from there.
	/// </summary>
	public static void AddAudioSourceToCreature(Transform t)
	{
		t.gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Finds the sound source that AddAudioSourceToCreature put on a bone of the creature and sets
	/// it up; null when the creature has none.
	/// </summary>
	public static AudioSource InitCreatureSounds(Transform t)
	{
		AudioSource[] sources = t.GetComponentsInChildren<AudioSource>();
		if (sources.Length == 0) return null;
		AudioSource s = sources[0];
		s.playOnAwake = false;
		s.rolloffMode = AudioRolloffMode.Linear;
		s.volume = Main.SoundEffectsVolume;
		return s;
	}

	/// <summary>
	/// Fits the capsule, lying along the body (Z), around the head, legs and arms in the creature's
	/// own space.
	/// </summary>
	public static void UpdateCreatureCapsule(Transform t, CapsuleCollider c, Transform Head, Transform RLeg, Transform LLeg, Transform RArm, Transform LArm)
	{
		Bounds b = new Bounds(t.InverseTransformPoint(Head.position), Vector3.zero);
		b.Encapsulate(t.InverseTransformPoint(RLeg.position));
		b.Encapsulate(t.InverseTransformPoint(LLeg.position));
		b.Encapsulate(t.InverseTransformPoint(RArm.position));
		b.Encapsulate(t.InverseTransformPoint(LArm.position));
		c.direction = 2;
		c.center = b.center;
		c.radius = Mathf.Max(b.extents.x, b.extents.y);
		c.height = b.size.z + c.radius * 2.0f;
	}
}
