/*
 * Turns a living object into a ragdoll one frame after its DeathEvent fires. For humanoids it
 * first reparents the base and the connector parts under a new empty object. It then disables the
 * animator and the listed scripts, destroys the listed objects and joints, gives the base a
 * rigidbody if it has none, and links each connector to the base, or to its connectsTo transform,
 * with a stiff spring joint. Finally it throws the base away from the player, sends the connectors
 * at a third of that speed, and disables the LivingBase.
 */
using System.Collections;
using UnityEngine;

public class RagdollCreator : MonoBehaviour {
    [Header("Configuration")]
    public Rigidbody rbToRemoveOnCreate;
    public GameObject baseObj;
    public bool isHumanoid;

    public MonoBehaviour[] scriptsToDisable;
    public Joint[] jointsToBreak;
    public GameObject[] objectsToDestroy;

    public Animator animatorToDisable;

    public float knockbackMultiplier = 1f;

    public int massToInit = 50;

    [Header("Connector Info")]
    public ConnectorInfo[] connectors;
    public bool forceOnEnemyLayer;

    public LivingBase livingBase;

    private GameObject _ragdollBaseObject;

    /// <summary>
    /// Subscribes only while enabled, so a disabled creator builds no ragdoll on death.
    /// </summary>
    private void OnEnable() {
        if (livingBase) {
            livingBase.DeathEvent += LivingBase_DeathEvent;
        }
    }

    private void OnDisable() {
        if (livingBase) {
            livingBase.DeathEvent -= LivingBase_DeathEvent;
        }
    }

    private void LivingBase_DeathEvent() {
        StartCoroutine(CreateRagdoll());
    }

    private IEnumerator CreateRagdoll() {
        // Building starts one frame after the death event rather than inside it.
        yield return null;

        if (isHumanoid) {
            _ragdollBaseObject = new GameObject("RagdollBase_" + gameObject.name);
            _ragdollBaseObject.transform.position = baseObj.transform.position;
            baseObj.transform.parent = _ragdollBaseObject.transform;      //Set base parent to empty object to avoid unity joint error: "connectedbody and body cannot reference each other"

            foreach (ConnectorInfo ci in connectors) {
                if (ci == null || ci.connector == null) continue;
                // Only connectors that have a parent are moved; root-level ones stay where they
                // are.
                if (ci.connector.transform.parent != null) {
                    ci.connector.transform.parent = _ragdollBaseObject.transform;
                }
            }
        }

        if (animatorToDisable) {
            animatorToDisable.enabled = false;
        }
        foreach (var item in scriptsToDisable) {
            if (item == null) continue;
            item.enabled = false;
        }
        foreach (var item in objectsToDestroy) {
            if (item != null) {
                Destroy(item.gameObject);
            }
        }
        foreach (var item in jointsToBreak) {
            Destroy(item);
        }

        // The base rigidbody is created only when baseObj has none; in that case
        // rbToRemoveOnCreate is destroyed first and one frame passes before the joints are built.
        if (baseObj.GetComponent<Rigidbody>() == null) {
            //Prepare base object (AND REMOVE OWN rb)
            if (rbToRemoveOnCreate) {
                Destroy(rbToRemoveOnCreate);
            }

            Rigidbody rb = baseObj.AddComponent<Rigidbody>();
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.mass = massToInit;
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

            if (forceOnEnemyLayer) {
                // With forceOnEnemyLayer set, the base moves to the OnlyStaticAndGround layer, and
                // the connectors get the same layer below.
                baseObj.layer = LayerMask.NameToLayer("OnlyStaticAndGround");
            }
            yield return null;
        }

        //Prepare body parts
        foreach (ConnectorInfo ci in connectors) {
            if (ci == null) continue;

            if (ci.connector == null) continue;
            if (forceOnEnemyLayer) {
                ci.connector.layer = LayerMask.NameToLayer("OnlyStaticAndGround");
            }
            //Try to get rb, if not add one
            Rigidbody rb = ci.connector.GetComponent<Rigidbody>();
            if (!rb) {
                rb = ci.connector.AddComponent<Rigidbody>();
            }
            //If there's still none, continue
            if (rb == null) continue;

            rb.mass = massToInit;
            rb.interpolation = RigidbodyInterpolation.Interpolate;

            //Finally set up - create a spring joint
            SpringJoint joint = null;
            // A connector with no connectsTo gets its joint on the base; otherwise the joint is
            // placed on connectsTo, and either way the connector's rigidbody is the connected
            // body.
            if (ci.connectsTo == null) {
                joint = baseObj.AddComponent<SpringJoint>(); //Main base object connects to the connector b
            } else {
                joint = ci.connectsTo.gameObject.AddComponent<SpringJoint>();       //Connecting bone object object connects to main object
            }

            Transform jointTrans = (ci.connectsTo != null) ? ci.connectsTo : baseObj.transform;
            // The anchor is the connector's current position in the jointed transform's local
            // space, so each part is held where it was at death.
            joint.anchor = jointTrans.InverseTransformPoint(ci.connector.transform.position);
            // A very high spring and damper with a 0.01 maxDistance keep parts almost rigid at
            // their anchors, while enableCollision lets the linked bodies still collide with each
            // other.
            joint.spring = 50000f;
            joint.damper = 30000f;
            joint.maxDistance = 0.01f;
            joint.enableCollision = true;
            joint.enablePreprocessing = true;
            joint.connectedBody = rb;
        }

        // Speed is 6 to 8 along the direction from the player to the base; y is then replaced with
        // 13 and the whole vector scaled. For example, direction (1,0,0), speed 7 and multiplier
        // 1.5 give (10.5, 19.5, 0).
        Vector3 _knockbackVelocity = (baseObj.transform.position - GameHandler.instance.playerLiving.transform.position).normalized * Random.Range(6f, 8f);
        _knockbackVelocity.y = 13f;
        _knockbackVelocity *= knockbackMultiplier;

        //Apply knockback force if valid and rigidbodies are not kinematic anymore
        if (baseObj) {
            // baseObj has a rigidbody by this point, added above if it was missing; drag,
            // constraints and the kinematic flag are reset before the throw.
            Rigidbody rb = baseObj.GetComponent<Rigidbody>();
            rb.drag = 0.15f;
            rb.angularDrag = 0.15f;
            rb.constraints = RigidbodyConstraints.None;
            rb.isKinematic = false;

            rb.velocity = _knockbackVelocity;

            livingBase.enabled = false;
        }

        foreach (ConnectorInfo ci in connectors) {
            if (ci == null || ci.connector == null) continue;
            Rigidbody rb = ci.connector.GetComponent<Rigidbody>();
            // Connectors get a third of the base velocity, so (7,13,0) becomes about (2.31, 4.29,
            // 0); the loop above gave each of them a rigidbody.
            rb.velocity = _knockbackVelocity * 0.33f;
            rb.drag = rb.angularDrag = 0.15f;
        }
    }

    /// <summary>
    /// A body part and, optionally, the transform that carries its spring joint.
    /// </summary>
    [System.Serializable]
    public class ConnectorInfo {
        public GameObject connector;
        public Transform connectsTo;
    }
}
