// Stand-in for the Unity engine: immediate-mode GUI; draws are recorded for the host, clicks and
// slider moves come from the host.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TextAnchor { MiddleCenter = 4 }

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; }
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle textArea = new GUIStyle();
	}

	public static class GUI
	{
		internal static readonly List<string> s_Drawn = new List<string>();
		internal static string s_sPendingClick;
		static string s_sClick;
		// Sliders moved by the host: by their number in the frame's draw order (from 1), their new value.
		internal static readonly Dictionary<int, float> s_PendingSlides = new Dictionary<int, float>();
		static Dictionary<int, float> s_Slides = new Dictionary<int, float>();
		static int s_nSliderCount;

		public static GUISkin skin = new GUISkin();

		internal static void BeginFrame()
		{
			s_Drawn.Clear();
			s_sClick = s_sPendingClick;
			s_sPendingClick = null;
			s_Slides = new Dictionary<int, float>(s_PendingSlides);
			s_PendingSlides.Clear();
			s_nSliderCount = 0;
		}
		static void Draw(string kind, string text) { if (!string.IsNullOrEmpty(text)) s_Drawn.Add(kind + ": " + text); }
		static bool Clicked(string text)
		{
			if (s_sClick == null || s_sClick != text)
				return false;
			s_sClick = null;
			return true;
		}

		/// <summary>
		/// The position is ignored: a host click reaches the first button drawn this frame with the
		/// same text, whereas Unity's button reacts to a click inside its rectangle.
		/// </summary>
		public static bool Button(Rect position, string text) { Draw("Button", text); return Clicked(text); }
		public static void Box(Rect position, string text) { Draw("Box", text); }
		public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", text); }
		public static void Label(Rect position, string text) { Draw("Label", text); }
		/// <summary>
		/// Draws and records nothing, while Unity's label shows the image.
		/// </summary>
		public static void Label(Rect position, Texture image) { }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			float fMoved;
			if (s_Slides.TryGetValue(++s_nSliderCount, out fMoved))
				value = Mathf.Clamp(fMoved, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			Draw("Slider " + s_nSliderCount, value.ToString(CultureInfo.InvariantCulture));
			return value;
		}
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			Draw("SelectionGrid", string.Join(" | ", texts) + " [" + texts[selected] + "]");
			for (int i = 0; i < texts.Length; i++)
				if (Clicked(texts[i]))
					return i;
			return selected;
		}
	}
}
