using System.Collections;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's helpers: buttons, cameras and the 1024x768 layout, data files and XML, the text
/// format sent to the other player, dates, rectangles.
/// </summary>
public class Tools
{
	public const int REF_WIDTH = 1024;
	public const int REF_HEIGHT = 768;
	// Date 0 is April 1861; a date counts months from there.
	public const int START_MONTH = 3;
	public const int START_YEAR = 1861;

	// Buttons ---------------------------------------------------------------------------------------

	public static void SetBtnDelegate(UIButton Btn, EZValueChangedDelegate Dlg, object data)
	{
		if (Btn != null)
		{
			Btn.data = data;
			Btn.SetValueChangedDelegate(Dlg);
		}
	}

	public static void EnableBtn(UIButton Btn, bool bEnable)
	{
		if (Btn != null)
		{
			Btn.controlIsEnabled = bEnable;
		}
	}

	public static void SetBtnActive(UIButton Btn, bool bActive)
	{
		if (Btn != null)
		{
			Btn.gameObject.SetActiveRecursively(bActive);
		}
	}

	// A disabled button's text is dimmed as the disabled state of the menus shows it.
	public static void SetButtonStateAndTextActive(UIButton Btn, bool bActive)
	{
		if (Btn != null)
		{
			Btn.controlIsEnabled = bActive;
			if (Btn.spriteText != null)
			{
				Btn.spriteText.SetColor(bActive ? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.39215687f));
			}
		}
	}

	// Camera and layout ------------------------------------------------------------------------------

	// The object follows the camera, keeping its place in front of it.
	public static void SetParentCamera(GameObject Obj, GameObject Cam)
	{
		Vector3 vPos = Obj.transform.localPosition;
		Obj.transform.parent = Cam.transform;
		Obj.transform.localPosition = vPos;
	}

	public static void RescaleCamera(float fWidth, float fHeight)
	{
		Context2D.GetInstance().v3Scale = new Vector3(fWidth / REF_WIDTH, fHeight / REF_HEIGHT, 1.0f);
	}

	public static float GetRatioCoeff()
	{
		Vector3 v3Scale = Context2D.GetInstance().v3Scale;
		return Mathf.Min(v3Scale.x, v3Scale.y);
	}

	public static float GetSuperCameraScreenWidth()
	{
		return SuperCamera.ScreenSize.width;
	}

	public static float GetSuperCameraScreenHeight()
	{
		return SuperCamera.ScreenSize.height;
	}

	// Sizes and positions are written for the 1024x768 layout; these give them on the 2D camera.
	public static float ConvertWidthToIPhoneResolution(float fWidth)
	{
		return fWidth * GetSuperCameraScreenWidth() / REF_WIDTH;
	}

	public static Vector3 ConvertToIPhoneResolution(Vector3 vPos)
	{
		return new Vector3(ConvertWidthToIPhoneResolution(vPos.x), vPos.y * GetSuperCameraScreenHeight() / REF_HEIGHT, vPos.z);
	}

	public static Vector3 GetMousePosition()
	{
		return Input.mousePosition;
	}

	// A screen position on the 2D camera; bCentred counts from the screen centre, as the scenes do.
	public static Vector2 GetTouchPosition(Vector2 vScreenPos, bool bCentred)
	{
		Vector3 v3Scale = Context2D.GetInstance().v3Scale;
		Vector2 vPos = new Vector2(vScreenPos.x / v3Scale.x, vScreenPos.y / v3Scale.y);
		if (bCentred)
		{
			vPos.x -= GetSuperCameraScreenWidth() * 0.5f;
			vPos.y -= GetSuperCameraScreenHeight() * 0.5f;
		}
		return vPos;
	}

	public static void TranslateInLocal(Transform Trans, Vector3 vMove)
	{
		Trans.localPosition = Trans.localPosition + vMove;
	}

	// Touching edges count as an intersection unless bWithBorder is false.
	public static bool IsRectIntersection(ref Rect r1, Rect r2, bool bWithBorder = true)
	{
		if (bWithBorder)
		{
			return r1.xMin <= r2.xMax && r2.xMin <= r1.xMax && r1.yMin <= r2.yMax && r2.yMin <= r1.yMax;
		}
		return r1.xMin < r2.xMax && r2.xMin < r1.xMax && r1.yMin < r2.yMax && r2.yMin < r1.yMax;
	}

	// Data files -------------------------------------------------------------------------------------

	/// <summary>
	/// The text of Resources/sFileName (sExt names its kind in the error). Data files come in one
	/// version for every language, so bLang comes back false.
	/// </summary>
	public static string LoadTextFile(string sFileName, string sExt, ref bool bLang)
	{
		bLang = false;
		TextAsset Txt = Resources.Load(sFileName) as TextAsset;
		if (Txt == null)
		{
			Debug.LogError(sFileName + sExt + " is missing !");
			return string.Empty;
		}
		return Txt.text;
	}

	public static IEnumerator LoadTextureFromExternal(Sprite Spr, string sName)
	{
		Texture2D Tex = Resources.Load(sName) as Texture2D;
		if (Tex != null)
		{
			Spr.renderer.material.mainTexture = Tex;
			Spr.SetSize(Tex.width, Tex.height);
		}
		yield return null;
	}

	public static string GetXmlAttribute(XmlReader xr, string sName, string sDefault)
	{
		string sValue = xr.GetAttribute(sName);
		return (sValue != null) ? sValue : sDefault;
	}

	public static float GetXmlFloatAttribute(XmlReader xr, string sName, float fDefault)
	{
		string sValue = xr.GetAttribute(sName);
		return (sValue != null) ? float.Parse(sValue, CultureInfo.InvariantCulture) : fDefault;
	}

	public static int GetXmlIntAttribute(XmlReader xr, string sName, int nDefault)
	{
		string sValue = xr.GetAttribute(sName);
		return (sValue != null) ? int.Parse(sValue, CultureInfo.InvariantCulture) : nDefault;
	}

	// "true"/"1" and "false"/"0"; anything else, or no value, gives bDefault.
	public static bool ReadBool(string sValue, bool bDefault)
	{
		switch ((sValue != null) ? sValue.Trim().ToLower() : string.Empty)
		{
			case "true":
			case "1":
				return true;
			case "false":
			case "0":
				return false;
		}
		return bDefault;
	}

	// Reads on to the next element of that name (any case); false at the end of the file.
	public static bool FindStartElement(string sName, ref XmlReader xr)
	{
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.Element && xr.Name.ToUpper() == sName.ToUpper())
			{
				return true;
			}
		}
		return false;
	}

	// A vector is written as <X>x</X> <Y>y</Y> <Z>z</Z> inside its element.
	public static Vector3 ReadVector3FromXml(ref XmlReader xr)
	{
		Vector3 v = Vector3.zero;
		if (FindStartElement("X", ref xr))
		{
			v.x = float.Parse(xr.ReadString(), CultureInfo.InvariantCulture);
		}
		if (FindStartElement("Y", ref xr))
		{
			v.y = float.Parse(xr.ReadString(), CultureInfo.InvariantCulture);
		}
		if (FindStartElement("Z", ref xr))
		{
			v.z = float.Parse(xr.ReadString(), CultureInfo.InvariantCulture);
		}
		return v;
	}

	public static void WriteVector3ToXml(ref XmlTextWriter xw, Vector3 v, string sSeparator)
	{
		xw.WriteElementString("X", v.x.ToString(CultureInfo.InvariantCulture));
		xw.WriteWhitespace(sSeparator);
		xw.WriteElementString("Y", v.y.ToString(CultureInfo.InvariantCulture));
		xw.WriteWhitespace(sSeparator);
		xw.WriteElementString("Z", v.z.ToString(CultureInfo.InvariantCulture));
	}

	// Texts ------------------------------------------------------------------------------------------

	/// <summary>
	/// The text sent to the other player, "textId#%TOKEN%;valueId#%TOKEN2%;valueId2", in this
	/// player's language: each token of the text is replaced by its value's text (a number stays
	/// as it is).
	/// </summary>
	public static string DecodeText(string sEncoded)
	{
		LangManager Lg = LangManager.GetInstance();
		string[] sPartArray = sEncoded.Split('#');
		string sText = Lg.GetString(sPartArray[0]);
		for (int i = 1; i < sPartArray.Length; i++)
		{
			int nSep = sPartArray[i].IndexOf(';');
			if (nSep > 0)
			{
				sText = sText.Replace(sPartArray[i].Substring(0, nSep), Lg.GetString(sPartArray[i].Substring(nSep + 1)));
			}
		}
		return sText;
	}

	// Month text (index 0) and year (index 1) of a date.
	public static string[] GetMonthYearTextOfDate(int nDate)
	{
		int nMonth = START_MONTH + nDate;
		string sMonthId = "str_month_" + (nMonth % 12 + 1).ToString("00", CultureInfo.InvariantCulture);
		return new string[] { LangManager.GetInstance().GetString(sMonthId), (START_YEAR + nMonth / 12).ToString(CultureInfo.InvariantCulture) };
	}

	// The mini-games set the player's side from its difficulty the other way round.
	public static GameDifficulty GetInverseDifficulty(GameDifficulty Diff)
	{
		return (GameDifficulty)((int)GameDifficulty.GD_Hard - (int)Diff);
	}
}
