// Replacement for the sprite/GUI plugin: a text label, measured with a fixed character width.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type { Left, Center, Right }

	public Color color = Color.white;
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;
	public bool pixelPerfect;
	public Alignment_Type alignment;
	string m_sText = "";
	Camera m_Camera;

	public string Text { get { return m_sText; } set { m_sText = value ?? ""; } }
	public Camera RenderCamera { get { return m_Camera; } set { m_Camera = value; } }
	public void SetColor(Color c) { color = c; }
	public void SetAlignment(Alignment_Type a) { alignment = a; }
	public void SetCamera() { }
	public void SetCamera(Camera c) { m_Camera = c; }
	// No glyphs are drawn here: the font is not kept and sizes come from the text on demand.
	public void SetFont(TextAsset font, Material fontMaterial) { }
	public void CalcSize() { }

	// A character is taken as half its height wide.
	float Width(string s) { return s.Length * characterSize * 0.5f; }

	// The lines shown: colour tags ("RGBA(r, g, b, a)", a Color turned into text) removed, words
	// wrapped at maxWidth when it is set.
	List<string> DisplayLines()
	{
		List<string> lines = new List<string>();
		foreach (string line in Regex.Replace(m_sText, @"RGBA\([^)]*\)", "").Split('\n'))
		{
			string cur = null;
			foreach (string word in line.Split(' '))
			{
				string next = cur == null ? word : cur + " " + word;
				if (cur != null && maxWidth > 0f && Width(next) > maxWidth)
				{
					lines.Add(cur);
					next = word;
				}
				cur = next;
			}
			lines.Add(cur);
		}
		return lines;
	}

	public int GetDisplayLineCount() { return DisplayLines().Count; }
	public float TotalWidth { get { float w = 0f; foreach (string l in DisplayLines()) w = Mathf.Max(w, Width(l)); return w; } }
}
