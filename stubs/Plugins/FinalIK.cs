// Stand-in for Final IK (RootMotion.FinalIK): plain holders; no inverse kinematics is solved.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class IKSolverAim
    {
        public Transform target;
        public Vector3 axis = Vector3.forward;
        // The bone that aims.
        public Transform transform;
    }

    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
    }

    public class HitReaction : MonoBehaviour
    {
        // The animated flinch is not simulated.
        public void Hit(Collider collider, Vector3 force, Vector3 point)
        {
        }
    }
}
