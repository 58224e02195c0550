// Stand-in for the Unity engine: script messages found by name with reflection (private ones too).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (!s_Cache.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(FLAGS))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
							&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				s_Cache[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		// Calls a message on a script; false when it has no such method.
		internal static bool TryCall(Component c, string name, object arg, bool bHasArg, out object result)
		{
			result = null;
			if (!(c is MonoBehaviour))
				return false;
			MethodInfo best = null;
			bool bBestExact = false;
			foreach (MethodInfo m in Find(c.GetType(), name))
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 1 && !(arg == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg)))
					continue;
				bool bExact = (p.Length == 1) == bHasArg;
				if (best == null || (bExact && !bBestExact))
				{
					best = m;
					bBestExact = bExact;
				}
			}
			if (best == null)
				return false;
			try
			{
				result = best.Invoke(c, best.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		internal static object Call(Component c, string name)
		{
			TryCall(c, name, null, false, out object result);
			return result;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool bFound = false;
			if (!go.active)
				return false;
			foreach (Component c in go.m_Components.ToArray())
				if (!c.m_bDestroyed && TryCall(c, name, value, value != null, out _))
					bFound = true;
			return bFound;
		}

		internal static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
