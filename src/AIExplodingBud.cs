/*
 * Holds a set of child projectiles inert until its LivingBase dies. On death it detaches each
 * projectile, turns on its bullet script, collider and particles, and sends it along its own
 * forward axis at 7 units per second. Start must run before death for the subscription to exist.
 */
using UnityEngine;

public class AIExplodingBud : MonoBehaviour
{
    [Header("Configuration")]
    public GameObject[] projectiles;
    public LivingBase living;
    public Collider mainColliderOfLiving;
    public AudioClip shootSound;


    void Start()
    {
        living.DeathEvent += Living_DeathEvent;
        foreach (var go in projectiles)
        {
            // Particles and bullet scripts start disabled, so the attached projectiles are only
            // decoration until release.
            go.GetComponent<ParticleSystem>().Stop();
            go.GetComponent<BulletBase>().enabled = false;
        }
    }

    private void Living_DeathEvent()
    {
        foreach (var go in projectiles)
        {
            // Unparenting lets each projectile move on its own and not be destroyed along with the
            // bud.
            go.transform.parent = null;
            go.GetComponent<BulletBase>().enabled = true;
            Collider coll = go.GetComponent<Collider>();
            coll.enabled = true;
            Rigidbody rb = go.GetComponent<Rigidbody>();

            // Stops the released projectiles from colliding with the bud's main collider.
            Physics.IgnoreCollision(mainColliderOfLiving, coll);

            rb.isKinematic = false;
            rb.velocity = go.transform.forward * 7f;
            go.GetComponent<ParticleSystem>().Play();
            // The sound plays once per projectile, each time at the bud's position.
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, shootSound, 1);
        }
    }
}
