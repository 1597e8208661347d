// Stand-in for Unity's UnityEngine.Object and the plain asset types (ScriptableObject, TextAsset and blank art placeholders).
// A destroyed object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool IsDestroyed;

		public virtual string name
		{
			get { return _name ?? ""; }
			set { _name = value; }
		}

		public int GetInstanceID()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.IsDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public override bool Equals(object other)
		{
			return other == null ? IsNull(this) : ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// Does nothing here; Unity keeps the object through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjectsOfType<T>();
		}

		public static Object Instantiate(Object original)
		{
			return Assets.Clone(original, null, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Assets.Clone(original, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Assets.Clone(original, parent, null);
		}

		/// <summary>
		/// The rotation is ignored here, where Unity applies it to the copy.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Assets.Clone(original, null, position);
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }

		public override string ToString()
		{
			return text;
		}
	}

	// Art is not here: a load of these types gives a blank placeholder named after its path.
	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
		/// <summary>
		/// Always 1 by 1 here, not the image's size in pixels as in Unity.
		/// </summary>
		public virtual int width { get { return 1; } }
		public virtual int height { get { return 1; } }
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}
}
