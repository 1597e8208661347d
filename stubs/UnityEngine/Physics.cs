// Stand-in for Unity's 2D and 3D physics queries: Physics2D casts and Physics.Raycast test the shapes of the active
// colliders in the scene (positions and scale apply, rotation does not). There is no simulation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		/// <summary>
		/// The direction is kept as given; Unity's Ray normalizes it, so here Raycast's distances
		/// and maxDistance count in multiples of the direction's length.
		/// </summary>
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct LayerMask
	{
		/// <summary>Unity's built-in layers, and the game's own "Ground" as the first user layer.</summary>
		static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground" };

		public static int NameToLayer(string layerName)
		{
			return layerName == "" ? -1 : Array.IndexOf(_layers, layerName);
		}
	}

	/// <summary>A world shape: a polygon, or a circle (a point is a circle of radius 0).</summary>
	internal sealed class Shape2D
	{
		public Vector2[] Points;
		public Vector2 Center;
		public float Radius;

		public bool IsCircle { get { return Points == null; } }

		public Bounds Bounds
		{
			get
			{
				if (IsCircle)
				{
					return new Bounds(Center, new Vector3(Radius * 2, Radius * 2, 0));
				}
				float minX = Points.Min(p => p.x), maxX = Points.Max(p => p.x), minY = Points.Min(p => p.y), maxY = Points.Max(p => p.y);
				return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, 0), new Vector3(maxX - minX, maxY - minY, 0));
			}
		}

		public static Shape2D Box(Vector2 center, Vector2 size)
		{
			float x = Math.Abs(size.x) / 2, y = Math.Abs(size.y) / 2;
			return new Shape2D { Points = new[] { center + new Vector2(-x, -y), center + new Vector2(x, -y), center + new Vector2(x, y), center + new Vector2(-x, y) } };
		}

		public bool Overlaps(Shape2D other)
		{
			if (IsCircle && other.IsCircle)
			{
				return Vector2.Distance(Center, other.Center) <= Radius + other.Radius;
			}
			if (IsCircle || other.IsCircle)
			{
				Shape2D circle = IsCircle ? this : other, polygon = IsCircle ? other : this;
				return polygon.Contains(circle.Center) || polygon.Edges().Any(e => SegmentDistance(circle.Center, e.Key, e.Value) <= circle.Radius);
			}
			return Points.Any(other.Contains) || other.Points.Any(Contains)
				|| Edges().Any(a => other.Edges().Any(b => Cross(a.Key, a.Value, b.Key, b.Value)));
		}

		IEnumerable<KeyValuePair<Vector2, Vector2>> Edges()
		{
			for (int i = 0; i < Points.Length; i++)
			{
				yield return new KeyValuePair<Vector2, Vector2>(Points[i], Points[(i + 1) % Points.Length]);
			}
		}

		/// <summary>Inside the polygon (even-odd rule) or on its outline.</summary>
		bool Contains(Vector2 point)
		{
			bool inside = false;
			foreach (KeyValuePair<Vector2, Vector2> edge in Edges())
			{
				Vector2 a = edge.Key, b = edge.Value;
				if (SegmentDistance(point, a, b) < 1e-6f)
				{
					return true;
				}
				if ((a.y > point.y) != (b.y > point.y) && point.x < a.x + (point.y - a.y) / (b.y - a.y) * (b.x - a.x))
				{
					inside = !inside;
				}
			}
			return inside;
		}

		static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float lengthSquared = ab.x * ab.x + ab.y * ab.y;
			float t = lengthSquared == 0 ? 0 : Mathf.Clamp(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / lengthSquared, 0, 1);
			return Vector2.Distance(p, a + ab * t);
		}

		static bool Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			return Side(a, b, c) * Side(a, b, d) < 0 && Side(c, d, a) * Side(c, d, b) < 0;
		}

		static float Side(Vector2 a, Vector2 b, Vector2 p)
		{
			return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
		}
	}

	public abstract class Collider2D : Behaviour
	{
		[SerializeField]
		Vector2 m_Offset;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		public Bounds bounds
		{
			get { return WorldShape().Bounds; }
		}

		/// <summary>A point of the collider's own space in the world.</summary>
		internal Vector2 ToWorld(Vector2 local)
		{
			Vector3 scale = transform.lossyScale;
			return (Vector2)transform.position + new Vector2((m_Offset.x + local.x) * scale.x, (m_Offset.y + local.y) * scale.y);
		}

		internal float Scale
		{
			get { return Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y)); }
		}

		internal abstract Shape2D WorldShape();
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField]
		float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Shape2D WorldShape()
		{
			return new Shape2D { Center = ToWorld(Vector2.zero), Radius = m_Radius * Scale };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField]
		Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape2D WorldShape()
		{
			Vector3 scale = transform.lossyScale;
			return Shape2D.Box(ToWorld(Vector2.zero), new Vector2(m_Size.x * scale.x, m_Size.y * scale.y));
		}
	}

	/// <summary>Its outline is m_Points (a square of side 1 when the asset gives none).</summary>
	public class PolygonCollider2D : Collider2D
	{
		[SerializeField]
		Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		public Vector2[] points { get { return m_Points; } set { m_Points = value; } }

		internal override Shape2D WorldShape()
		{
			return new Shape2D { Points = m_Points.Select(ToWorld).ToArray() };
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	/// <summary>
	/// Every cast here is an overlap test at the origin: the game casts with direction zero, or along the camera's forward,
	/// which has no part in the 2D plane. Hits come drawn-on-top first: the higher sorting order (of the nearest SortingGroup
	/// above the collider, else its nearest SpriteRenderer above), then the later one in the scene.
	/// </summary>
	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return RaycastAll(origin, direction).FirstOrDefault();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			return Overlap(new Shape2D { Center = origin });
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
		{
			return Overlap(new Shape2D { Center = origin, Radius = radius });
		}

		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction)
		{
			// The angle is ignored, so the box stays axis-aligned; Unity rotates the box by angle
			// degrees.
			return Overlap(Shape2D.Box(origin, size));
		}

		static RaycastHit2D[] Overlap(Shape2D shape)
		{
			Collider2D[] colliders = Engine.FindObjectsOfType<Collider2D>();
			return colliders
				.Select((collider, index) => new { collider, index })
				.Where(c => c.collider.isActiveAndEnabled && c.collider.WorldShape().Overlaps(shape))
				.OrderByDescending(c => SortingOrder(c.collider))
				.ThenByDescending(c => c.index)
				.Select(c => new RaycastHit2D { collider = c.collider })
				.ToArray();
		}

		static int SortingOrder(Collider2D collider)
		{
			SortingGroup group = collider.GetComponentInParent<SortingGroup>();
			if (group != null)
			{
				return group.sortingOrder;
			}
			SpriteRenderer sprite = collider.GetComponentInParent<SpriteRenderer>();
			return sprite != null ? sprite.sortingOrder : 0;
		}
	}

	public class Collider : Component
	{
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 m_Center;
		[SerializeField]
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds WorldBounds()
		{
			Vector3 scale = transform.lossyScale;
			Vector3 size = Vector3.Scale(scale, m_Size);
			return new Bounds(transform.position + Vector3.Scale(scale, m_Center), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public static class Physics
	{
		/// <summary>The nearest collider of the layers in layerMask that the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (Collider collider in Engine.FindObjectsOfType<Collider>())
			{
				float distance;
				// A collider that holds the ray's origin counts as a hit at distance 0 here, while
				// Unity's Physics.Raycast does not detect colliders it starts inside.
				if ((layerMask & 1 << collider.gameObject.layer) != 0 && Enters(ray, collider.bounds, out distance)
					&& distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
				{
					hitInfo = new RaycastHit { collider = collider, distance = distance };
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>Where the ray enters the box (the slab test); 0 when it starts inside.</summary>
		static bool Enters(Ray ray, Bounds box, out float distance)
		{
			float near = 0, far = float.PositiveInfinity;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { box.min.x, box.min.y, box.min.z }, max = { box.max.x, box.max.y, box.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (direction[i] == 0)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}
}
