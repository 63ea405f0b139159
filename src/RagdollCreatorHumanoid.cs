/*
 * Switches a humanoid from animation to physics when its LivingBase fires DeathEvent. It disables
 * the animator, any FullBodyBipedIK and the listed behaviours, then destroys the listed colliders
 * and rigidbodies. It can also move the whole hierarchy to the OnlyStaticAndGround layer, then
 * makes every child rigidbody non-kinematic and pushes the rbsToKnockback bodies away from the
 * player.
 */
using RootMotion.FinalIK;
using UnityEngine;

[RequireComponent(typeof(LivingBase))]
public class RagdollCreatorHumanoid : MonoBehaviour {
    [Header("Configuration")]
    public Animator animatorToDisable;

    public MonoBehaviour[] behavioursToDisable;

    public Rigidbody[] rigidbodiesToRemove;
    public Collider[] collidersToRemove;
    public Rigidbody[] rbsToKnockback;

    public float knockbackStrength = 8f;
    public bool setOnOnlyStaticAndGroundLayer = true;

    private void Start() {
        GetComponent<LivingBase>().DeathEvent += RagdollCreatorHumanoid_DeathEvent;
    }

    private void RagdollCreatorHumanoid_DeathEvent() {
        CreateRagdoll();
    }

    public void CreateRagdoll() {
        animatorToDisable.enabled = false;

        FullBodyBipedIK fbbIK = GetComponent<FullBodyBipedIK>();
        if (fbbIK != null) {
            fbbIK.enabled = false;
        }

        foreach (MonoBehaviour m in behavioursToDisable) {
            m.enabled = false;
        }
        foreach (Collider c in collidersToRemove) {
            // Destroy takes effect at the end of the frame, so bodies in rigidbodiesToRemove are
            // still found by GetComponentsInChildren below.
            Destroy(c);
        }
        foreach (Rigidbody rb in rigidbodiesToRemove) {
            Destroy(rb);
        }

        if (setOnOnlyStaticAndGroundLayer) {
            foreach (Transform t in transform.GetComponentsInChildren<Transform>()) {
                t.gameObject.layer = LayerMask.NameToLayer("OnlyStaticAndGround");
            }
        }

        foreach (Rigidbody rb in transform.GetComponentsInChildren<Rigidbody>()) {
            rb.isKinematic = false;
        }

        // Speed is random between 75% and 100% of knockbackStrength along the direction away from
        // the player, and y is replaced with a quarter of the strength; strength 8 gives a speed
        // of 6 to 8 and y = 2.
        Vector3 knockbackVec = (transform.position - GameHandler.instance.playerLiving.transform.position).normalized * Random.Range(knockbackStrength * 0.75f, knockbackStrength);
        knockbackVec.y = knockbackStrength * 0.25f;

        foreach (Rigidbody rb in rbsToKnockback) {
            rb.velocity = knockbackVec;
        }
    }
}
