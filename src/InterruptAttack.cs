/*
 * Sets the animator's interruptAttack trigger when colliderToCheck touches anything on the Static
 * layer.
 */
using UnityEngine;

public class InterruptAttack : MonoBehaviour {
    public Collider colliderToCheck;

    private Animator animo;

    private void Start() {
        animo = GetComponent<Animator>();
    }


    private void OnCollisionEnter(Collision collision) {
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Static")) {
            // Other colliders on the same body report here too, so contacts are filtered to
            // colliderToCheck and the trigger is set at most once per collision.
            foreach (ContactPoint contact in collision.contacts) {
                if (contact.thisCollider == colliderToCheck) {
                    animo.SetTrigger("interruptAttack");
                    break;
                }
            }
        }
    }
}
