/*
 * Mimic enemy that starts dormant, with its animator paused, no sideways movement or rotation, and
 * no touch damage, until the first hit wakes it.
 */
using UnityEngine;

public class EnemyMimic : EnemyBase {
    private bool _opened;

    private Rigidbody _rb;

    public override void Start() {
        base.Start();

        animo.speed = 0f;
        animo.playbackTime = 0f;
        _rb = GetComponent<Rigidbody>();
        _rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        touchDamage = 0;
    }

    public override void OnHitEvent(GameObject source, int dmg) {
        base.OnHitEvent(source, dmg);
        // The first hit sets 1 touch damage, frees movement except X and Z tilt, and resumes the
        // animator; _opened stops later hits from repeating this.
        if (!_opened) {
            _opened = true;
            touchDamage = 1;
            _rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            animo.speed = 1f;
        }
    }
}
