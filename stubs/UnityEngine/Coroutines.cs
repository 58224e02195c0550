// Stand-in for the Unity engine: the coroutine and Invoke scheduler of the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		const float EPS = 1e-4f;
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();
		class PendingInvoke { public MonoBehaviour m_Owner; public string m_sMethod; public float m_fDue; }
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Routine = routine, m_Owner = owner };
			s_Running.Add(co);
			Step(co);
			return co;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			s_Invokes.Add(new PendingInvoke { m_Owner = owner, m_sMethod = method, m_fDue = Time.time + time });
		}

		static void Step(Coroutine co)
		{
			bool bMore;
			try { bMore = co.m_Routine.MoveNext(); }
			catch (System.Exception e) { Messages.LogException(e); bMore = false; }
			if (!bMore)
			{
				co.m_bDone = true;
				s_Running.Remove(co);
				return;
			}
			object cur = co.m_Routine.Current;
			co.m_nResumeFrame = Time.frameCount + 1;
			co.m_fResumeTime = cur is WaitForSeconds w ? Time.time + w.m_fSeconds : float.MinValue;
			co.m_WaitFor = cur as Coroutine;
		}

		static void Stop(Coroutine co) { co.m_bDone = true; s_Running.Remove(co); }

		internal static void Tick()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_bDone)
					continue;
				if (co.m_Owner == null || !co.m_Owner.gameObject.active)
					Stop(co);
				else if (Time.frameCount >= co.m_nResumeFrame && Time.time + EPS >= co.m_fResumeTime && (co.m_WaitFor == null || co.m_WaitFor.m_bDone))
					Step(co);
			}
			foreach (PendingInvoke inv in s_Invokes.ToArray())
			{
				if (inv.m_Owner == null)
					s_Invokes.Remove(inv);
				else if (Time.time + EPS >= inv.m_fDue)
				{
					s_Invokes.Remove(inv);
					// A method the owner lacks is passed over silently here, whereas Unity logs an
					// error that the invoked method couldn't be called.
					Messages.Call(inv.m_Owner, inv.m_sMethod);
				}
			}
		}

		internal static void Clear()
		{
			s_Running.Clear();
			s_Invokes.Clear();
		}
	}
}
