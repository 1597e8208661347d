// Stand-in for Unity's event system (UnityEngine.EventSystems): the selection, the pointer's target (set by the console's
// click), the handler interfaces that ExecuteEvents calls, as Unity's input module does, and the EventTrigger a view sets up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _systems = new List<EventSystem>();
		GameObject _selected;
		bool _selecting;

		/// <summary>The first enabled event system.</summary>
		public static EventSystem current
		{
			get { return _systems.Count > 0 ? _systems[0] : null; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return _selected; }
		}

		public bool alreadySelecting
		{
			get { return _selecting; }
		}

		protected virtual void OnEnable()
		{
			_systems.Add(this);
		}

		protected virtual void OnDisable()
		{
			_systems.Remove(this);
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			if (_selecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			if (selected == _selected)
			{
				return;
			}
			_selecting = true;
			try
			{
				BaseEventData eventData = new BaseEventData(this);
				ExecuteEvents.Execute(_selected, eventData, ExecuteEvents.deselectHandler);
				_selected = selected;
				ExecuteEvents.Execute(_selected, eventData, ExecuteEvents.selectHandler);
			}
			finally
			{
				_selecting = false;
			}
		}

		/// <summary>True in the frame of a console click on an object (the pointer is over the UI only then).</summary>
		public bool IsPointerOverGameObject()
		{
			return ConsoleInput.PointerTarget;
		}

		/// <summary>What lies under the pointer: the console click's target and its parents that hold a Graphic, the top one first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			// The event data's position is not used; the hits come only from the console's click
			// target, unlike Unity, which raycasts every raycaster at eventData.position and sorts
			// the hits.
			raycastResults.Clear();
			GameObject target = ConsoleInput.PointerTarget;
			for (Transform t = target ? target.transform : null; t != null; t = t.parent)
			{
				if (t == target.transform || t.GetComponent<UI.Graphic>() != null)
				{
					raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
				}
			}
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped here; Unity's BaseEventData keeps it, and its selectedObject
		/// reads and sets that system's selection.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerEnter;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);

		static T[] Handlers<T>(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
			{
				return new T[0];
			}
			return target.Components.OfType<T>().Where(c => !(c is Behaviour behaviour) || behaviour.isActiveAndEnabled).ToArray();
		}

		/// <summary>Calls every active handler of type T on the object; what a handler throws is logged, as in Unity.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			T[] handlers = Handlers<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Length > 0;
		}

		/// <summary>The object itself or its nearest parent that handles T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root ? root.transform : null; t != null; t = t.parent)
			{
				if (Handlers<T>(t.gameObject).Length > 0)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}
	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
		UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
		Submit = 15, Cancel = 16
	}

	/// <summary>Calls the listeners a view sets up for the events the stand-in's input sends (pointer, select, submit).</summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		ISelectHandler, IDeselectHandler, ISubmitHandler
	{
		[Serializable]
		public class TriggerEvent : Events.UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates = new List<Entry>();

		public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

		/// <summary>
		/// Only the eight event kinds above reach this method, so entries for Drag, Drop, Scroll,
		/// Move, Cancel and the other types never fire here; Unity's EventTrigger handles all of
		/// them.
		/// </summary>
		void Send(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in m_Delegates.Where(entry => entry.eventID == id && entry.callback != null).ToArray())
			{
				entry.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Send(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Send(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Send(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Send(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Send(EventTriggerType.PointerClick, eventData); }
		public virtual void OnSelect(BaseEventData eventData) { Send(EventTriggerType.Select, eventData); }
		public virtual void OnDeselect(BaseEventData eventData) { Send(EventTriggerType.Deselect, eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { Send(EventTriggerType.Submit, eventData); }
	}
}
