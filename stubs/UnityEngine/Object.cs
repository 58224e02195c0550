// Stand-in for the Unity engine: base of every engine object, with Unity's null semantics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which clones any Object and throws on null, Instantiate here logs an error and
	/// returns null unless given a GameObject or Component.
	/// </summary>
	public class Object
	{
		static int s_nNextId;
		readonly int m_nId = ++s_nNextId;
		string m_sName = "";
		internal bool m_bDestroyed;

		public virtual string name { get { return m_sName; } set { m_sName = value; } }
		public int GetInstanceID() { return m_nId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }
		public override int GetHashCode() { return m_nId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) PlayerLoop.QueueDestroy(obj, Time.time); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bPersistent = true;
		}

		// Scene objects only (active components / active GameObjects), as Unity does.
		public static Object[] FindObjectsOfType(Type type) { return PlayerLoop.FindAll(type, false); }
	}
}
