// Stand-in for Unity's Resources, Instantiate and JsonUtility, on Newtonsoft.Json.
//
// Assets live under Resources/ next to the program and are loaded by their path without extension:
// - <path>.json holding a GameObject tree (a prefab):
//     {"name": "Window", "active": true, "tag": "Untagged", "layer": 0,
//      "components": [{"type": "RectTransform"}, {"type": "Button", "m_Interactable": true}, ...],
//      "children": [ ...the same form... ]}
//   "type" is a component class's name; a first "Transform"/"RectTransform" entry sets the transform (else a Transform).
//   The other keys are the component's serialized fields (public, or [SerializeField]), as JsonUtility writes them.
//   They are the stand-in's field names, Unity's for the UI controls: Button m_OnClick, Selectable m_Interactable,
//   m_Navigation {"m_Mode": 4, "m_SelectOnDown": {"ref": ...}}, m_TargetGraphic; Toggle m_IsOn; Slider m_Value;
//   Dropdown m_Options [{"m_Text": ...}], m_Value; InputField m_Text; Text/TMP text; Graphic color; Image sprite.
//   A reference to an object of the same tree is {"ref": "Child/Path"} ("" is the root; the field's type picks the
//   component); a reference to another asset is {"asset": "Resources/path"}. A UnityEvent (a button's onClick) is a
//   list of persistent listeners: [{"target": "Child/Path", "type": "Component or GameObject", "method": "Name", "arg": value}].
// - <path>.json holding a ScriptableObject: {"type": "LevelData", ...its serialized fields}.
// - <path>.txt: a TextAsset.
// Art is not here: a load of Sprite, Texture, AudioClip, Font or Material gives a blank placeholder named after its path;
// LoadAll of an art type gives one per file in the folder (any file, e.g. an empty Theme.ogg).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Assets.Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Assets.Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return Assets.LoadAll(path, systemTypeInstance);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Assets.LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			// Loads at once inside the call and returns a request that is already done, unlike
			// Unity, which loads in the background and finishes on a later frame.
			return new ResourceRequest { asset = Load(path) };
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			// Fields holding UnityEngine.Object references come out as null, unlike Unity's
			// JsonUtility, which writes an instanceID entry for each such reference.
			return JsonConvert.SerializeObject(obj, Assets.Json);
		}

		public static T FromJson<T>(string json)
		{
			// Any type is accepted here, including classes derived from UnityEngine.Object, which
			// Unity's FromJson rejects with an exception.
			return JsonConvert.DeserializeObject<T>(json, Assets.Json);
		}
	}

	internal static class Assets
	{
		static readonly Type[] _artTypes = { typeof(Sprite), typeof(Texture), typeof(AudioClip), typeof(Font), typeof(Material) };
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static Dictionary<string, Type> _types;

		[ThreadStatic]
		static GameObject _loadingRoot;

		internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new ObjectReferenceConverter(), new UnityEventConverter() }
		};

		static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		static bool IsArt(Type type)
		{
			return _artTypes.Any(art => art.IsAssignableFrom(type));
		}

		internal static Object Load(string path, Type type)
		{
			Object asset;
			string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
				? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
				: null;
			// An art type always yields a placeholder, even when no file exists at the path, where
			// Unity's Resources.Load gives null; each type and path pair keeps one placeholder for
			// the run.
			if (IsArt(type))
			{
				string key = type.Name + ":" + path;
				if (!_cache.TryGetValue(key, out asset))
				{
					asset = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type);
					asset.name = Path.GetFileName(path);
					_cache[key] = asset;
				}
				return asset;
			}
			if (file == null)
			{
				return null;
			}
			if (!_cache.TryGetValue(path, out asset))
			{
				asset = LoadFile(path, file);
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		internal static Object[] LoadAll(string path, Type type)
		{
			string folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder))
			{
				Object single = Load(path, type);
				return single ? new[] { single } : new Object[0];
			}
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
				.Select(f => Load(f.Substring(0, f.Length - Path.GetExtension(f).Length), type))
				.Where(asset => asset)
				.ToArray();
		}

		static Object LoadFile(string path, string file)
		{
			Object asset;
			if (Path.GetExtension(file) == ".txt")
			{
				asset = new TextAsset { text = File.ReadAllText(file) };
				asset.name = Path.GetFileName(path);
				_cache[path] = asset;
				return asset;
			}
			if (Path.GetExtension(file) != ".json")
			{
				return null;
			}
			JObject data = JObject.Parse(File.ReadAllText(file));
			GameObject previousRoot = _loadingRoot;
			try
			{
				if (data["components"] == null && data["children"] == null)
				{
					asset = (Object)Activator.CreateInstance(FindType((string)data["type"]), true);
					asset.name = Path.GetFileName(path);
					_cache[path] = asset;
					_loadingRoot = null;
					Populate(asset, data);
					return asset;
				}
				List<KeyValuePair<Object, JObject>> fields = new List<KeyValuePair<Object, JObject>>();
				GameObject root = LoadTree(data, null, fields);
				_cache[path] = root;
				_loadingRoot = root;
				foreach (KeyValuePair<Object, JObject> entry in fields)
				{
					Populate(entry.Key, entry.Value);
				}
				return root;
			}
			finally
			{
				_loadingRoot = previousRoot;
			}
		}

		static void Populate(Object target, JObject data)
		{
			using (JsonReader reader = data.CreateReader())
			{
				JsonSerializer.Create(Json).Populate(reader, target);
			}
		}

		static GameObject LoadTree(JObject node, Transform parent, List<KeyValuePair<Object, JObject>> fields)
		{
			JObject[] components = (node["components"] as JArray ?? new JArray()).Cast<JObject>().ToArray();
			Type transformType = components.Select(c => FindType((string)c["type"])).FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			GameObject go = new GameObject((string)node["name"] ?? "GameObject", transformType, true);
			go.SetActive((bool?)node["active"] ?? true);
			go.tag = (string)node["tag"] ?? "Untagged";
			go.layer = (int?)node["layer"] ?? 0;
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			foreach (JObject component in components)
			{
				Type type = FindType((string)component["type"]);
				fields.Add(new KeyValuePair<Object, JObject>(typeof(Transform).IsAssignableFrom(type) ? go.transform : go.Attach(type), component));
			}
			foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>())
			{
				LoadTree(child, go.transform, fields);
			}
			return go;
		}

		/// <summary>A component or ScriptableObject class by its name, from the game and its stand-ins.</summary>
		internal static Type FindType(string name)
		{
			if (_types == null)
			{
				List<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
				for (int i = 0; i < assemblies.Count; i++)
				{
					foreach (AssemblyName reference in assemblies[i].GetReferencedAssemblies())
					{
						if (!reference.Name.StartsWith("System") && !reference.Name.StartsWith("Microsoft") && assemblies.All(a => a.GetName().Name != reference.Name))
						{
							assemblies.Add(Assembly.Load(reference));
						}
					}
				}
				_types = new Dictionary<string, Type>();
				foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t)).OrderBy(t => t.Namespace != null))
				{
					if (!_types.ContainsKey(type.Name))
					{
						_types[type.Name] = type;
					}
				}
			}
			Type found;
			if (name == null || !_types.TryGetValue(name, out found))
			{
				throw new InvalidDataException("Unknown component type in asset: " + name);
			}
			return found;
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (original is ScriptableObject)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject root = CopyTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			root.name = source.name + "(Clone)";
			if (parent != null)
			{
				root.transform.SetParent(parent, false);
			}
			if (position.HasValue)
			{
				root.transform.position = position.Value;
			}
			Engine.AddToScene(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.transform.GetType(), true);
			copy.SetActive(source.activeSelf);
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			foreach (Component component in source.Components.Where(c => c))
			{
				map[component] = component is Transform ? copy.transform : copy.Attach(component.GetType());
			}
			foreach (Transform child in source.transform.Children.ToArray())
			{
				CopyTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in SerializedFields(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType && !HoldsReferences(value.GetType()))
			{
				return value;
			}
			if (value is Object obj)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (value is UnityEventBase unityEvent)
			{
				return unityEvent.CloneWith(map);
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			object result = Activator.CreateInstance(value.GetType(), true);
			if (value is IList list)
			{
				foreach (object item in list)
				{
					((IList)result).Add(CopyValue(item, map));
				}
				return result;
			}
			CopyFields(value, result, map);
			return result;
		}

		/// <summary>A struct with object references in it (Navigation): copied field by field, so that they are remapped.</summary>
		static bool HoldsReferences(Type type)
		{
			return !type.IsPrimitive && !type.IsEnum && SerializedFields(type).Any(f => !f.FieldType.IsValueType || HoldsReferences(f.FieldType));
		}

		/// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (!_fields.TryGetValue(type, out fields))
			{
				List<FieldInfo> found = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Reverse())
					{
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
							&& IsSerializable(field.FieldType) && found.All(f => f.Name != field.Name))
						{
							found.Add(field);
						}
					}
				}
				found.Reverse();
				fields = _fields[type] = found.ToArray();
			}
			return fields;
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)
				|| (type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "UnityEngine") && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		/// <summary>Objects are read and written through the fields Unity serializes, and receive its serialization callbacks.</summary>
		sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return SerializedFields(objectType).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType.IsArray
					|| objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>) || !IsSerializable(objectType) && !typeof(Object).IsAssignableFrom(objectType))
				{
					return base.CreateContract(objectType);
				}
				JsonObjectContract contract = CreateObjectContract(objectType);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return contract;
			}
		}

		/// <summary>Reads {"ref": path} and {"asset": path}; JsonUtility writes no object references.</summary>
		sealed class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				if (token.Type != JTokenType.Object)
				{
					return null;
				}
				if (token["asset"] != null)
				{
					return Load((string)token["asset"], objectType);
				}
				Transform found = Resolve((string)token["ref"]);
				if (found == null)
				{
					return null;
				}
				if (objectType == typeof(GameObject))
				{
					return found.gameObject;
				}
				return objectType.IsInstanceOfType(found) ? found : found.gameObject.GetComponent(objectType);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteNull();
			}
		}

		static Transform Resolve(string path)
		{
			if (path == null || _loadingRoot == null)
			{
				return null;
			}
			Transform found = path == "" ? _loadingRoot.transform : _loadingRoot.transform.Find(path);
			if (found == null)
			{
				Debug.LogError("Asset " + _loadingRoot.name + " has no object at " + path);
			}
			return found;
		}

		sealed class UnityEventConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(UnityEventBase).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				UnityEventBase unityEvent = (UnityEventBase)Activator.CreateInstance(objectType);
				foreach (JObject listener in JArray.Load(reader).Cast<JObject>())
				{
					Transform target = Resolve((string)listener["target"] ?? "");
					string typeName = (string)listener["type"];
					unityEvent.PersistentCalls.Add(new PersistentCall
					{
						Target = typeName == null || typeName == "GameObject" ? target.gameObject : target.GetComponent(FindType(typeName)),
						Method = (string)listener["method"],
						Argument = listener["arg"]
					});
				}
				return unityEvent;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartArray();
				writer.WriteEndArray();
			}
		}
	}
}
