/*
 * Stationary enemy that fires one spinning projectile from each shoot point. While it sees the
 * target, OnSeePlayer sets the "Attack" animator trigger and resets a cooldown, so attacks come at
 * most once per timeBetweenShots. Shoot spawns the projectiles and plays the spit sound.
 */
using UnityEngine;

public class AI4WayShroom : AI
{
    [Header("Configuration")]
    public GameObject projectile;
    public float projectileSpeed;
    public float timeBetweenShots;
    public AudioClip spitSound;

    public Transform[] shootPositions;
    private Collider coll;
    private float shootTimer;

    public override void Start()
    {
        base.Start();
        coll = GetComponent<Collider>();
        // The first attack can come 1.5 s after Start, at the next recognition check that sees the
        // target.
        shootTimer = 1.5f;
    }

    private void Shoot()
    {
        foreach (var pos in shootPositions)
        {
            var gj = GameHandler.instance.FireProjectile(pos, pos.forward, projectile, pos.transform.position, new Collider[] { coll }, projectileSpeed);
            // The same fixed torque of 45 on every axis makes every projectile spin the same way.
            gj.GetComponent<Rigidbody>().AddTorque(45, 45, 45);
        }

        if (spitSound != null)
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, spitSound, 2);
    }

    public override void Update()
    {
        base.Update();
        shootTimer -= Time.deltaTime;
    }

    public override void OnSeePlayer()
    {
        // OnSeePlayer only runs on recognition checks, so the actual attack rate is also limited
        // by the check interval.
        if (shootTimer <= 0)
        {
            //attack
            animo.SetTrigger("Attack");
            shootTimer = timeBetweenShots;
        }
    }

    public override void OnLoosePlayer()
    {
    }
}
