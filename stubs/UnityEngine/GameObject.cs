// Stand-in for the Unity engine: GameObject (Unity 3.x API: own `active` flag, SetActiveRecursively).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bHidden; // hidden with a dismissed plugin panel, whatever its own flag says
		internal bool m_bPersistent;
		internal bool m_bPrefab;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.s_GameObjects.Add(this);
			m_Transform = (Transform)AddComponent(typeof(Transform));
		}

		public Transform transform { get { return m_Transform; } }
		internal bool InPrefab { get { return m_bPrefab || (m_Transform != null && m_Transform.parent != null && m_Transform.parent.gameObject.InPrefab); } }
		public GameObject gameObject { get { return this; } }

		public bool active
		{
			// Also false while this object or a parent is hidden by the host, whereas Unity 3.x's
			// active reports only the object's own flag, whatever its parents are.
			get { return m_bActive && Shown; }
			set
			{
				if (m_bActive == value || m_bDestroyed)
					return;
				m_bActive = value;
				foreach (Component c in m_Components.ToArray())
					PlayerLoop.Refresh(c);
			}
		}

		internal bool Shown { get { return !m_bHidden && (m_Transform == null || m_Transform.parent == null || m_Transform.parent.gameObject.Shown); } }

		// Hides or shows this object and its children, leaving their own flags as they are.
		internal void SetHidden(bool bHidden)
		{
			m_bHidden = bHidden;
			RefreshAll(this);
		}
		static void RefreshAll(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				PlayerLoop.Refresh(c);
			foreach (Transform t in go.transform.Children())
				RefreshAll(t.gameObject);
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform t in transform.Children())
				t.gameObject.SetActiveRecursively(state);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.s_GameObjects)
			{
				if (!go.active || go.m_bDestroyed || go.InPrefab || go.name != path[path.Length - 1])
					continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--)
					t = t.parent;
				if (i < 0 && (!name.StartsWith("/") || t.parent == null))
					return go;
			}
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_bDestroyed && c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			if (!active)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform t in transform.Children())
				if ((c = t.gameObject.GetComponentInChildren(type)) != null)
					return c;
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(typeof(T), includeInactive, c => list.Add((T)(object)c));
			return list.ToArray();
		}
		internal void CollectInChildren(Type type, bool includeInactive, Action<Component> add)
		{
			if (!includeInactive && !active)
				return;
			foreach (Component c in m_Components)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c))
					add(c);
			foreach (Transform t in transform.Children())
				t.gameObject.CollectInChildren(type, includeInactive, add);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type type = PlayerLoop.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: script class '" + className + "' not found");
				return null;
			}
			return AddComponent(type);
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type) == null)
					AddComponent(rc.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			PlayerLoop.OnAdded(c);
			return c;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool bReceived = false;
			foreach (GameObject go in Descendants(this).ToList())
				bReceived |= Messages.Send(go, methodName, value);
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static IEnumerable<GameObject> Descendants(GameObject go)
		{
			if (!go.active)
				yield break;
			yield return go;
			foreach (Transform t in go.transform.Children())
				foreach (GameObject d in Descendants(t.gameObject))
					yield return d;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
	}
}
