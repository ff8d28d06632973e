// Stand-in for the Unity engine: NavMesh as the walkable track that a scene registers (a band round a centre line), else an empty open mesh.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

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
        private sealed class Track
        {
            public Vector3[] Line;
            public float HalfWidth;
        }

        private static readonly Dictionary<int, Track> _tracks = new Dictionary<int, Track>();

        // Host side: what a bake of the scene being built leaves, its walkable band's centre line
        // (from the start round to the finish) and half width.
        public static void RegisterTrack(Vector3[] centreLine, float halfWidth)
        {
            _tracks[SceneManager.BuildingScene] = new Track { Line = centreLine, HalfWidth = halfWidth };
        }

        // The corners are the points on the line nearest source and target, and the line's
        // vertices between them.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            Track track = Loaded();
            if (track == null)
            {
                path.SetCorners(new Vector3[] { sourcePosition, targetPosition });
                return true;
            }
            Vector3 from, to;
            float a = Nearest(track.Line, sourcePosition, out from);
            float b = Nearest(track.Line, targetPosition, out to);
            List<Vector3> corners = new List<Vector3> { from };
            for (int i = 1; i < track.Line.Length - 1; i++)
            {
                int k = a <= b ? i : track.Line.Length - 1 - i;
                if (k > System.Math.Min(a, b) && k < System.Math.Max(a, b))
                {
                    corners.Add(track.Line[k]);
                }
            }
            corners.Add(to);
            path.SetCorners(corners.ToArray());
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            Track track = Loaded();
            if (track == null)
            {
                hit.position = sourcePosition;
                return true;
            }
            Vector3 centre;
            Nearest(track.Line, sourcePosition, out centre);
            Vector3 side = sourcePosition - centre;
            side.y = 0f;
            Vector3 nearest = centre + (side.magnitude > track.HalfWidth ? side.normalized * track.HalfWidth : side);
            if ((sourcePosition - nearest).magnitude > maxDistance)
            {
                return false;
            }
            hit.position = nearest;
            return true;
        }

        private static Track Loaded()
        {
            foreach (KeyValuePair<int, Track> track in _tracks)
            {
                if (SceneManager.IsLoaded(track.Key))
                {
                    return track.Value;
                }
            }
            return null;
        }

        // The point of the line nearest the given one, and where it lies: segment index plus the
        // fraction along that segment.
        private static float Nearest(Vector3[] line, Vector3 point, out Vector3 nearest)
        {
            float best = float.MaxValue, at = 0f;
            nearest = line[0];
            for (int i = 0; i < line.Length - 1; i++)
            {
                Vector3 segment = line[i + 1] - line[i];
                float t = Mathf.Clamp01(Vector3.Dot(point - line[i], segment) / segment.sqrMagnitude);
                Vector3 p = line[i] + segment * t;
                if ((point - p).sqrMagnitude < best)
                {
                    best = (point - p).sqrMagnitude;
                    nearest = p;
                    at = i + t;
                }
            }
            return at;
        }
    }
}
