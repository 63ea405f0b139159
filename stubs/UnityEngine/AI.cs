// Stand-in for Unity's navigation (UnityEngine.AI, with NavMeshSurface from the NavMesh
// components): paths are straight lines, building a nav mesh does nothing.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public class NavMeshPath
    {
        private Vector3[] _corners = new Vector3[0];

        // A path that was never calculated is invalid.
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])_corners.Clone(); } }

        internal void SetCorners(Vector3[] corners) { _corners = corners; }

        public void ClearCorners()
        {
            _corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Always a straight, complete path from source to target.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            path.SetCorners(new[] { sourcePosition, targetPosition });
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshData : Object
    {
    }

    public class NavMeshSurface : Behaviour
    {
        [SerializeField]
        private NavMeshData _navMeshData;

        public NavMeshData navMeshData
        {
            get { return _navMeshData; }
            set { _navMeshData = value; }
        }

        public void BuildNavMesh()
        {
            _navMeshData = new NavMeshData();
        }

        public void RemoveData()
        {
        }
    }
}
