// Stand-in for Unity's GameObject: a named node with components, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool IsAsset;
		bool _active = true;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, typeof(Transform), false)
		{
		}

		internal GameObject(string name, Type transformType, bool isAsset)
		{
			this.name = name;
			IsAsset = isAsset;
			transform = (Transform)Attach(transformType);
			if (!isAsset)
			{
				Engine.Roots.Add(this);
			}
		}

		public bool activeSelf { get { return _active; } }

		public bool activeInHierarchy
		{
			get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == _active)
			{
				return;
			}
			bool before = activeInHierarchy;
			_active = value;
			Engine.ActiveChanged(this, before);
		}

		internal Component Attach(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			Components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type) == null)
				{
					AddComponent(require.m_Type);
				}
			}
			Component component = Attach(type);
			if (!IsAsset && activeInHierarchy)
			{
				Engine.Awaken(component);
			}
			return component;
		}

		public Component GetComponent(Type type)
		{
			return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
		}

		public T GetComponent<T>()
		{
			return Components.OfType<T>().FirstOrDefault(c => (c as Object));
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default(T);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, true, includeInactive, found);
			return found.ToArray();
		}

		/// <summary>The object's own components count even when it is inactive (the game's DrawingCanvas.GetCorrectMesh relies on it); its children's only when active.</summary>
		static void Collect<T>(GameObject go, bool self, bool includeInactive, List<T> found)
		{
			if (!self && !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			found.AddRange(go.Components.OfType<T>().Where(c => (c as Object)));
			foreach (Transform child in go.transform.Children.ToArray())
			{
				Collect(child.gameObject, false, includeInactive, found);
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.Find(name);
		}
	}
}
