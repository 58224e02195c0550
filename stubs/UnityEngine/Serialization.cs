// Stand-in for the Unity engine: what Unity's serializer does for Instantiate (field copy) and for
// a scene's unwritten data (field filling).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// A reflection-based imitation of Unity's serializer: Serialized picks the fields Unity would
	/// save, Cloner uses them to deep-copy a GameObject tree for Instantiate, remapping references
	/// inside the tree to their copies, and Filler gives the null fields of a component what a
	/// loaded scene would hold.
	/// </summary>
	internal static class Serialized
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> s_Cache = new Dictionary<Type, List<FieldInfo>>();

		// Public or [SerializeField] instance fields of a type Unity can serialize.
		internal static List<FieldInfo> Fields(Type type)
		{
			if (!s_Cache.TryGetValue(type, out List<FieldInfo> list))
			{
				list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(FLAGS))
						if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
							list.Add(f);
				s_Cache[type] = list;
			}
			return list;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (IsList(t))
				return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && !t.IsGenericType) || IsPlainClass(t);
		}
		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		internal static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& !t.IsGenericType && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}
		internal static object NewPlain(Type t)
		{
			return t.GetConstructor(FLAGS & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
		// The engine's and the plugin's own components: their scene data is what they hold from the start.
		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Debug.LogError("Instantiate: the Object to instantiate is null or not a GameObject/Component.");
				return null;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> added = new List<Component>();
			GameObject root = CloneTree(src, map, added);
			root.name = src.name + "(Clone)";
			if (src.m_bPrefab)
				root.m_bActive = true;
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map, 0);
			if (position.HasValue)
			{
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			foreach (Component c in added)
				if (!PlayerLoop.Hold(c))
					PlayerLoop.Refresh(c);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> added)
		{
			GameObject go = new GameObject(src.name);
			go.m_bActive = src.m_bActive;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_bDestroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				copy.m_bFilled = true;
				go.m_Components.Add(copy);
				PlayerLoop.s_Components.Add(copy);
				added.Add(copy);
				map[c] = copy;
			}
			foreach (Transform t in src.transform.Children())
				CloneTree(t.gameObject, map, added).transform.SetParentRaw(go.transform);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Serialized.Fields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Copy(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (Serialized.IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					copy.Add(Copy(e, map, depth));
				return copy;
			}
			if (depth > 7 || !Serialized.IsPlainClass(t))
				return null;
			object n = Serialized.NewPlain(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}

	internal static class Filler
	{
		const int MAX_LEVEL = 3;

		// bScene: a scene build (references become placeholders); else only value-like fields.
		internal static void Fill(Component c, bool bScene, int level)
		{
			if (c.m_bFilled || c.m_bDestroyed || Serialized.IsEngineType(c.GetType()))
				return;
			c.m_bFilled = true;
			FillObject(c, c, bScene, level, 0);
		}

		static void FillObject(object obj, Component owner, bool bScene, int level, int depth)
		{
			foreach (FieldInfo f in Serialized.Fields(obj.GetType()))
			{
				if (f.GetValue(obj) != null)
					continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string))
					v = "";
				else if (t.IsArray)
					v = Array.CreateInstance(t.GetElementType(), 0);
				else if (Serialized.IsList(t))
					v = Activator.CreateInstance(t);
				else if (Serialized.IsPlainClass(t) && depth < 7)
				{
					v = Serialized.NewPlain(t);
					FillObject(v, owner, bScene, level, depth + 1);
				}
				else if (bScene && level < MAX_LEVEL && (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)))
					v = Placeholder(f.Name, t, owner, level);
				if (v != null)
					f.SetValue(obj, v);
			}
		}

		/// <summary>
		/// Where Unity's scene would hold a real reference, a scene build here makes a child
		/// GameObject named after the field, inactive and a prefab when that name holds prefab,
		/// template or tpl, nesting at most MAX_LEVEL deep.
		/// </summary>
		static object Placeholder(string name, Type type, Component owner, int level)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParentRaw(owner.transform);
			string lower = name.ToLowerInvariant();
			if (lower.Contains("prefab") || lower.Contains("template") || lower.Contains("tpl"))
			{
				go.m_bPrefab = true;
				go.m_bActive = false;
			}
			if (type == typeof(GameObject))
				return go;
			Component c = go.GetComponent(type) ?? go.AddComponent(type);
			foreach (Component each in go.m_Components.ToArray())
				Fill(each, true, level + 1);
			return c;
		}
	}
}
