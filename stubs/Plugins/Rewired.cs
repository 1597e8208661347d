// Stand-in for Rewired: one player whose actions and axes are the console's (UnityEngine.ConsoleInput), the keyboard, mouse and gamepad, and the key-binding screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard, Mouse, Joystick
	}

	public class Controller
	{
		internal Controller(ControllerType type)
		{
			this.type = type;
		}

		public ControllerType type { get; private set; }
	}

	public static class ReInput
	{
		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();

		public sealed class PlayerHelper
		{
			readonly IList<Player> _players = new List<Player> { new Player() }.AsReadOnly();

			internal PlayerHelper()
			{
			}

			public IList<Player> Players
			{
				get { return _players; }
			}
		}

		/// <summary>The connected controllers: one keyboard, one mouse and one gamepad, each with id 0.</summary>
		public sealed class ControllerHelper
		{
			readonly Controller[] _controllers = { new Controller(ControllerType.Keyboard), new Controller(ControllerType.Mouse), new Controller(ControllerType.Joystick) };

			internal ControllerHelper()
			{
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return controllerId == 0 ? _controllers.First(controller => controller.type == controllerType) : null;
			}

			public bool GetAnyButtonDown()
			{
				return ConsoleInput.AnyActionDown;
			}
		}
	}

	public class Player
	{
		internal Player()
		{
			controllers = new ControllerHelper();
		}

		public ControllerHelper controllers { get; private set; }

		public bool GetButton(string actionName)
		{
			return ConsoleInput.ActionHeld(actionName);
		}

		public bool GetButtonDown(string actionName)
		{
			return ConsoleInput.ActionDown(actionName);
		}

		public bool GetButtonUp(string actionName)
		{
			return ConsoleInput.ActionUp(actionName);
		}

		public float GetAxis(string actionName)
		{
			return ConsoleInput.Axis(actionName);
		}

		public float GetAxisRaw(string actionName)
		{
			return ConsoleInput.Axis(actionName);
		}

		/// <summary>The controllers assigned to the player (there is no other player to take them from).</summary>
		public sealed class ControllerHelper
		{
			readonly List<Controller> _controllers = new List<Controller>();

			internal ControllerHelper()
			{
			}

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller != null && !_controllers.Contains(controller))
				{
					_controllers.Add(controller);
				}
			}

			/// <summary>The gamepad while the console uses it ("controller joystick"), else the mouse; null if not assigned.</summary>
			public Controller GetLastActiveController()
			{
				ControllerType active = ConsoleInput.UsingJoystick ? ControllerType.Joystick : ControllerType.Mouse;
				return _controllers.FirstOrDefault(controller => controller.type == active);
			}
		}
	}
}

namespace Rewired.UI.ControlMapper
{
	/// <summary>The key-binding screen: open while its GameObject is active. Bindings cannot be changed here, so a save has nothing to store.</summary>
	public class ControlMapper : MonoBehaviour
	{
		public void Close(bool save)
		{
			gameObject.SetActive(false);
		}
	}
}

namespace Rewired.Integration.UnityUI
{
	/// <summary>The input module an EventSystem carries; the Unity stand-in's EventSystem does its work.</summary>
	public class RewiredStandaloneInputModule : MonoBehaviour
	{
	}
}
