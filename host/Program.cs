// The example that does Unity's part: it registers the scene table, starts the game at a scene
// (default Logo; a second argument "debug" ticks the mini-games' debug flag) and runs the frame
// loop on typed commands read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		SceneTable.Register();
		SceneTable.s_bEngineDebug = args.Length > 1 && args[1] == "debug";
		UnityHost.LoadScene(args.Length > 0 ? args[0] : "Logo");
		string sLine;
		while (!UnityHost.QuitRequested && (sLine = Console.ReadLine()) != null)
		{
			if (!Execute(sLine.Trim()))
			{
				break;
			}
		}
		// As Unity does when the player closes.
		PlayerPrefs.Save();
		return 0;
	}

	// Runs one command; false ends the host.
	public static bool Execute(string sLine)
	{
		string[] words = sLine.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		string sArg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
		case "quit":
			return false;
		case "scene":
			UnityHost.LoadScene(sArg);
			break;
		case "run":
			UnityHost.Run(float.Parse(sArg, CultureInfo.InvariantCulture));
			break;
		case "press":
			Press(sArg);
			break;
		case "call":
			Call(sArg);
			break;
		case "key":
			UnityHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), sArg, true));
			break;
		case "click":
			string[] xy = sArg.Split(' ');
			UnityHost.Click(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			break;
		case "gui":
			UnityHost.ClickGui(sArg);
			break;
		case "slide":
			string[] nv = sArg.Split(' ');
			UnityHost.SlideGui(int.Parse(nv[0]), float.Parse(nv[1], CultureInfo.InvariantCulture));
			break;
		case "show":
			Show();
			break;
		default:
			Console.WriteLine("? unknown command: " + words[0]);
			break;
		}
		return !UnityHost.QuitRequested;
	}

	// The object of that name, "NAME#N" for the Nth of several (as `show` numbers them); an active
	// one first.
	public static GameObject FindObject(string sName)
	{
		int nIndex = 1;
		int nSharp = sName.LastIndexOf('#');
		if (nSharp > 0 && int.TryParse(sName.Substring(nSharp + 1), out nIndex))
		{
			sName = sName.Substring(0, nSharp);
		}
		GameObject inactive = null;
		foreach (GameObject go in UnityHost.AllGameObjects())
		{
			if (go.name != sName)
			{
				continue;
			}
			if (go.active && --nIndex == 0)
			{
				return go;
			}
			inactive = inactive ?? go;
		}
		return inactive;
	}

	// The plugin control on that object fires, as a tap does.
	public static bool Press(string sName)
	{
		GameObject go = FindObject(sName);
		AutoSpriteControlBase control = go != null ? go.GetComponent<AutoSpriteControlBase>() : null;
		if (control == null)
		{
			Console.WriteLine("? no control on " + sName);
			return false;
		}
		try
		{
			control.HostPress();
		}
		catch (Exception e)
		{
			// As Unity does, a script's exception is logged and the game goes on.
			Debug.LogError(e.ToString());
		}
		return true;
	}

	static void Call(string sArg)
	{
		string[] words = sArg.Split(' ', 3);
		GameObject go = FindObject(words[0]);
		if (go == null || words.Length < 2)
		{
			Console.WriteLine("? call OBJECT METHOD [ARG]");
			return;
		}
		if (words.Length < 3)
		{
			go.SendMessage(words[1]);
			return;
		}
		int nValue;
		float fValue;
		if (int.TryParse(words[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
		{
			go.SendMessage(words[1], nValue);
		}
		else if (float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
		{
			go.SendMessage(words[1], fValue);
		}
		else
		{
			go.SendMessage(words[1], words[2]);
		}
	}

	// Active GameObjects with their texts and control states, then what the last OnGUI drew.
	static void Show()
	{
		Console.WriteLine("scene " + Application.loadedLevelName);
		Dictionary<string, int> counts = new Dictionary<string, int>();
		Camera cam = Camera.main;
		foreach (GameObject go in UnityHost.AllGameObjects())
		{
			if (!go.active)
			{
				continue;
			}
			int nCount;
			counts.TryGetValue(go.name, out nCount);
			counts[go.name] = ++nCount;
			string sInfo = nCount > 1 ? "#" + nCount : "";
			foreach (SpriteText txt in go.GetComponents<SpriteText>())
			{
				sInfo += " text=\"" + txt.Text + "\"";
			}
			foreach (UIButton btn in go.GetComponents<UIButton>())
			{
				sInfo += " state=" + btn.controlState + (btn.controlIsEnabled ? "" : " disabled");
			}
			if (go.GetComponent<SpriteRoot>() != null && cam != null)
			{
				// Where a click reaches it: the orthographic camera shows a pixel a unit, centred.
				Vector3 vPos = go.transform.position - cam.transform.position;
				sInfo += " @" + Mathf.RoundToInt(vPos.x + Screen.width / 2) + "," + Mathf.RoundToInt(vPos.y + Screen.height / 2);
			}
			Console.WriteLine("  " + go.name + sInfo);
		}
		foreach (string sDrawn in UnityHost.GuiDrawn)
		{
			Console.WriteLine("  gui " + sDrawn);
		}
	}
}
