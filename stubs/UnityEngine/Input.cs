// Stand-in for Unity's Input (the mouse, touches and keys the console puts down) and the orthographic Camera
// that maps screen points (pixels of Screen.width x Screen.height, origin bottom left) to world points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		LeftShift = 304
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> Touches = new List<Touch>();
		internal static bool MouseHeld;
		internal static bool MouseDown;
		internal static bool MouseUp;

		/// <summary>In screen pixels; it starts at the centre of the screen.</summary>
		public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

		public static int touchCount
		{
			get { return Touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return Touches[index];
		}

		/// <summary>Only the left button (0) is ever pressed, by the console's mouseclick.</summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && MouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && MouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && MouseUp;
		}

		/// <summary>A key is held while the console holds it by its name ("hold LeftShift").</summary>
		public static bool GetKey(KeyCode key)
		{
			return ConsoleInput.ActionHeld(key.ToString());
		}

		/// <summary>At the end of a frame: presses are over, new and moved touches stand still, lifted ones are gone.</summary>
		internal static void EndFrame()
		{
			MouseDown = false;
			MouseUp = false;
			Touches.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < Touches.Count; i++)
			{
				Touches[i] = new Touch { position = Touches[i].position, phase = TouchPhase.Stationary };
			}
		}
	}

	/// <summary>An orthographic camera: it sees orthographicSize world units above and below its position.</summary>
	public class Camera : Behaviour
	{
		static readonly List<Camera> _enabled = new List<Camera>();

		public float orthographicSize = 5;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return _enabled.FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera"); }
		}

		void OnEnable()
		{
			_enabled.Add(this);
		}

		void OnDisable()
		{
			_enabled.Remove(this);
		}

		float UnitsPerPixel
		{
			get { return orthographicSize * 2 / Screen.height; }
		}

		/// <summary>The z of the point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 camera = transform.position;
			return new Vector3(camera.x + (position.x - Screen.width / 2f) * UnitsPerPixel, camera.y + (position.y - Screen.height / 2f) * UnitsPerPixel, camera.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 camera = transform.position;
			return new Vector3((position.x - camera.x) / UnitsPerPixel + Screen.width / 2f, (position.y - camera.y) / UnitsPerPixel + Screen.height / 2f, position.z - camera.z);
		}

		/// <summary>A ray from the screen point into the scene, along the camera's forward (+z).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
		}
	}
}
