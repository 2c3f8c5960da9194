// Stand-in for UnityEngine.AI (NavMeshAgent, NavMeshObstacle): an agent walks a straight line at its speed and stops inside stoppingDistance.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public int avoidancePriority = 50;
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => hasPath ? Vector2.Distance(transform.position, destination) : 0;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            destination = new Vector3(target.x, target.y, transform.position.z);
            hasPath = true;
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

        public bool Warp(Vector3 position) { transform.position = position; ResetPath(); return true; }

        void OnDisable() => ResetPath();

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || remainingDistance <= stoppingDistance) return;
            var from = transform.position;
            transform.position = Vector3.MoveTowards(from, destination, speed * Time.deltaTime);
            velocity = (transform.position - from) / Time.deltaTime;
        }
    }

    public class NavMeshObstacle : Behaviour { }
}

namespace UnityEngine.AI
{
    /// <summary>Stand-in for the 2D navmesh surface component: agents of this stand-in walk straight lines, so a build has nothing to bake.</summary>
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
