/*
 * Head of the plant boss. FixedUpdate keeps it on a followed transform, and SetSpitting drives it
 * in three stages. Stage 0 fixes a look target at the player's headset position; stage 1 starts
 * the spray, the sound and a repeating projectile coroutine; stage 2 stops these and removes the
 * target. The stages must come in order, because stage 2 destroys the object that stage 0 creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossKillerplantHead : MonoBehaviour
{
    public Transform positionToFollow;
    public Transform shootPos;

    public ParticleSystem spitParticles;
    public GameObject spitDamageObject;

    public AudioClip soundSpitting;

    [HideInInspector]
    public LookAtPlayer _lookAtPlayer;

    Transform _keepHeadPos;

    void Awake()
    {
        _lookAtPlayer = GetComponent<LookAtPlayer>();
    }

    void FixedUpdate()
    {
        if (positionToFollow) {
            transform.position = positionToFollow.position;
        }
    }

    public void SetSpitting(int stage)
    {
        if (stage == 0) {
            //Record player Pos
            _keepHeadPos = new GameObject().transform;
            _keepHeadPos.transform.position = GameHandler.instance.playerHeadset.position;
            _lookAtPlayer.customTarget = _keepHeadPos;
        } else if (stage == 1) {
            spitParticles.Play(); //spray particles
            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, soundSpitting, 3, 12, false);
            StartCoroutine(SpawnPoisonSpitProjectiles());
        } else if (stage == 2) {
            spitParticles.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            Destroy(_keepHeadPos.gameObject);
            // Ends the endless projectile loop that stage 1 started.
            StopAllCoroutines();
        }
    }

    IEnumerator SpawnPoisonSpitProjectiles()
    {
        while (true) {
            //Spawn some damaging boxes
            Rigidbody b = Instantiate(spitDamageObject, shootPos.position, Quaternion.identity).GetComponent<Rigidbody>();
            // Each projectile flies at a random speed between 6 and 8 along the head's current
            // forward direction, one every 0.6 seconds.
            b.velocity = transform.forward * Random.Range(6f, 8f); //Shoot towards player
            Destroy(b.gameObject, 5f); //Clean up
            yield return new WaitForSeconds(0.6f);
        }
    }

}
