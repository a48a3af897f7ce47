// Stand-in for the Unity engine's 2D trigger colliders. Not Unity's code; no physics engine: each
// frame the engine pairs overlapping active colliders and sends the trigger messages.
using System;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour {
		public Vector2 offset;

		internal Vector2 Center {
			get { return (Vector2)transform.position + offset; }
		}

		/// <summary>
		/// Half extents of the box around the shape.
		/// </summary>
		internal abstract Vector2 Extents { get; }

		internal abstract bool Contains(Vector2 point);

		internal bool Overlaps(Collider2D other) {
			Vector2 d = Center - other.Center;
			if (this is CircleCollider2D a && other is CircleCollider2D b) return d.magnitude <= a.radius + b.radius;
			return Math.Abs(d.x) <= Extents.x + other.Extents.x && Math.Abs(d.y) <= Extents.y + other.Extents.y;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);

		internal override Vector2 Extents {
			get { return new Vector2(size.x / 2f, size.y / 2f); }
		}

		internal override bool Contains(Vector2 point) {
			Vector2 d = point - Center;
			return Math.Abs(d.x) <= size.x / 2f && Math.Abs(d.y) <= size.y / 2f;
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		internal override Vector2 Extents {
			get { return new Vector2(radius, radius); }
		}

		internal override bool Contains(Vector2 point) {
			return (point - Center).magnitude <= radius;
		}
	}

	public static class Physics2D {
		public static Collider2D OverlapPoint(Vector2 point) {
			return Engine.All<Collider2D>().FirstOrDefault(c => c.isOn && c.Contains(point));
		}
	}
}
