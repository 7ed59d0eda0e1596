// Plain stand-in for the Unity engine's navigation (UnityEngine.AI): the nav mesh is the top of the
// scene's walkable colliders and agents walk straight lines over it. Not the engine; see README.md.
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static int GetAreaFromName(string p_areaName) => p_areaName switch { "Walkable" => 0, "Not Walkable" => 1, "Jump" => 2, _ => -1 };

        /// <summary>
        /// The nearest walkable top (not a character controller, at most 45° steep) on a vertical
        /// line through the point, within maxDistance above or below it. Every area is walkable.
        /// </summary>
        public static bool SamplePosition(Vector3 p_sourcePosition, out NavMeshHit p_hit, float p_maxDistance, int p_areaMask)
        {
            RaycastHit top = Physics.CastAll(p_sourcePosition + Vector3.up * p_maxDistance, Vector3.down, 0f, 2f * p_maxDistance, Physics.DefaultRaycastLayers)
                .Where(p_candidate => p_candidate.collider is not CharacterController && Vector3.Angle(p_candidate.normal, Vector3.up) <= 45f)
                .OrderBy(p_candidate => Vector3.Distance(p_candidate.point, p_sourcePosition)).FirstOrDefault();
            p_hit = new NavMeshHit { position = top.point, hit = top.collider != null };
            return p_hit.hit;
        }
    }

    /// <summary>Walks straight to its destination on the nav mesh at speed; paths are made at once, without links.</summary>
    public class NavMeshAgent : Behaviour
    {
        private Vector3? _destination;

        public float speed = 3.5f;
        public float angularSpeed;
        public float acceleration;
        public float radius = 0.5f;
        public int avoidancePriority;
        public int areaMask = NavMesh.AllAreas;
        public bool autoBraking;
        public bool autoTraverseOffMeshLink;
        public bool isStopped;

        public bool hasPath => _destination.HasValue;
        public bool pathPending => false;
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public NavMeshPathStatus pathStatus { get; private set; }

        /// <summary>A disabled agent drops its path.</summary>
        public override bool enabled
        {
            get => base.enabled;
            set
            {
                base.enabled = value;
                if (!value) ResetPath();
            }
        }

        /// <summary>Set: a straight path to the nav mesh point under the value, or an invalid path. Get: the position without a path.</summary>
        public Vector3 destination
        {
            get => _destination ?? transform.position;
            set
            {
                bool found = NavMesh.SamplePosition(value, out NavMeshHit hit, 5f, areaMask);
                _destination = found ? hit.position : null;
                pathStatus = found ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            }
        }

        public void CompleteOffMeshLink() { }
        public void ResetPath() => _destination = null;

        public bool Warp(Vector3 p_position)
        {
            transform.position = p_position;
            ResetPath();
            return true;
        }

        public void Move(Vector3 p_offset) => transform.position = OnMesh(transform.position + p_offset);

        /// <summary>Steps toward the destination, facing the way; on reaching it, stands there and drops the path.</summary>
        internal void Simulate(float p_deltaTime)
        {
            if (!enabled || isStopped || _destination == null || p_deltaTime <= 0f) return;
            Vector3 from = transform.position, to = _destination.Value, flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (flat.magnitude <= speed * p_deltaTime)
            {
                transform.position = to;
                ResetPath();
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(flat.x, flat.z) * Mathf.Rad2Deg, 0f);
                transform.position = OnMesh(from + flat.normalized * (speed * p_deltaTime));
            }
        }

        private Vector3 OnMesh(Vector3 p_position) => NavMesh.SamplePosition(p_position, out NavMeshHit hit, 1f, areaMask) ? hit.position : p_position;
    }

    public class NavMeshObstacle : Behaviour { }
}
