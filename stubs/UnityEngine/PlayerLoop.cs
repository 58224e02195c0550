// Stand-in for the Unity engine: the one frame loop, object registry, lifecycle and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Runs the engine's frame: each Frame polls the network and input, starts components that are
	/// live but unstarted, sends Update, ticks coroutines, sends LateUpdate and OnGUI, carries out
	/// due destructions and a pending scene load, then advances time, and unlike Unity's loop it
	/// sends no FixedUpdate. Components built during LoadScene are held, so their Awake and
	/// OnEnable wait until the whole scene is built and its fields are filled, where a scene loaded
	/// by Unity already carries its serialized data.
	/// </summary>
	internal static class PlayerLoop
	{
		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<Component> s_Components = new List<Component>();
		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		static List<Component> s_Held; // components built by a scene build, Awake deferred
		internal static string s_sPendingLoad;
		internal static bool s_bPendingAdditive;

		internal static void OnAdded(Component c)
		{
			s_Components.Add(c);
			if (!Hold(c))
			{
				Filler.Fill(c, false, 0);
				Refresh(c);
			}
		}

		// During a scene build, Awake waits for the end of the build and the field filling.
		internal static bool Hold(Component c)
		{
			if (s_Held == null)
				return false;
			c.m_bHeld = true;
			s_Held.Add(c);
			return true;
		}

		// Runs Awake / OnEnable / OnDisable as the component's state now requires.
		internal static void Refresh(Component c)
		{
			if (c.m_bDestroyed || c.m_bHeld)
				return;
			GameObject go = c.m_GameObject;
			bool bActive = go.active && !go.InPrefab;
			if (!c.m_bAwoken)
			{
				if (!bActive)
					return;
				c.m_bAwoken = true;
				Messages.Call(c, "Awake");
			}
			bool bLive = !c.m_bDestroyed && bActive && (!(c is Behaviour b) || b.enabled);
			if (bLive != c.m_bLive)
			{
				c.m_bLive = bLive;
				Messages.Call(c, bLive ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Frame()
		{
			Network.Poll();
			Input.BeginFrame();
			GUI.BeginFrame();
			foreach (Component c in s_Components.ToArray())
				if (c.m_bLive && !c.m_bStarted && !c.m_bDestroyed && c is MonoBehaviour mb)
				{
					c.m_bStarted = true;
					if (Messages.Call(c, "Start") is IEnumerator routine)
						mb.StartCoroutine(routine);
				}
			Run("Update");
			Coroutines.Tick();
			Run("LateUpdate");
			Run("OnGUI");
			foreach (var d in s_Destroys.ToArray())
				if (d.time <= Time.time + 1e-4f)
				{
					s_Destroys.Remove(d);
					DestroyNow(d.obj);
				}
			if (s_sPendingLoad != null)
			{
				string sName = s_sPendingLoad;
				s_sPendingLoad = null;
				LoadScene(sName, s_bPendingAdditive);
			}
			Time.Advance();
		}

		static void Run(string message)
		{
			foreach (Component c in s_Components.ToArray())
				if (c.m_bLive && c.m_bStarted && !c.m_bDestroyed)
					Messages.Call(c, message);
		}

		internal static void QueueDestroy(Object obj, float time) { s_Destroys.Add((obj, time)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.Children().ToArray())
					DestroyNow(t.gameObject);
				foreach (Component c in go.m_Components.ToArray())
					DestroyComponent(c);
				go.m_bDestroyed = true;
				go.transform.SetParentRaw(null);
				s_GameObjects.Remove(go);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else
				obj.m_bDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_bLive)
			{
				c.m_bLive = false;
				Messages.Call(c, "OnDisable");
			}
			if (c.m_bAwoken)
				Messages.Call(c, "OnDestroy");
			c.m_bDestroyed = true;
			s_Components.Remove(c);
		}

		internal static void LoadScene(string name, bool bAdditive)
		{
			if (!s_Scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!bAdditive)
			{
				foreach (GameObject go in s_GameObjects.ToArray())
					if (!go.m_bDestroyed && go.transform.parent == null && !go.m_bPersistent)
						DestroyNow(go);
				NetworkView.RestartSceneIDs();
				Application.s_sLoadedLevelName = name;
			}
			List<Component> held = s_Held = new List<Component>();
			try { build(); }
			catch (Exception e) { Messages.LogException(e); }
			for (int i = 0; i < held.Count; i++)
				Filler.Fill(held[i], true, 0);
			s_Held = null;
			UnityHost.LoadedScenes.Add(name);
			foreach (Component c in held)
				c.m_bHeld = false;
			foreach (Component c in held)
				Refresh(c);
		}

		// Active objects only unless bAll; the array has the requested element type, as in Unity.
		internal static Object[] FindAll(Type type, bool bAll)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_GameObjects)
			{
				if (!bAll && (!go.active || go.InPrefab))
					continue;
				if (type.IsInstanceOfType(go))
					list.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
						list.Add(c);
			}
			Array a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				a.SetValue(list[i], i);
			return (Object[])a;
		}

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name);
				if (t != null && typeof(Component).IsAssignableFrom(t))
					return t;
			}
			return null;
		}

		internal static void Reset()
		{
			s_sPendingLoad = null;
			foreach (GameObject go in s_GameObjects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			s_GameObjects.Clear();
			s_Components.Clear();
			s_Destroys.Clear();
			Coroutines.Clear();
		}
	}
}
