// Stand-in for the Unity engine (UnityEngine): Input fed by the host (keys, mouse, touches).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static object s_lock = new object();
		static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static Vector3 s_mousePosition;
		static bool[] s_buttons = new bool[2];
		static Touch[] s_touches = new Touch[0];

		public static bool GetKeyDown(KeyCode key)
		{
			lock (s_lock)
			{
				return s_keysDown.Contains(key);
			}
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < s_buttons.Length && s_buttons[button];
		}

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }

		// Not Unity: the host feeds input; a key set down reads as down during the next frame only.
		public static void SetKeyDown(KeyCode key)
		{
			lock (s_lock)
			{
				s_keysDown.Add(key);
			}
		}

		public static void SetMouse(Vector3 position, bool button0, bool button1)
		{
			s_mousePosition = position;
			s_buttons = new bool[] { button0, button1 };
		}

		public static void SetTouches(Touch[] touches)
		{
			s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		// Not Unity: called by the engine loop after each frame.
		public static void EndFrame()
		{
			lock (s_lock)
			{
				s_keysDown.Clear();
			}
		}

		public static void Clear()
		{
			EndFrame();
			SetMouse(Vector3.zero, false, false);
			SetTouches(null);
		}
	}
}
