// Stand-in for Unity's NavMeshAgent, plain: walks its object straight to the destination at its
// speed and stops within stoppingDistance.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 destination;
        private bool hasPath;
        public float speed = 3.5f;
        public float stoppingDistance;

        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        private void Update()
        {
            float left = remainingDistance - stoppingDistance;
            velocity = left > 0f ? (destination - transform.position).normalized * speed : Vector3.zero;
            transform.position += velocity * Mathf.Min(Time.deltaTime, left / speed);
        }
    }
}
