/*
 * A plant boss that stays shrunk to near-zero scale and invincible until its trigger fires, then
 * grows to full size. It then loops between a spit attack carried out through its head object and
 * a potion-drop phase. Damage counted in OnHitEvent switches the loop to the potion phase and
 * makes the boss invincible until the leaves reopen. Update turns the boss around the y axis to
 * face the player while it can be hurt, and forces death once health reaches zero. Death opens the
 * floor exit and freezes the animators.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossKillerplant : EnemyBase
{
    [Header("Configuration")]
    public FloorCompleteHandler floorCompleteHandler;

    public Animator[] leafAnimators;
    public Animator animatorPlant;

    public GameObject projectileHoming;
    public Transform shootPos;

    public TriggerEnterActivator bossActivator;
    public GameObject upgradeTable;
    public BossKillerplantHead killerHead;

    public ParticleSystem leavesComingUpParticles;

    public Transform[] potionSpawnPositions;
    public GameObject potionToSpawn;

    MeshCollider _meshCollider;

    /// <summary>
    /// 0 selects the spit attack in BossRoutine and 1 selects the potion drop; OnHitEvent sets 1,
    /// and the routine sets it back to 0 after the drop.
    /// </summary>
    int _choice = 0;
    /// <summary>
    /// Damage taken since the last potion phase; it is reset to zero when the threshold is crossed.
    /// </summary>
    int _dmgReceived;

    bool _fightStarted;
    bool generated;
    bool _forceKilled;

    public override void Start()
    {
        base.Start();
        _meshCollider = GetComponent<MeshCollider>();

        bossActivator.Activated += BossActivator_Activated;

        // The head neither tracks the player nor runs its own logic until BossActivator_Activated
        // turns both back on.
        killerHead._lookAtPlayer.enabled = false;
        killerHead.enabled = false;
        transform.localScale = Vector3.one * 0.001f;

        OpenLeaves();
        invincible = true;
    }

    void BossActivator_Activated()
    {
        killerHead._lookAtPlayer.enabled = true;
        killerHead.enabled = true;
        invincible = false;

        StartCoroutine(BossRoutine());
    }

    [ContextMenu("OPEN Leaves")]
    public void OpenLeaves()
    {
        // This clears invincibility, so Start sets it again after calling it: the boss cannot be
        // hurt before activation.
        invincible = false;
        animatorPlant.SetBool("closed", false);
        foreach (var la in leafAnimators) {
            la.SetBool("open", true);
        }
    }

    [ContextMenu("CLOSE Leaves")]
    public void CloseLeaves()
    {
        animatorPlant.SetBool("closed", true);
        foreach (var la in leafAnimators) {
            la.SetBool("open", false);
        }
    }

    public void ShootHoming()
    {
        // Fires straight up from shootPos and passes the boss's own mesh collider in the collider
        // array.
        GameHandler.instance.FireProjectile(shootPos, Vector3.up, projectileHoming, shootPos.position, new Collider[] { _meshCollider }, 4f, null, -1f);
    }

    public override void OnDeath(GameObject source)
    {
        base.OnDeath(source);

        floorCompleteHandler.SetOpen(true);

        foreach (var la in leafAnimators) {
            // Disabling the animators leaves the leaves and the plant frozen in their current
            // pose.
            la.enabled = false;
        }
        animatorPlant.enabled = false;
    }

    public override void Update()
    {
        if (GameHandler.IN_MODDER)
            return;

        base.Update();

        if (!_fightStarted) {
            // Keeps the boss shrunk every frame until BossRoutine sets _fightStarted and takes
            // over the scaling.
            transform.localScale = Vector3.one * 0.001f;
        }

        // _forceKilled ensures this path calls OnDeath only once, even though health stays at or
        // below zero on later frames.
        if (RealHealth <= 0 && !_forceKilled) {
            invincible = false;
            OnDeath(gameObject);
            _forceKilled = true;
        }

        if (!invincible) {
            // Vector3.Angle is unsigned (0 to 180), so the yaw is turned negative when the player
            // is on the boss's positive-x side.
            float angle = Vector3.Angle(Vector3.forward, transform.position - GameHandler.instance.playerLiving.transform.position);
            if (GameHandler.instance.playerLiving.transform.position.x > transform.position.x)
                angle = -angle;
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
    }

    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);

        _dmgReceived += dmg;
        // The threshold is 30 damage times (new game plus level + 1), and never less than 30: at
        // level 2, 90 damage is needed to start the potion phase.
        if (_dmgReceived >= 30f * Mathf.Max(GameHandler.instance.playerLiving.newGamePlusLevel + 1, 1)) {
            _choice = 1;
            _dmgReceived = 0;
            // Stays invincible until OpenLeaves, at the end of the potion phase, clears the flag.
            invincible = true;
            leavesComingUpParticles.Play();
        }
    }

    public IEnumerator BossRoutine()
    {
        _fightStarted = true;

        OpenLeaves();
        invincible = false;

        float _scale = 0.001f;
        // The scale grows by Time.deltaTime each frame, so the boss reaches full size in about one
        // second and is then snapped to exactly 1.
        while (_scale < 1f) {
            _scale += Time.deltaTime;
            transform.localScale = Vector3.one * _scale;
            yield return null;
        }

        transform.localScale = Vector3.one;

        yield return new WaitForSeconds(2);

        // _choice is only checked between full cycles, so a switch to the potion phase during a
        // spit waits until that whole 5.5 second sequence has finished.
        while (RealHealth > 0) {
            if (_choice == 0) {
                //spit it at the player = attack form
                killerHead.SetSpitting(0);
                yield return new WaitForSeconds(1);
                // Stage 0 has already fixed the aim point; stage 1 starts the spray, and stage 2
                // stops it two seconds later.
                killerHead.SetSpitting(1);
                yield return new WaitForSeconds(2);
                killerHead.SetSpitting(2);
                yield return new WaitForSeconds(2.5f);
            } else if (_choice == 1) {
                //potion drop = special form
                //close leaves
                yield return new WaitForSeconds(0.5f);
                CloseLeaves();
                yield return new WaitForSeconds(0.5f);
                leavesComingUpParticles.Stop();
                yield return new WaitForSeconds(0.5f);
                // Drops one potion per spawn position, half a second apart, each with a random
                // spin of up to 10 on each axis.
                foreach (Transform t in potionSpawnPositions) {
                    GameObject potion = Instantiate(potionToSpawn, t.position, Quaternion.identity);
                    potion.GetComponent<Rigidbody>().angularVelocity = Util.RandVector(-10, 10, -10, 10, -10, 10);
                    yield return new WaitForSeconds(0.5f);
                }
                //open leaves
                yield return new WaitForSeconds(0.5f);
                OpenLeaves();
                yield return new WaitForSeconds(1);
                _choice = 0;
            }
        }
        yield break;
    }
}
