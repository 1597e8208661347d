// Stand-in for Unity's Transform and RectTransform: the hierarchy, paths, positions and scale (rotation is kept, never applied).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> Children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		public int childCount { get { return Children.Count; } }

		/// <summary>
		/// In this stub it is always (0, 0, 1), whatever localRotation holds, unlike Unity, which
		/// turns the forward axis by the world rotation.
		/// </summary>
		public Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			// The parent's rotation is left out here, unlike Unity, which rotates the scaled local
			// offset by the parent's rotation before adding it.
			get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set { localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == _parent)
			{
				return;
			}
			Vector3 worldPosition = position;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null)
			{
				_parent.Children.Remove(this);
			}
			else
			{
				Engine.Roots.Remove(gameObject);
			}
			_parent = newParent;
			if (newParent != null)
			{
				newParent.Children.Add(this);
			}
			else if (!gameObject.IsAsset)
			{
				Engine.Roots.Add(gameObject);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				localScale = _parent == null ? worldScale : Divide(worldScale, _parent.lossyScale);
			}
			Engine.ActiveChanged(gameObject, wasActive);
		}

		public Transform GetChild(int index)
		{
			return Children[index];
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.Children.FirstOrDefault(child => child.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public void Translate(float x, float y, float z)
		{
			position += new Vector3(x, y, z);
		}

		public void SetAsFirstSibling()
		{
			MoveSibling(0);
		}

		public void SetAsLastSibling()
		{
			MoveSibling(int.MaxValue);
		}

		void MoveSibling(int index)
		{
			List<Transform> siblings = _parent != null ? _parent.Children : null;
			if (siblings != null)
			{
				siblings.Remove(this);
				siblings.Insert(System.Math.Min(index, siblings.Count), this);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return Children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}
	}
}
