// Stand-in for Unity's navigation (UnityEngine.AI, Unity.AI.Navigation) and URP's Light2D: an agent
// walks straight to its destination at its speed and stops within stoppingDistance; surfaces,
// obstacles and lights hold their data. No navmesh, no path-finding, no avoidance.
namespace UnityEngine.AI
{
    /// <summary>
    /// The agent walks a straight line only when its internal Step runs. SetDestination fails
    /// unless the agent is active and enabled, distances ignore Z, and pathPending is always false.
    /// Obstacles, surfaces and Light2D only store their values.
    /// </summary>
    public enum NavMeshObstacleShape
    {
        Capsule
    }

    public class NavMeshObstacle : Behaviour
    {
        [SerializeField] NavMeshObstacleShape m_Shape;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] bool m_Carve;

        public NavMeshObstacleShape shape { get => m_Shape; set => m_Shape = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public bool carving { get => m_Carve; set => m_Carve = value; }
    }

    public class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_StoppingDistance;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] int m_AgentTypeID;
        [SerializeField] int m_AvoidancePriority = 50;
        Vector3 target;
        bool hasTarget;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public int agentTypeID { get => m_AgentTypeID; set => m_AgentTypeID = value; }
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public bool isStopped { get; set; }
        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => hasTarget && isOnNavMesh;
        public float remainingDistance => hasPath ? Vector2.Distance(transform.position, target) : 0;
        public Vector3 destination { get => target; set => SetDestination(value); }

        public bool SetDestination(Vector3 position)
        {
            if (!isOnNavMesh) return false;
            target = position;
            hasTarget = true;
            return true;
        }

        public void ResetPath()
        {
            hasTarget = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 position)
        {
            transform.position = position;
            ResetPath();
            return true;
        }

        internal void Step(float deltaTime)
        {
            var to = (Vector2)(target - transform.position);
            if (!hasPath || isStopped || to.magnitude <= stoppingDistance || deltaTime <= 0)
            {
                velocity = Vector3.zero;
                return;
            }
            velocity = to.normalized * speed;
            transform.position += (Vector3)Vector2.ClampMagnitude(to, speed * deltaTime);
        }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour
    {
        public int agentTypeID;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }
}
