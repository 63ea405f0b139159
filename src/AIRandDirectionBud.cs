/*
 * A stationary bud that, once it has seen its target, fires a ring of projectiles every
 * shootInterval seconds. Each ShootRoutine spawns the ring frozen and tiny, grows it over
 * timeToGrow, waits timeBetweenSpawnAndShoot and launches each projectile outward, optionally one
 * at a time. _projectiles holds the spawned projectiles not yet launched across all running
 * volleys, so the death handler can kill those still held. The projectile prefab needs a Collider,
 * a Rigidbody and a LivingBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIRandDirectionBud : AI
{
    [Header("Configuration")]
    public int amountToShoot;
    public float unitCircleRadius = 1;
    public float shootInterval;
    public float timeBetweenSpawnAndShoot = 1.5f;
    public float timeToGrow = 0.5f;
    public GameObject shootProjectile;
    public float shootSpeed = 4.0f;
    public Vector3 shootOffset;
    public float delayBetweenSingleProjectileShoot;
    public bool doAnimation;
    public ParticleSystem shootParticles;
    public ParticleSystem chargeParticles;

    [Header("Audio")]
    public AudioClip growSound;
    public AudioClip shootSound;

    private float _shootTimer;
    private Collider _thisColl;
    private RotateWhenIdle _rotWhenIdle;
    private LivingBase _living;

    private List<GameObject> _projectiles;
    public override void Update()
    {
        base.Update();

        if (hasSeenTarget)
        {
            _shootTimer += Time.deltaTime;
            // The timer keeps counting while a volley is in progress, so a shootInterval shorter
            // than the routine makes volleys overlap; each keeps its own list.
            if (_shootTimer >= shootInterval)
            {
                _shootTimer = 0;

                StartCoroutine(ShootRoutine());
            }
        }
    }

    private IEnumerator ShootRoutine()
    {
        float _scale = 0.01f;
        var _volley = new List<GameObject>();

        //spawn it:
        for (int i = 0; i < amountToShoot; i++)
        {
            // Points are spaced evenly by angle; example: amountToShoot 4 and radius 1 give
            // (0,0,1), (1,0,0), (0,0,-1) and (-1,0,0) around the bud, in world axes.
            var spawnPoint = new Vector3(Mathf.Sin((Mathf.PI * 2.0f / amountToShoot) * i), 0, Mathf.Cos((Mathf.PI * 2.0f / amountToShoot) * i)) * unitCircleRadius;
            //spawn it
            var proj = Instantiate(shootProjectile, spawnPoint + transform.position + shootOffset, Quaternion.LookRotation(spawnPoint, transform.up));
            // Each projectile faces away from the centre, ignores the bud's collider and is frozen
            // in place until launch.
            Physics.IgnoreCollision(_thisColl, proj.GetComponent<Collider>());
            proj.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
            proj.transform.localScale = Vector3.one * _scale;
            _projectiles.Add(proj);
            _volley.Add(proj);
        }

        // Projectiles of the same volley ignore one another, so the tight ring does not collide
        // with itself.
        foreach (var projA in _volley)
        {
            var collA = projA.GetComponent<Collider>();
            foreach (var projB in _volley)
            {
                if (projA != projB)
                {
                    Physics.IgnoreCollision(collA, projB.GetComponent<Collider>());
                }
            }
        }

        // Idle rotation is paused while the ring grows and aims, and restored just before launch.
        if (_rotWhenIdle)
        {
            _rotWhenIdle.enabled = false;
        }

        AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, growSound, 1, 12);

        while (_scale < 1)
        {
            // Scale rises from 0.01 to 1 over timeToGrow seconds; the last step is clamped to 1.
            _scale = Mathf.Min(_scale + Time.deltaTime / timeToGrow, 1);

            foreach (var proj in _volley)
            {
                // A held projectile that hit something is already gone.
                if (proj != null)
                    proj.transform.localScale = Vector3.one * _scale;
            }

            if (doAnimation)
            {
                // At full growth the bud's own scale reaches 0.5.
                transform.localScale = Vector3.one * (1-_scale * 0.5f);
            }
            yield return null;
        }
        _scale = 1;
        chargeParticles.Stop();
        //wait if its aiming
        yield return new WaitForSeconds(timeBetweenSpawnAndShoot);

        if (_rotWhenIdle)
        {
            _rotWhenIdle.enabled = true;
        }
        shootParticles.Play();

        // Without a per-projectile delay one shot sound covers the whole volley; otherwise each
        // launch plays its own sound and then waits.
        if (delayBetweenSingleProjectileShoot <= 0)
        {
            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, shootSound, 1, 12);
        }

        foreach (var proj in _volley)
        {
            if (proj == null)
                continue;
            var rig = proj.GetComponent<Rigidbody>();
            rig.constraints = RigidbodyConstraints.None;
            rig.velocity = proj.transform.forward * shootSpeed;
            
            if (delayBetweenSingleProjectileShoot > 0)
            {
                AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, shootSound, 1, 12);
                yield return new WaitForSeconds(delayBetweenSingleProjectileShoot);
            }
        }

        // Removed after launch so that death only kills projectiles that are still held in the
        // ring.
        _projectiles.RemoveAll(_volley.Contains);

        // Charge particles resume a quarter second after the volley, having stopped when the ring
        // reached full size.
        yield return new WaitForSeconds(0.25f);

        chargeParticles.Play();
    }

    public override void Start()
    {
        base.Start();

        // Example: with shootInterval 5 the first volley starts 1 second after the target is seen.
        _shootTimer = shootInterval * 0.8f; //set it to 0.8 of the interval for a faster first time spawn

        _thisColl = GetComponent<Collider>();
        _rotWhenIdle = GetComponent<RotateWhenIdle>();
        _living = GetComponent<LivingBase>();

        _projectiles = new List<GameObject>();

        _living.DeathEvent += _living_DeathEvent;
    }

    private void _living_DeathEvent()
    {
        foreach (var proj in _projectiles)
        {
            if (proj != null)
            {
                // Held projectiles die through their own LivingBase.
                proj.GetComponent<LivingBase>().OnDeath(null);
            }
        }
    }

    /// <summary>
    /// Empty overrides, so seeing or losing the player runs none of the base reactions.
    /// </summary>
    public override void OnLoosePlayer()
    {
    }

    public override void OnSeePlayer()
    {
    }
}
