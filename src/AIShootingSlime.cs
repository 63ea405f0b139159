/*
 * Spits a projectile along its forward direction after a set number of jumps, counted from
 * AIJumpToEnemy's JumpEvent; without that component it never shoots.
 */
using UnityEngine;

public class AIShootingSlime : MonoBehaviour
{
    [Header("Configuration")]
    public GameObject bulletToShoot;

    public Transform shootPos;
    public float projectileSpeed;
    public float projectileDistance;
    public int jumpsBetweenNextShoot = 1;
    public float timeAfterJumpToShoot = 0.25f;

    public AudioClip shootSound;

    private int _jumps;
    private Collider _collToIgnore;
    private Animator _animo;

    private void Start()
    {
        var jumpSpecific = GetComponent<AIJumpToEnemy>();
        if (jumpSpecific)
        {
            jumpSpecific.JumpEvent += _jump_JumpEvent;
        }

        _collToIgnore = GetComponent<Collider>();

        _animo = GetComponent<Animator>();
    }

    private void _jump_JumpEvent()
    {
        _jumps++;

        // Example: with jumpsBetweenNextShoot 1 the count reaches 2 on the second jump, so it
        // spits on every second jump.
        if (_jumps > jumpsBetweenNextShoot)
        {
            _jumps = 0;

            _animo.SetTrigger("spit");
            // The spit trigger plays first and the shot follows timeAfterJumpToShoot seconds
            // later, ignoring the slime's own collider.
            Invoke("ShootProjectile", timeAfterJumpToShoot);
        }
    }

    private void ShootProjectile()
    {
        GameHandler.instance.FireProjectile(transform, transform.forward, bulletToShoot, shootPos.position, new Collider[] { _collToIgnore }, projectileSpeed, shootSound, projectileDistance);
    }
}
