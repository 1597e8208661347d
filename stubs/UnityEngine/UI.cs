// Stand-in for Unity's UI (UnityEngine.UI, and Canvas and CanvasGroup of UnityEngine): components hold their state and raise their events; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text;
		public Font font;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	/// <summary>Places its active children in order, each its size and the spacing from the one before, as Unity's layout does before a frame is drawn.</summary>
	public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
	{
		[SerializeField]
		protected float m_Spacing;

		protected abstract Vector3 Step(RectTransform child);

		void LateUpdate()
		{
			Vector3 place = Vector3.zero;
			foreach (Transform child in transform)
			{
				if (child.gameObject.activeSelf && child is RectTransform rect)
				{
					rect.localPosition = place;
					place += Step(rect);
				}
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override Vector3 Step(RectTransform child)
		{
			return new Vector3(child.sizeDelta.x + m_Spacing, 0, 0);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override Vector3 Step(RectTransform child)
		{
			return new Vector3(0, -child.sizeDelta.y - m_Spacing, 0);
		}
	}

	/// <summary>Keeps its content and sensitivity; scrolling is not simulated, so there is no movement to stop or drag to end.</summary>
	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		RectTransform m_Content;
		[SerializeField]
		float m_ScrollSensitivity = 1;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public float scrollSensitivity
		{
			get { return m_ScrollSensitivity; }
			set { m_ScrollSensitivity = value; }
		}

		public void StopMovement()
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public bool overrideSorting;
		public int sortingOrder;

		/// <summary>Nothing is laid out here, so there is nothing to bring up to date.</summary>
		public static void ForceUpdateCanvases()
		{
		}
	}

	/// <summary>A group whose "interactable" off makes the selectables below it not interactable.</summary>
	public class CanvasGroup : Behaviour
	{
		[SerializeField]
		bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}
}
