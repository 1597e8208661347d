// Stand-in for the Unity player loop: the scene's objects, the life-cycle messages, coroutines, destruction and the frame loop.
// Time is simulated: each frame advances it by a fixed step, so runs are repeatable; web requests in flight are let finish
// at the start of the next frame (Networking.cs). Commands come from the console (ConsoleInput.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame advances Time by exactly this step, so deltaTime is always 0.02, unlike
		/// Unity, where it is the measured length of the last frame.
		/// </summary>
		public const float FrameTime = 0.02f;

		internal static readonly List<GameObject> Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
		static bool _quitting;

		public static int FrameCount { get; private set; }

		/// <summary>Runs frames, one console command between two frames, until the game quits or the input ends.</summary>
		public static void Run()
		{
			Frame();
			Broadcast("OnApplicationFocus", true);
			// No frame runs while the loop waits for a line, so game time stands still between
			// commands, unlike Unity's player loop, which runs frames continuously.
			while (!_quitting)
			{
				string line = Console.ReadLine();
				if (line == null)
				{
					break;
				}
				ConsoleInput.Execute(line.Trim());
			}
			Broadcast("OnApplicationQuit");
		}

		public static void Quit()
		{
			_quitting = true;
		}

		/// <summary>Runs frames for the given game time.</summary>
		public static void Wait(float seconds)
		{
			float until = Time.time + seconds;
			while (Time.time < until - FrameTime / 2 && !_quitting)
			{
				Frame();
			}
		}

		/// <summary>One frame; the console's input (a click, a text, a choice) runs in its update, as Unity's event system does.</summary>
		public static void Frame(Action input = null)
		{
			// A frame sends only Start, Update and LateUpdate and steps coroutines; unlike Unity
			// there is no FixedUpdate, physics or rendering pass.
			FrameCount++;
			Time.Advance(FrameTime);
			Networking.UnityWebRequest.FinishPending();
			ConsoleInput.BeginFrame();
			// what a Start creates starts in the same pass, before any Update
			for (int i = 0; i < _behaviours.Count; i++)
			{
				MonoBehaviour behaviour = _behaviours[i];
				if (!behaviour.Started && behaviour.isActiveAndEnabled)
				{
					behaviour.Started = true;
					Send(behaviour, "Start");
				}
			}
			input?.Invoke();
			Send("Update");
			RunCoroutines(false);
			Send("LateUpdate");
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> entry in _toDestroy.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					_toDestroy.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
			ConsoleInput.EndFrame();
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (behaviour.Started && behaviour.isActiveAndEnabled)
				{
					Send(behaviour, message);
				}
			}
		}

		static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (behaviour)
				{
					Send(behaviour, message, args);
				}
			}
		}

		/// <summary>Calls a message method (any access, the most derived one) as Unity does, logging what it throws.</summary>
		internal static void Send(Behaviour behaviour, string message, params object[] args)
		{
			Type type = behaviour.GetType();
			string key = type.FullName + "." + message;
			MethodInfo method;
			if (!_messages.TryGetValue(key, out method))
			{
				for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
				}
				_messages[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				object result = method.Invoke(behaviour, args);
				if (result is IEnumerator routine && behaviour is MonoBehaviour mono)
				{
					mono.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		/// <summary>Awake and OnEnable of a component that is now in an active part of the scene.</summary>
		internal static void Awaken(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			if (behaviour == null || behaviour.IsDestroyed)
			{
				return;
			}
			if (!behaviour.Awoken)
			{
				behaviour.Awoken = true;
				if (behaviour is MonoBehaviour mono)
				{
					_behaviours.Add(mono);
				}
				Send(behaviour, "Awake");
			}
			if (behaviour.enabled && !behaviour.EnabledCalled && behaviour.gameObject.activeInHierarchy && behaviour)
			{
				behaviour.EnabledCalled = true;
				Send(behaviour, "OnEnable");
			}
		}

		static void Disable(Behaviour behaviour)
		{
			if (behaviour.EnabledCalled)
			{
				behaviour.EnabledCalled = false;
				Send(behaviour, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			if (behaviour.gameObject.IsAsset || !behaviour.gameObject.activeInHierarchy)
			{
				return;
			}
			if (behaviour.enabled)
			{
				Awaken(behaviour);
			}
			else
			{
				Disable(behaviour);
			}
		}

		/// <summary>Follows a change of activeInHierarchy through the object's part of the hierarchy.</summary>
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool active = go.activeInHierarchy;
			if (go.IsAsset || active == wasActive)
			{
				return;
			}
			foreach (Transform t in ActiveParts(go.transform, go.transform).ToList())
			{
				foreach (Component component in t.gameObject.Components.ToArray())
				{
					if (active)
					{
						Awaken(component);
					}
					else if (component is Behaviour behaviour)
					{
						Disable(behaviour);
						if (behaviour is MonoBehaviour mono)
						{
							StopCoroutines(mono);
						}
					}
				}
			}
		}

		/// <summary>Brings a new tree (from Instantiate) into the scene and runs Awake and OnEnable.</summary>
		internal static void AddToScene(GameObject root)
		{
			List<Transform> all = Hierarchy(root.transform).ToList();
			foreach (Transform t in all)
			{
				t.gameObject.IsAsset = false;
			}
			if (root.transform.parent == null)
			{
				Roots.Add(root);
			}
			foreach (Transform t in all)
			{
				if (t.gameObject.activeInHierarchy)
				{
					foreach (Component component in t.gameObject.Components.ToArray())
					{
						Awaken(component);
					}
				}
			}
		}

		/// <summary>The object and those of its descendants that are active themselves, under active parents.</summary>
		static IEnumerable<Transform> ActiveParts(Transform t, Transform origin)
		{
			if (t != origin && !t.gameObject.activeSelf)
			{
				yield break;
			}
			yield return t;
			foreach (Transform child in t.Children.ToArray())
			{
				foreach (Transform part in ActiveParts(child, origin))
				{
					yield return part;
				}
			}
		}

		internal static IEnumerable<Transform> Hierarchy(Transform root)
		{
			yield return root;
			foreach (Transform child in root.Children.ToArray())
			{
				foreach (Transform t in Hierarchy(child))
				{
					yield return t;
				}
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj)
			{
				_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component component = obj as Component;
				if (component != null)
				{
					DestroyComponent(component);
					component.gameObject.Components.Remove(component);
				}
				obj.IsDestroyed = true;
				return;
			}
			foreach (Transform t in Hierarchy(go.transform).Reverse().ToList())
			{
				foreach (Component component in t.gameObject.Components.ToArray())
				{
					DestroyComponent(component);
				}
				t.gameObject.IsDestroyed = true;
			}
			if (go.transform.parent != null)
			{
				go.transform.parent.Children.Remove(go.transform);
			}
			Roots.Remove(go);
		}

		static void DestroyComponent(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null && !behaviour.IsDestroyed)
			{
				Disable(behaviour);
				if (behaviour.Awoken)
				{
					Send(behaviour, "OnDestroy");
				}
				if (behaviour is MonoBehaviour mono)
				{
					StopCoroutines(mono);
					_behaviours.Remove(mono);
				}
			}
			component.IsDestroyed = true;
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, 2);
			foreach (GameObject root in Roots.ToArray())
			{
				if (!root.activeInHierarchy)
				{
					continue;
				}
				if (parts.Length == 2)
				{
					Transform found = root.name == parts[0] ? root.transform.Find(parts[1]) : null;
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
					continue;
				}
				Transform match = Hierarchy(root.transform).FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy);
				if (match != null)
				{
					return match.gameObject;
				}
			}
			return null;
		}

		internal static T[] FindObjectsOfType<T>() where T : Object
		{
			// A root's own components count even when the root is inactive (see
			// GameObject.Collect), unlike Unity's FindObjectsOfType, which leaves out inactive
			// objects.
			return Roots.ToArray().SelectMany(root => root.GetComponentsInChildren<Component>(false)).OfType<T>().ToArray();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			_coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in _coroutines.Where(c => c.Owner == (object)owner))
			{
				coroutine.Done = true;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine coroutine in _coroutines.ToArray())
			{
				if (!coroutine.Done && !coroutine.Owner)
				{
					coroutine.Done = true;
				}
				if (!coroutine.Done && IsReady(coroutine.Waiting, endOfFrame))
				{
					Step(coroutine);
				}
			}
			_coroutines.RemoveAll(c => c.Done);
		}

		static bool IsReady(object waiting, bool endOfFrame)
		{
			if (waiting is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (waiting is float until)
			{
				return Time.time >= until - FrameTime / 2;
			}
			if (waiting is Coroutine other)
			{
				return other.Done;
			}
			if (waiting is AsyncOperation operation)
			{
				return operation.isDone;
			}
			return true;
		}

		/// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs inside it, as a nested coroutine.</summary>
		static void Step(Coroutine coroutine)
		{
			while (!coroutine.Done)
			{
				IEnumerator routine = coroutine.Routines.Peek();
				bool moved;
				try
				{
					moved = routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					coroutine.Done = true;
					return;
				}
				if (!moved)
				{
					coroutine.Routines.Pop();
					coroutine.Done = coroutine.Routines.Count == 0;
					continue;
				}
				object current = routine.Current;
				if (current is IEnumerator nested)
				{
					coroutine.Routines.Push(nested);
					continue;
				}
				WaitForSeconds wait = current as WaitForSeconds;
				coroutine.Waiting = wait != null ? (object)(Time.time + wait.Seconds) : current;
				return;
			}
		}
	}
}
