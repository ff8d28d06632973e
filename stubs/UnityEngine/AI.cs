// Stand-in for the Unity engine: NavMesh as an empty open mesh (straight paths, points stay where they are).
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        // A copy, as in Unity.
        public Vector3[] corners { get { return (Vector3[])_corners.Clone(); } }

        internal void SetCorners(Vector3[] corners)
        {
            _corners = corners;
        }
    }

    public struct NavMeshHit
    {
        private Vector3 _position;

        public Vector3 position { get { return _position; } set { _position = value; } }
    }

    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetCorners(new Vector3[] { sourcePosition, targetPosition });
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            return true;
        }
    }
}
