/*
 * Moves a 2D object by following a separate 3D NavMeshAgent. NavMeshHit2D is a plain result
 * struct. The agent component creates its simulator in Awake, places it at the object's position
 * under the level's simulator container and forwards speed, destination, stopping and path queries
 * to it. Each LateUpdate copies the simulator's position back while it is on the navmesh.
 * Enabling, disabling and destroying the component are mirrored on the simulator.
 */
using UnityEngine;

public struct NavMeshHit2D
{
    public Vector2 position;
    public Vector2 normal;
    public float distance;
    public int mask;
    public bool hit;
}

// A 2D agent: it owns a NavMeshAgent "AgentSimulator" in the level's simulator container and follows it.
public class NavMeshAgent2D : MonoBehaviour
{
    public UnityEngine.AI.NavMeshAgent AgentSimulator { get; private set; }

    public int avoidancePriority { get => AgentSimulator.avoidancePriority; set => AgentSimulator.avoidancePriority = value; }
    public float speed { get => AgentSimulator.speed; set => AgentSimulator.speed = value; }
    public bool isStopped { get => AgentSimulator.isStopped; set => AgentSimulator.isStopped = value; }
    /// <summary>
    /// Vector2 and Vector3 convert implicitly, with z set to 0 one way and dropped the other.
    /// </summary>
    public Vector2 destination { get => AgentSimulator.destination; set => AgentSimulator.destination = value; }
    public float stoppingDistance { get => AgentSimulator.stoppingDistance; set => AgentSimulator.stoppingDistance = value; }
    public Vector2 velocity => AgentSimulator.velocity;
    public bool isOnNavMesh => AgentSimulator.isOnNavMesh;
    public bool pathPending => AgentSimulator.pathPending;
    public float remainingDistance => AgentSimulator.remainingDistance;
    public bool hasPath => AgentSimulator.hasPath;

    private void Awake()
    {
        // Created in Awake, so the simulator exists before OnEnable switches it on.
        AgentSimulator = new GameObject("AgentSimulator").AddComponent<UnityEngine.AI.NavMeshAgent>();
        AgentSimulator.transform.SetParent(Maps.LevelContainer.Simulator3D, false);
        AgentSimulator.transform.position = transform.position;
    }

    private void OnEnable() => AgentSimulator.enabled = true;

    private void OnDisable() => AgentSimulator.enabled = false;

    private void OnDestroy() => Destroy(AgentSimulator.gameObject);

    private void LateUpdate()
    {
        // Off the navmesh the object keeps its own position instead of copying the simulator's.
        if (AgentSimulator.isOnNavMesh) transform.position = AgentSimulator.transform.position;
    }

    public void SetAgentType(int typeID) => AgentSimulator.agentTypeID = typeID;

    public bool SetDestination(Vector2 target) => AgentSimulator.SetDestination(target);

    public void ResetPath() => AgentSimulator.ResetPath();

    public bool Warp(Vector2 position)
    {
        // The object moves even if the simulator's warp fails; only the warp's result is returned.
        transform.position = position;
        return AgentSimulator.Warp(position);
    }
}
