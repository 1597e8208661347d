// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners and the persistent
// listeners an asset sets up (a button's onClick in the prefab).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		internal readonly List<PersistentCall> PersistentCalls = new List<PersistentCall>();
		protected readonly List<Delegate> Listeners = new List<Delegate>();

		/// <summary>Removes the listeners added from code; the persistent ones stay, as in Unity.</summary>
		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		protected Delegate[] Calls(params object[] args)
		{
			foreach (PersistentCall call in PersistentCalls.ToArray())
			{
				call.Invoke(args);
			}
			return Listeners.ToArray();
		}

		internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (PersistentCall call in PersistentCalls)
			{
				Object target;
				copy.PersistentCalls.Add(new PersistentCall { Target = map.TryGetValue(call.Target, out target) ? target : call.Target, Method = call.Method, Argument = call.Argument });
			}
			return copy;
		}
	}

	/// <summary>A listener stored in an asset: a method of an object, called with the asset's argument or the event's own.</summary>
	internal sealed class PersistentCall
	{
		public Object Target;
		public string Method;
		public JToken Argument;

		public void Invoke(object[] eventArgs)
		{
			if (!Target)
			{
				return;
			}
			int count = Argument != null ? 1 : eventArgs.Length;
			MethodInfo[] methods = Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			MethodInfo method = methods.FirstOrDefault(m => m.Name == Method && m.GetParameters().Length == count)
				?? methods.FirstOrDefault(m => m.Name == Method && m.GetParameters().Length == 0);
			if (method == null)
			{
				Debug.LogError("Persistent listener " + Method + " not found on " + Target);
				return;
			}
			object[] args = method.GetParameters().Length == 0 ? new object[0] : Argument != null ? new[] { Argument.ToObject(method.GetParameters()[0].ParameterType) } : eventArgs;
			try
			{
				method.Invoke(Target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// Unity's UnityEvent also has RemoveListener; this stub has none, so a listener added here
		/// is dropped only by RemoveAllListeners.
		/// </summary>
		public void AddListener(UnityAction call)
		{
			Listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in Calls())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls(arg0))
			{
				call(arg0);
			}
		}
	}
}
