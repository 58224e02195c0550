// Stand-in for the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_bAwoken, m_bStarted, m_bLive, m_bHeld, m_bFilled;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, value, options); }

		public Renderer renderer { get { return m_GameObject.renderer; } }
		public NetworkView networkView { get { return m_GameObject.networkView; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_bEnabled = true;
		public bool enabled
		{
			get { return m_bEnabled; }
			set { if (m_bEnabled != value) { m_bEnabled = value; PlayerLoop.Refresh(this); } }
		}
	}
}
