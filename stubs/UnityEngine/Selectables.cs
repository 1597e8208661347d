// Stand-in for Unity's selectable UI controls (UnityEngine.UI): Selectable with its navigation, Button, Toggle, Slider,
// Dropdown and InputField. They keep their state in the fields Unity serializes (m_Interactable, m_IsOn, m_Value, m_Text ...),
// so assets set them, and raise their events as Unity does; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4
		}

		[SerializeField]
		Mode m_Mode;
		[SerializeField]
		Selectable m_SelectOnUp;
		[SerializeField]
		Selectable m_SelectOnDown;
		[SerializeField]
		Selectable m_SelectOnLeft;
		[SerializeField]
		Selectable m_SelectOnRight;

		public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
		public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
		public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
		public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
		public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

		public static Navigation defaultNavigation
		{
			get { return new Navigation { m_Mode = Mode.Automatic }; }
		}
	}

	[Serializable]
	public struct ColorBlock
	{
		[SerializeField]
		Color m_NormalColor;
		[SerializeField]
		Color m_HighlightedColor;
		[SerializeField]
		Color m_PressedColor;
		[SerializeField]
		Color m_SelectedColor;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					m_NormalColor = new Color(1, 1, 1), m_HighlightedColor = new Color(0.96f, 0.96f, 0.96f),
					m_PressedColor = new Color(0.78f, 0.78f, 0.78f), m_SelectedColor = new Color(0.96f, 0.96f, 0.96f)
				};
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		[SerializeField]
		Sprite m_HighlightedSprite;
		[SerializeField]
		Sprite m_PressedSprite;
		[SerializeField]
		Sprite m_SelectedSprite;

		public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
		public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
		public Sprite selectedSprite { get { return m_SelectedSprite; } set { m_SelectedSprite = value; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
	{
		static readonly List<Selectable> _enabled = new List<Selectable>();

		[SerializeField]
		Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField]
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField]
		SpriteState m_SpriteState;
		[SerializeField]
		bool m_Interactable = true;
		[SerializeField]
		Graphic m_TargetGraphic;

		/// <summary>The enabled selectables of active objects, in the order they were enabled.</summary>
		public static Selectable[] allSelectablesArray
		{
			get { return _enabled.ToArray(); }
		}

		public static int allSelectableCount
		{
			get { return _enabled.Count; }
		}

		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

		/// <summary>Turning it off drops the selection from it, as in Unity: only when the value changes.</summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
		}

		/// <summary>Interactable, and no enabled CanvasGroup above it says otherwise.</summary>
		public bool IsInteractable()
		{
			// The walk does not stop at a group with ignoreParentGroups set, as Unity's does, so
			// groups above such a group still block interaction here.
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
				{
					return false;
				}
			}
			return m_Interactable;
		}

		protected virtual void OnEnable()
		{
			_enabled.Add(this);
		}

		protected virtual void OnDisable()
		{
			_enabled.Remove(this);
		}

		public virtual void Select()
		{
			if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		public Selectable FindSelectableOnUp()
		{
			return Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, new Vector3(0, 1, 0));
		}

		public Selectable FindSelectableOnDown()
		{
			return Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, new Vector3(0, -1, 0));
		}

		public Selectable FindSelectableOnLeft()
		{
			return Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, new Vector3(-1, 0, 0));
		}

		public Selectable FindSelectableOnRight()
		{
			return Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, new Vector3(1, 0, 0));
		}

		Selectable Find(Selectable explicitTarget, Navigation.Mode axis, Vector3 direction)
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
			{
				return explicitTarget;
			}
			return (m_Navigation.mode & axis) != 0 ? FindSelectable(direction) : null;
		}

		/// <summary>Unity's automatic navigation: the interactable selectable ahead in that direction that scores best (near and straight ahead).</summary>
		Selectable FindSelectable(Vector3 direction)
		{
			Selectable best = null;
			float bestScore = float.NegativeInfinity;
			foreach (Selectable other in _enabled)
			{
				if (other == this || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None)
				{
					continue;
				}
				// The distance runs pivot to pivot along an unrotated direction; Unity turns the
				// direction by this object's rotation and measures from the edge of this control's
				// rect to the centre of the other's rect.
				Vector3 offset = other.transform.position - transform.position;
				float dot = direction.x * offset.x + direction.y * offset.y + direction.z * offset.z;
				if (dot <= 0)
				{
					continue;
				}
				float score = dot / (offset.magnitude * offset.magnitude);
				if (score > bestScore)
				{
					bestScore = score;
					best = other;
				}
			}
			return best;
		}

		/// <summary>A press selects it, as in Unity.</summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Any pointer button selects it here; Unity's Selectable acts on the left button only.
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
		}

		/// <summary>Only the look changes on selection.</summary>
		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[SerializeField]
		UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if (isActiveAndEnabled && IsInteractable())
			{
				m_OnClick.Invoke();
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// A click with any button presses it here; Unity's Button ignores all but the left
			// button.
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		[SerializeField]
		bool m_IsOn;

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
			{
				return;
			}
			m_IsOn = value;
			if (sendCallback)
			{
				onValueChanged.Invoke(m_IsOn);
			}
		}

		void InternalToggle()
		{
			if (isActiveAndEnabled && IsInteractable())
			{
				isOn = !isOn;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any button toggles it here, unlike Unity, which takes the left button only.
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	public class Slider : Selectable
	{
		[SerializeField]
		float m_MinValue = 0;
		[SerializeField]
		float m_MaxValue = 1;
		[SerializeField]
		float m_Value;
		[SerializeField]
		UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>Kept between the slider's minimum and maximum.</summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (clamped != m_Value)
				{
					m_Value = clamped;
					m_OnValueChanged.Invoke(clamped);
				}
			}
		}
	}

	/// <summary>
	/// Unity's Dropdown also opens on a pointer click; this one handles no clicks, so only submit
	/// or a call to Show opens it.
	/// </summary>
	public class Dropdown : Selectable, ISubmitHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			string m_Text;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[SerializeField]
		int m_Value;
		[SerializeField]
		List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();
		[SerializeField]
		Text m_CaptionText = null;
		GameObject m_List;

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
		public UnityEvent<int> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public int value { get { return m_Value; } set { Set(value, true); } }

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		/// <summary>As Unity: no change without options or to the same value; kept within the options.</summary>
		void Set(int input, bool sendCallback)
		{
			if (input == m_Value || m_Options.Count == 0)
			{
				return;
			}
			m_Value = Math.Max(0, Math.Min(input, m_Options.Count - 1));
			RefreshShownValue();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		/// <summary>Submit shows the list of options, as in Unity.</summary>
		public virtual void OnSubmit(BaseEventData eventData)
		{
			Show();
		}

		/// <summary>As Unity: a "Dropdown List" with a Toggle an option, linked up and down, the chosen one on and selected; a row's change picks it.</summary>
		public void Show()
		{
			if (!isActiveAndEnabled || !IsInteractable() || m_List != null)
			{
				return;
			}
			m_List = new GameObject("Dropdown List");
			m_List.transform.SetParent(transform, false);
			Toggle previous = null;
			for (int i = 0; i < m_Options.Count; i++)
			{
				GameObject item = new GameObject("Item " + i + ": " + m_Options[i].text);
				item.transform.SetParent(m_List.transform, false);
				Toggle toggle = item.AddComponent<Toggle>();
				toggle.SetIsOnWithoutNotify(i == m_Value);
				int index = i;
				toggle.onValueChanged.AddListener(on => OnSelectItem(index));
				Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = previous, selectOnLeft = previous };
				if (previous != null)
				{
					Navigation previousNavigation = previous.navigation;
					previousNavigation.selectOnDown = toggle;
					previousNavigation.selectOnRight = toggle;
					previous.navigation = previousNavigation;
				}
				toggle.navigation = navigation;
				if (i == m_Value)
				{
					toggle.Select();
				}
				previous = toggle;
			}
		}

		void OnSelectItem(int index)
		{
			value = index;
			Destroy(m_List);
			m_List = null;
			Select();
		}

		/// <summary>The caption shows the chosen option's text, as in Unity.</summary>
		void RefreshShownValue()
		{
			if (m_CaptionText != null)
			{
				m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
			}
		}
	}

	public class InputField : Selectable
	{
		[SerializeField]
		string m_Text = "";
		[SerializeField]
		UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();

		public UnityEvent<string> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		/// <summary>A change raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				// Unity's setter also cuts the text to the character limit and applies content
				// validation; here the text is stored whole.
				value = value ?? "";
				if (value != m_Text)
				{
					m_Text = value;
					m_OnValueChanged.Invoke(value);
				}
			}
		}
	}
}
