// Stand-in for the screen, mouse, keyboard, gamepad and touch screen: the console that drives the game.
// One command a line is read from standard input between frames (Engine.Run); see README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class ConsoleInput
	{
		static readonly HashSet<string> _held = new HashSet<string>();
		static readonly HashSet<string> _down = new HashSet<string>();
		static readonly HashSet<string> _up = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static GameObject _hovered;

		/// <summary>The object a console click targets, during the click and its frame.</summary>
		internal static GameObject PointerTarget;

		/// <summary>The Rewired stand-in's actions: held, pressed this frame, released this frame.</summary>
		public static bool ActionHeld(string action)
		{
			return _held.Contains(action);
		}

		public static bool ActionDown(string action)
		{
			return _down.Contains(action);
		}

		public static bool ActionUp(string action)
		{
			return _up.Contains(action);
		}

		public static bool AnyActionDown
		{
			get { return _down.Count > 0; }
		}

		public static float Axis(string action)
		{
			float value;
			return _axes.TryGetValue(action, out value) ? value : 0f;
		}

		/// <summary>True when the gamepad is the last active controller (the console's "controller joystick").</summary>
		public static bool UsingJoystick { get; private set; }

		/// <summary>An action pressed for a frame: down (and held), then up on the next frame.</summary>
		static void Press(string action)
		{
			Hold(action);
			Release(action);
		}

		/// <summary>An action goes down and stays held until released; "ClickAndDrag" with the mouse (not the gamepad) is mouse button 0 too, and clears the UI selection, as a click in the world does.</summary>
		static void Hold(string action)
		{
			if (action == "ClickAndDrag" && !UsingJoystick)
			{
				if (EventSystem.current != null)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				Input.MouseHeld = true;
				Input.MouseDown = true;
			}
			_held.Add(action);
			_down.Add(action);
			Engine.Frame();
		}

		static void Release(string action)
		{
			if (action == "ClickAndDrag" && Input.MouseHeld)
			{
				Input.MouseHeld = false;
				Input.MouseUp = true;
			}
			_held.Remove(action);
			_up.Add(action);
			Engine.Frame();
		}

		public static void Execute(string line)
		{
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (command)
				{
					case "":
						Engine.Frame();
						break;
					case "tree":
						Tree(rest);
						break;
					case "click":
						Click(rest);
						break;
					case "type":
						TypeText(rest);
						break;
					case "choose":
						Choose(rest);
						break;
					case "press":
						Press(args[0]);
						break;
					case "hold":
						Hold(args[0]);
						break;
					case "release":
						Release(args[0]);
						break;
					case "mouse":
						if (MoveMouse(Number(args[0]), Number(args[1])))
						{
							Engine.Frame();
						}
						break;
					case "mouseclick":
						MouseClick(Number(args[0]), Number(args[1]));
						break;
					case "controller":
						if (args[0] != "mouse" && args[0] != "joystick")
						{
							throw new FormatException();
						}
						UsingJoystick = args[0] == "joystick";
						Engine.Frame();
						break;
					case "axis":
						_axes[args[0]] = Number(args[1]);
						Engine.Frame();
						break;
					case "touch":
						PutTouches(args);
						break;
					case "untouch":
						Untouch();
						break;
					case "wait":
						Engine.Wait(Number(args[0]));
						break;
					case "quit":
						Engine.Quit();
						break;
					default:
						Console.WriteLine("Unknown command: " + command);
						break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("Bad arguments: " + line);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static float Number(string text)
		{
			return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>Runs game code for a command in a frame's update, as Unity's event system does (what it throws is logged
		/// and the frame goes on), then a frame.</summary>
		static void InFrame(Action action)
		{
			Engine.Frame(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			});
			Engine.Frame();
		}

		/// <summary>The active object with this path from a root, else the first (in tree order) whose path ends with "/path".</summary>
		static GameObject Resolve(string path)
		{
			path = path.Trim().Trim('"');
			List<KeyValuePair<string, GameObject>> all = new List<KeyValuePair<string, GameObject>>();
			foreach (GameObject root in Engine.Roots.ToArray())
			{
				Collect(root.transform, "", all);
			}
			GameObject exact = all.FirstOrDefault(p => p.Key == path).Value;
			return exact != null ? exact : all.FirstOrDefault(p => p.Key.EndsWith("/" + path, StringComparison.Ordinal)).Value;
		}

		static void Collect(Transform t, string prefix, List<KeyValuePair<string, GameObject>> all)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			string path = prefix + t.name;
			all.Add(new KeyValuePair<string, GameObject>(path, t.gameObject));
			foreach (Transform child in t.Children.ToArray())
			{
				Collect(child, path + "/", all);
			}
		}

		static GameObject Find(string path)
		{
			GameObject found = Resolve(path);
			if (found == null)
			{
				Console.WriteLine("No object at " + path.Trim().Trim('"'));
			}
			return found;
		}

		/// <summary>A path and the text after it; a path holding spaces is written in double quotes.</summary>
		static string SplitPath(string rest, out string after)
		{
			int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
			if (end <= 0)
			{
				after = "";
				return rest;
			}
			after = end < rest.Length ? rest.Substring(end + (rest[end] == ' ' ? 1 : 0)) : "";
			return rest.Substring(0, end);
		}

		static void Tree(string path)
		{
			GameObject[] tops = path == "" ? Engine.Roots.Where(r => r.activeInHierarchy).ToArray() : new[] { Find(path) };
			if (tops.Length == 1 && tops[0] == null)
			{
				return;
			}
			StringBuilder output = new StringBuilder();
			foreach (GameObject top in tops)
			{
				Print(top.transform, 0, output);
			}
			Console.Write(output.ToString());
		}

		static void Print(Transform t, int depth, StringBuilder output)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			output.Append(' ', depth * 2).Append(t.name);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == t.gameObject)
			{
				output.Append(" [selected]");
			}
			string[] components = t.gameObject.Components.Where(c => c && !(c is Transform)).Select(Describe).ToArray();
			if (components.Length > 0)
			{
				output.Append(": ").Append(string.Join(", ", components));
			}
			output.AppendLine();
			foreach (Transform child in t.Children.ToArray())
			{
				Print(child, depth + 1, output);
			}
		}

		static string Describe(Component component)
		{
			string text = component.GetType().Name;
			if (component is Text label)
			{
				text += " " + Quote(label.text);
			}
			else if (component is TMP_Text tmp)
			{
				text += " " + Quote(tmp.text);
			}
			else if (component is InputField field)
			{
				text += " " + Quote(field.text);
			}
			else if (component is Toggle toggle)
			{
				text += toggle.isOn ? " on" : " off";
			}
			else if (component is Slider slider)
			{
				text += " " + slider.value.ToString(CultureInfo.InvariantCulture);
			}
			else if (component is Dropdown dropdown)
			{
				text += " " + dropdown.value + (dropdown.value < dropdown.options.Count ? " " + Quote(dropdown.options[dropdown.value].text) : "");
			}
			else if (component is Animator animator && animator.Trigger != null)
			{
				text += " trigger " + animator.Trigger;
			}
			else if (component is AudioSource source)
			{
				text += (source.clip != null ? " " + Quote(source.clip.name) : "") + (source.isPlaying ? " playing volume " + source.volume.ToString("0.###", CultureInfo.InvariantCulture) : "");
			}
			if (component is Selectable selectable && !selectable.IsInteractable())
			{
				text += " (not interactable)";
			}
			if (component is Behaviour behaviour && !behaviour.enabled)
			{
				text += " (disabled)";
			}
			return text;
		}

		static string Quote(string text)
		{
			return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
		}

		/// <summary>The pointer moves onto the object (null: off the UI): exit to what it leaves, enter to what it reaches.</summary>
		static void Hover(GameObject target)
		{
			PointerEventData eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerEnter = target };
			List<GameObject> before = Chain(_hovered), after = Chain(target);
			foreach (GameObject left in before.Where(go => !after.Contains(go)))
			{
				ExecuteEvents.Execute(left, eventData, ExecuteEvents.pointerExitHandler);
			}
			_hovered = target;
			foreach (GameObject entered in after.Where(go => !before.Contains(go)))
			{
				ExecuteEvents.Execute(entered, eventData, ExecuteEvents.pointerEnterHandler);
			}
		}

		static List<GameObject> Chain(GameObject go)
		{
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = go ? go.transform : null; t != null; t = t.parent)
			{
				chain.Add(t.gameObject);
			}
			return chain;
		}

		/// <summary>A left click on a UI object, as Unity's input module handles it, then a frame.</summary>
		static void Click(string path)
		{
			GameObject target = Find(path);
			if (target == null)
			{
				return;
			}
			PointerTarget = target;
			InFrame(() =>
			{
				Hover(target);
				PointerEventData eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerEnter = target };
				EventSystem system = EventSystem.current;
				if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
				{
					system.SetSelectedGameObject(null);
				}
				GameObject clicked = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
				// Unlike Unity's input module, the press here sets neither clickCount nor
				// pointerPress on the event data and sends no initializePotentialDrag. Press and
				// release also fall in the same frame.
				GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, eventData, ExecuteEvents.pointerDownHandler) ?? clicked;
				ExecuteEvents.Execute(pressed, eventData, ExecuteEvents.pointerUpHandler);
				if (clicked != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == clicked)
				{
					ExecuteEvents.Execute(clicked, eventData, ExecuteEvents.pointerClickHandler);
				}
			});
		}

		static void TypeText(string rest)
		{
			string text;
			string path = SplitPath(rest, out text);
			GameObject target = Find(path);
			if (target == null)
			{
				return;
			}
			InputField field = target.GetComponent<InputField>();
			if (field == null || !field.IsInteractable())
			{
				Console.WriteLine("No interactable InputField at " + path);
				return;
			}
			InFrame(() => field.text = text);
		}

		static void Choose(string rest)
		{
			int space = rest.LastIndexOf(' ');
			float value = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
			string path = rest.Substring(0, Math.Max(space, 0));
			GameObject target = Find(path);
			if (target == null)
			{
				return;
			}
			Dropdown dropdown = target.GetComponent<Dropdown>();
			Slider slider = target.GetComponent<Slider>();
			Selectable control = dropdown != null ? (Selectable)dropdown : slider;
			if (control == null || !control.IsInteractable())
			{
				Console.WriteLine("No interactable Dropdown or Slider at " + path);
				return;
			}
			InFrame(() =>
			{
				if (dropdown != null)
				{
					dropdown.value = (int)value;
				}
				else
				{
					slider.value = value;
				}
			});
		}

		/// <summary>The pointer to a world point, off the UI; false without a main camera.</summary>
		static bool MoveMouse(float x, float y)
		{
			Camera camera = Camera.main;
			if (camera == null)
			{
				Console.WriteLine("No main camera");
				return false;
			}
			Vector3 screen = camera.WorldToScreenPoint(new Vector3(x, y, 0));
			Input.mousePosition = new Vector3(screen.x, screen.y, 0);
			Hover(null);
			return true;
		}

		/// <summary>A left click in the world: the selection is cleared, then "ClickAndDrag" and mouse button 0 go down for a frame and up the next.</summary>
		static void MouseClick(float x, float y)
		{
			if (!MoveMouse(x, y))
			{
				return;
			}
			Press("ClickAndDrag");
		}

		/// <summary>Fingers at screen points: new ones begin (off the UI), the others move (or stand still); fingers not given are lifted.</summary>
		static void PutTouches(string[] args)
		{
			if (args.Length != 2 && args.Length != 4)
			{
				throw new FormatException();
			}
			int count = args.Length / 2;
			for (int i = 0; i < Math.Max(count, Input.Touches.Count); i++)
			{
				if (i >= count)
				{
					Input.Touches[i] = new Touch { position = Input.Touches[i].position, phase = TouchPhase.Ended };
					continue;
				}
				Vector2 position = new Vector2(Number(args[2 * i]), Number(args[2 * i + 1]));
				if (i < Input.Touches.Count)
				{
					Vector2 delta = position - Input.Touches[i].position;
					Input.Touches[i] = new Touch { position = position, deltaPosition = delta, phase = delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved };
				}
				else
				{
					// a finger going down on the field clears the UI selection, as Unity's input module does for a press
					if (EventSystem.current != null)
					{
						EventSystem.current.SetSelectedGameObject(null);
					}
					Input.Touches.Add(new Touch { position = position, phase = TouchPhase.Began });
				}
			}
			Input.mousePosition = Input.Touches[0].position;
			Engine.Frame();
		}

		static void Untouch()
		{
			for (int i = 0; i < Input.Touches.Count; i++)
			{
				Input.Touches[i] = new Touch { position = Input.Touches[i].position, phase = TouchPhase.Ended };
			}
			Engine.Frame();
		}

		internal static void BeginFrame()
		{
		}

		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			PointerTarget = null;
			Input.EndFrame();
		}
	}
}
