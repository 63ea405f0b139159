/*
 * Runs one status effect, poison or fire, at a time on a LivingBase. ApplyEffect starts it with a
 * particle object and a duration, Update deals its damage every effectHitInterval until the
 * duration ends, and StopParticles, invoked once the duration is over, clears the active effect so
 * another can be applied.
 */
using System.Linq;
using UnityEngine;

public class EffectHandler : MonoBehaviour
{
    [Header("Effect Settings")]
    public float effectHitInterval = 0.75f;

    public ATTACKTYPE[] immuneToAttacks;

    private LivingBase _lb;
    private float _effectDmg;
    private float _effectDurationTimer;
    private float _effectHitTimer;
    private GameObject _effectGO;

    private ATTACKTYPE _effectActive = ATTACKTYPE.UNDEFINED;

    void Start()
    {
        _effectHitTimer = effectHitInterval;
        _lb = GetComponent<LivingBase>();
    }

    //called by attackhandler:
    public void ApplyEffect(ATTACKTYPE _effect, int _dmg, float _time = 4.0f)
    {
        bool isPlayer = _lb is PlayerLiving;

        //already immune?
        if (_lb.invincible || _lb.RealHealth <= 0)
        {
            return;
        }

        if (isPlayer)
        {
            _dmg = 1; //only deal 1 dmg if player is on fire or poisoned
        }


        // A second effect is ignored while one is active, even when it is of another type.
        if (immuneToAttacks.Contains(_effect) || _effectActive != ATTACKTYPE.UNDEFINED)
        {
            return;
        }

        //all good applying:
        _effectActive = _effect;
        _effectDmg = _dmg;
        _effectGO = null; //the last effect's object may still be fading out

        /* EFFECT SPECIFICS */
        //SELECT TYPE OF EFFECT:

        if (_effect == ATTACKTYPE.POISON)
        { //POISON
            _effectGO = Instantiate(GameHandler.instance.livingPoisonEffect, transform, true);

            if (isPlayer)
            {
                GameHandler.instance.playerStatsUI.statusPoison.ActivateEffect(_time);
            }
        }
        else if (_effect == ATTACKTYPE.FIRE)
        { //FIRE
            _effectGO = Instantiate(GameHandler.instance.livingFireEffect, transform, true);

            if (isPlayer)
            {
                GameHandler.instance.playerStatsUI.statusBurning.ActivateEffect(_time);
            }
        }


        // Attack types other than poison or fire apply nothing and leave no effect active.
        if (_effectGO == null) //no effect has been matched
        {
            _effectActive = ATTACKTYPE.UNDEFINED;
            return;
        }

        _effectDurationTimer = _time;
        RemoveEffectSafely(_time);

        // The effect object was parented keeping its world pose, so this moves it onto this
        // object's origin.
        _effectGO.transform.localPosition = Vector3.zero;
    }

    void StopParticles()
    {
        _effectGO.GetComponent<ParticleSystem>().Stop();

        var light = _effectGO.GetComponent<Light>();
        if (light != null)
        {
            light.enabled = false; //disable the light
        }

        _effectActive = ATTACKTYPE.UNDEFINED;
    }

    void RemoveEffectSafely(float _time)
    {
        // The effect object outlives StopParticles by two seconds so that particles already
        // emitted can finish; example: a 4-second effect stops emitting at 4 s and is destroyed at
        // 6 s.
        Invoke("StopParticles", _time);
        Destroy(_effectGO, _time + 2.0f);
    }

    void Update()
    {
        if (_lb.RealHealth < 0)
        {
            return;
        }

        _effectDurationTimer -= Time.deltaTime;
        _effectHitTimer -= Time.deltaTime;

        // The hit timer keeps running between effects, so a new effect can deal its first hit on
        // the next frame and then one every effectHitInterval; example: 4 seconds at 0.75 gives
        // five or six hits.
        if (_effectHitTimer <= 0 && _effectDurationTimer > 0)
        {
            _effectHitTimer = effectHitInterval;

            //Do effect dmg
            DoEffectHit(_effectDmg, _effectActive);

            HitEventInfos info = new HitEventInfos(gameObject, _effectActive);
            // The hit event is raised after the damage is applied, with the damage rounded to a
            // whole number.
            _lb.InvokeHitEvent(info, Mathf.RoundToInt(_effectDmg));
        }
    }

    public void DoEffectHit(float dmg, ATTACKTYPE effect)
    {
        if (_lb.RealHealth < 0)
        {
            return;
        }

        //apply to the living:
        _lb.RemoveHealth(Mathf.RoundToInt(dmg));

        if (_lb.showHitSplashs)
        {
            GameHandler.instance.SpawnHit(Mathf.RoundToInt(dmg), transform.position + _lb.hitSplashOffset, effect, false);
        }

        // The _killed flag keeps OnDeath from being called a second time.
        if (_lb.RealHealth <= 0 && !_lb._killed)
        {
            _lb._killed = true;
            _lb.OnDeath(gameObject);
        }
    }
}
