// Stand-in for the Unity engine: physics queries against the world bounds of box and capsule
// colliders; no simulation.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public class Collision
	{
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool isTrigger;

		// World bounds of a local box, its corners carried through the transform.
		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
			return b;
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			return Physics.Cast(this, bounds, ray.origin, ray.direction, 0f, maxDistance, out hit);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return WorldBounds(transform, center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				if (direction == 0) size.x = Math.Max(height, radius * 2f);
				else if (direction == 1) size.y = Math.Max(height, radius * 2f);
				else size.z = Math.Max(height, radius * 2f);
				return WorldBounds(transform, center, size);
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static Collider[] Colliders(int layerMask)
		{
			return GameObject.all.Where(g => g.activeInScene && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components.OfType<Collider>()).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider c in Colliders(layerMask))
				if (Cast(c, c.bounds, origin, direction.normalized, radius, maxDistance, out RaycastHit h) && h.distance < hitInfo.distance)
					hitInfo = h;
			return hitInfo.collider != null;
		}

		// Slab test of the ray against the bounds grown by the radius; a ray that starts inside
		// them hits nothing.
		internal static bool Cast(Collider c, Bounds b, Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 lo = b.min - Vector3.one * radius, hi = b.max + Vector3.one * radius;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
				float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
				float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
				float h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Math.Abs(d) < 1e-9f) { if (o < l || o > h) return false; continue; }
				float t1 = (l - o) / d, t2 = (h - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > enter) { enter = t1; axis = i; }
				exit = Math.Min(exit, t2);
			}
			if (enter < 0f || enter > exit || enter > maxDistance) return false;
			float sign = -Math.Sign(axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z);
			hit.normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			hit.point = b.ClosestPoint(origin + dir * enter);
			hit.distance = enter;
			hit.collider = c;
			return true;
		}
	}
}
