/*
 * Flying enemy that, once it sees the player, winds up for timeToChargeUp seconds and then
 * launches itself at the headset by setting its rigidbody velocity. A coroutine guarded by
 * _chargingUp keeps only one charge running; 1.5 s after a launch the guard and the sound flag are
 * cleared so another charge can start. Losing the player stops the body. Update turns it toward
 * the headset, and with ceiling safety on it pushes the body back below 1.5 m.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIChargeFlyToPlayer : AI
{
    public enum FORWARD_MODE
    {
        FORWARD_AXIS,
        DIR_TO_PLAYER
    }

    [Header("Configuration")]
    public float chargeSpeed = 3f;
    public float timeToChargeUp;

    public AudioClip chargeSound;
    public AudioClip letGoSound;

    public FORWARD_MODE forwardMode;

    private bool _playedSound;
    bool _chargingUp;

    public override void OnLoosePlayer()
    {
        rigidb.velocity = Vector3.zero;
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);
    }
    public override void OnSeePlayer()
    {
        // Repeated OnSeePlayer calls during a charge do nothing, because the flag stays true until
        // the coroutine ends.
        if (!_chargingUp)
        {
            _chargingUp = true;
            StartCoroutine(ChargeRoutine());
        }
        if (!_playedSound)
        {
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, chargeSound, 10, 18);
            _playedSound = true;
        }
    }

    IEnumerator ChargeRoutine()
    {
        float _timer = 0f;
        // Counts frame time. When timeToChargeUp is 0 the loop is skipped and the launch happens
        // on the coroutine's first step.
        while (_timer < timeToChargeUp)
        {
            _timer += Time.deltaTime;
            yield return null;
        }
        AudioManager.instance.PlayOneShotAt(transform.position, 0.9f, 0.9f, 1.1f, letGoSound, 1, 20);
        // Aim is fixed at the moment of launch, and the resulting speed equals chargeSpeed.
        rigidb.velocity = (GameHandler.instance.playerHeadset.position - transform.position).normalized * chargeSpeed;
        yield return new WaitForSeconds(1.5f);
        _chargingUp = false;
        _playedSound = false;
    }

    public override void Update()
    {
        base.Update();
        if (hasSeenTarget && !IsStunned())
            transform.rotation = SmoothLookXYZ(GameHandler.instance.playerHeadset.position - transform.position, Vector3.up, 8f);
        // Above 1.5 m, any upward velocity is replaced with -0.15 and the body is also moved down
        // 1 unit per second, about 0.016 per frame at 60 fps.
        if (Settings.ceilingSafety && transform.position.y > 1.5f)
        {
            if (rigidb.velocity.y > 0f)
                rigidb.velocity = new Vector3(rigidb.velocity.x, -0.15f, rigidb.velocity.z);
            transform.position += Vector3.down * Time.deltaTime;
        }
    }
}
