/*
 * Enemy held near its spawn point that attacks repeatedly while it sees the player. Each attack
 * triggers "attack", waits attackDelay, grows a preview projectile at projectileParent, then swaps
 * it for three real projectiles fired at the player. doesRoutine stops attacks from overlapping
 * and adds a 1.5 s pause after each one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIGhost : AI
{
    [Header("Configuration")]
    public float attackDelay;
    public GameObject projectile;
    public Transform projectileParent;
    public float projectileSpeed;
    public AudioClip shootSound;

    private bool doesRoutine;

    private Vector3 spawnPos;

    public override void Start()
    {
        base.Start();
        // spawnPos is captured once. FixedUpdate pulls the body back toward it, so pushes are
        // undone gradually.
        spawnPos = transform.position;
    }

    public override void OnLoosePlayer()
    {
    }

    public override void OnSeePlayer()
    {
        if (!doesRoutine)
        {
            StartCoroutine(AttackRoutine());
            doesRoutine = true;
        }
    }

    public override void Update()
    {
        base.Update();
        if (hasSeenTarget)
            transform.rotation = SmoothLookY(GameHandler.instance.playerLiving.transform.position - transform.position, 8);
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, deltaTime is the fixed step. With a 0.02 s step, each step closes 4%
        // of the gap to the spawn point.
        rigidb.MovePosition(Vector3.Lerp(transform.position, spawnPos, Time.deltaTime * 2));
    }

    IEnumerator AttackRoutine()
    {
        animo.SetTrigger("attack");
        yield return new WaitForSeconds(attackDelay);

        //projectile

        float size = 0f;
        // The preview is parented to projectileParent, and setting localPosition to zero places it
        // at the parent's origin.
        GameObject proj = Instantiate(projectile, projectileParent, true);
        var rb = proj.GetComponent<Rigidbody>();


        proj.transform.localScale = Vector3.zero;
        proj.transform.localPosition = Vector3.zero;

        // Size grows by 2 per second, so the preview reaches full scale in about 0.5 s.
        while (size < 1f)
        {
            proj.transform.localScale = Vector3.one * size;
            size += Time.deltaTime * 2f;
            yield return null;
        }
        // Destroy takes effect at the end of the frame, so the preview's collider can still be
        // read on the next lines.
        Destroy(proj);
        var list = new List<Collider>();
        list.Add(proj.GetComponent<Collider>());
        // The preview's collider and all of the ghost's own colliders are collected into the array
        // passed to FireMultiProjectile.
        list.AddRange(GetComponentsInChildren<Collider>());
        // The arguments follow the same order as in the flying book: 3 projectiles with a
        // 10-degree spread value, aimed at the player.
        GameHandler.instance.FireMultiProjectile(3, 10f, transform, (GameHandler.instance.playerLiving.transform.position - transform.position).normalized, projectile, projectileParent.position, list.ToArray(), projectileSpeed, shootSound);

        yield return new WaitForSeconds(1.5f);
        doesRoutine = false;
    }
}
