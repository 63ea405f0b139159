/*
 * Bat enemy that falls under gravity and turns off its collision sphere when it dies, and dies
 * right after damaging the player by touch.
 */
using UnityEngine;

public class EnemyBat : EnemyBase
{
    [Header("Bat Specific")]
    public Collider collisionSphere;

    public override void OnDeath(GameObject source) {
        rigidb.useGravity = true;
        collisionSphere.enabled = false;
        base.OnDeath(source);
    }

    public override void OnHitPlayer(PlayerLiving p) {
        base.OnHitPlayer(p);
        OnDeath(null);
    }
}
