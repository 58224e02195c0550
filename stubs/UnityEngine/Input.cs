// Stand-in for the Unity engine: Input, set by the host (UnityHost) for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A = 97, F = 102, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightControl = 305, Escape = 27 }

	public static class Input
	{
		static Vector3 s_MousePos, s_PendingMousePos;
		static bool s_bButton, s_bButtonDown, s_bButtonUp, s_bReleasePending;
		static readonly Queue<Vector2> s_Clicks = new Queue<Vector2>();
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
		static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get { return s_MousePos; } }
		/// <summary>
		/// Only button 0 can read true here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_bButton; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_bButtonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_bButtonUp; }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static float GetAxisRaw(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }

		internal static void Click(float x, float y) { s_Clicks.Enqueue(new Vector2(x, y)); }
		internal static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }
		internal static void SetAxis(string name, float value) { s_Axes[name] = value; }

		internal static void BeginFrame()
		{
			s_MousePos = s_PendingMousePos;
			s_bButtonDown = s_bButtonUp = false;
			if (s_bReleasePending)
			{
				s_bButton = s_bReleasePending = false;
				s_bButtonUp = true;
			}
			else if (s_Clicks.Count > 0)
			{
				s_MousePos = s_PendingMousePos = s_Clicks.Dequeue();
				s_bButton = s_bButtonDown = s_bReleasePending = true;
			}
			// A key counts as held only in the frame it was pressed, whereas Unity's GetKey stays
			// true for as long as the key is held down.
			s_Held.Clear();
			s_Down.Clear();
			foreach (KeyCode k in s_PendingKeys)
			{
				s_Down.Add(k);
				s_Held.Add(k);
			}
			s_PendingKeys.Clear();
		}

		internal static void Reset()
		{
			s_MousePos = s_PendingMousePos = Vector3.zero;
			s_bButton = s_bButtonDown = s_bButtonUp = s_bReleasePending = false;
			s_Clicks.Clear();
			s_Held.Clear();
			s_Down.Clear();
			s_PendingKeys.Clear();
			s_Axes.Clear();
		}
	}
}
