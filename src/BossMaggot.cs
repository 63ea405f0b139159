/*
 * Boss that cycles between burrowing and attacking. After it is enabled, it waits, fires a burst
 * of spit bullets, then digs down and is invincible while underground. It resurfaces at a random
 * dig position far enough from the player, sometimes spawns a minion, and attacks again. Each
 * coroutine starts the next one, so a single chain runs at a time, and any hit stops all
 * coroutines and starts digging down at once. Update keeps the boss facing the player around the y
 * axis only.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossMaggot : EnemyBase
{
    [Header("Boss Maggot")]
    public Transform[] digUpPositions;
    public ParticleSystem digParticles;
    public Animator bossAnimator;
    public float minDistanceFromPlayerOnDigUp;

    public GameObject maggotMinionToSpawn;
    public GameObject bulletToSpit;
    public Transform spitPos;

    /// <summary>
    /// Holds the current minion; while it still exists, no further minion is spawned.
    /// </summary>
    GameObject spawnedMaggot;

    int phase;

    Collider coll;

    public void OnEnable()
    {
        // Calls Start directly, so the setup in Start reruns every time the object is enabled.
        this.Start();
        coll = GetComponent<Collider>();
        StartCoroutine(StartOfFight());


    }

    IEnumerator StartOfFight()
    {
        yield return new WaitForSeconds(2);
        StartCoroutine(AttackPlayer());
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        if (GameHandler.instance.playerLiving) {
            transform.LookAt(GameHandler.instance.playerLiving.transform);
            // rotation only on y axis
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }

    }

    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);
        // Cancels whichever attack or dig step is running, so a hit always sends the boss
        // underground.
        StopAllCoroutines();
        StartCoroutine(DigDown());
    }

    IEnumerator SpawnMaggots()
    {
        yield return new WaitForSeconds(1); // wait because spawn animation
        spawnedMaggot = Instantiate(maggotMinionToSpawn, this.transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity);
        // The minion spawns 0.3 units above the boss, and collisions between their colliders are
        // ignored.
        Physics.IgnoreCollision(coll, spawnedMaggot.GetComponent<Collider>());
        spawnedMaggot.GetComponent<AIWalkToEnemy>().SetAlwaysAttackTarget();
    }

    IEnumerator AttackPlayer()
    {
        yield return new WaitForSeconds(2);
        // Eight shots about 0.4 seconds apart, so a burst lasts roughly 3.2 seconds, with two
        // seconds of waiting before and after it.
        for(int amountToFire = 8; amountToFire > 0; amountToFire--)
        {
            yield return new WaitForSeconds(0.2f);
            bossAnimator.SetTrigger("Attack");
            yield return new WaitForSeconds(0.2f);
            GameObject tmpBullet = Instantiate(bulletToSpit, spitPos.position, Quaternion.identity);
            Physics.IgnoreCollision(coll, tmpBullet.GetComponent<Collider>());
            // Forward speed 4, plus a random spread of up to 0.5 on each axis.
            tmpBullet.GetComponent<Rigidbody>().velocity = this.transform.forward * 4 + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
            tmpBullet.GetComponent<Rigidbody>().AddTorque(30, 30, 30);
        }
        yield return new WaitForSeconds(2);
        StartCoroutine(DigDown());
    }

    IEnumerator DigDown()
    {
        digParticles.Play();
        invincible = true;
        yield return new WaitForSeconds(0.1f);
        bossAnimator.SetTrigger("DigDown");
        yield return new WaitForSeconds(0.5f);
        digParticles.Stop();
        StartCoroutine(DigUp());
    }

    IEnumerator DigUp()
    {
        yield return new WaitForSeconds(2);

        // find a position that is away from player
        bool hasFoundDigUp = false;
        Vector3 tmpPos = Vector3.zero; 
        // Tries one random position per frame until one is farther than
        // minDistanceFromPlayerOnDigUp from the headset.
        while (!hasFoundDigUp)
        {
            tmpPos = GetRandomDigUpPos();
            hasFoundDigUp = Vector3.Distance(GameHandler.instance.playerHeadset.transform.position, tmpPos) > minDistanceFromPlayerOnDigUp;
            yield return null;
        }
        transform.position = tmpPos;


        digParticles.Play();
        yield return new WaitForSeconds(0.2f);
        bossAnimator.SetTrigger("DigUp");
        yield return new WaitForSeconds(0.5f);
        digParticles.Stop();

        invincible = false;

        // About a 20% chance, and only when no minion is alive; the next attack is then delayed by
        // two seconds.
        if (Random.Range(0f, 1f) > 0.8f && spawnedMaggot == null)
        {
            StartCoroutine(SpawnMaggots());
            yield return new WaitForSeconds(2);
        }
            
        StartCoroutine(AttackPlayer());
    }

    Vector3 GetRandomDigUpPos()
    {
        return digUpPositions[Random.Range(0, digUpPositions.Length)].position;
    }


}
