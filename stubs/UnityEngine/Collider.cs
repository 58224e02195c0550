// Stand-in for the Unity engine: colliders as plain holders (no physics).
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_bEnabled = true;
		public bool enabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;
	}

	public class NavMeshAgent : Behaviour
	{
		public Vector3 destination;
	}
}
