using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class for enemies that implements the LivingBase class to handle enemy life events.
/// Contains infos about damage and spawn rates.
/// Handles hit-effects if no "OnHit"-related methods are overriden in child class. This handles flashing colors over all enemy meshrenderers
/// Also implements basic hit reaction animations if no value/direction is given
/// </summary>
public class EnemyBase : LivingBase
{
    public enum HIT_FLASH_TYPE { DEFAULT_RED, GHOSTLY, NONE }

    [Header("Enemy Infos")]
    [Range(0, 1)]
    public float knockbackResistance;
    public int touchDamage;
    public bool killOnPlayerTouch;

    [Header("Spawn Infos")]
    [Range(0f,1f)]
    public float spawnProbability = 1f; //how high the chance is to activate the current enemy (1f = always, 0.5f = ~50% of time)
    public Vector3 spawnOffset = Vector3.up;
    public float knockbackYForce = 4f;

    [Header("Basic Animation")]
    public HIT_FLASH_TYPE hitFlashType;
    public string triggerHit;
    public string triggerHitLeft;
    public string triggerHitRight;
    public string movespeed;
    public bool rotateOnHitToHitPosition;

    public Animator animo;



    private MeshRenderer[] rendis;

    public override void Start()
    {
        base.Start();
        // Registration must come after base.Start so the GameHandler sees an initialized living
        // entity.
        GameHandler.instance.RegisterEnemy(this);               //Register at GameHandler for all enemies so that it can handle new game+ stuff
        if (GameHandler.instance.playerLiving != null) {
            switch (GameHandler.instance.playerLiving.newGamePlusLevel) {
                case 1:     //New game+
                    // Scaling happens once, at Start, and compounds on whatever maxHealth the
                    // inspector set; e.g. 40 at level 1 becomes RoundToInt(70.0) = 70. Levels
                    // outside 1 to 4 leave health unchanged.
                    health = maxHealth = Mathf.RoundToInt(maxHealth * 1.75f);
                    break;
                case 2:     //New game+ with cat powerup #1
                    health = maxHealth = Mathf.RoundToInt(maxHealth * 2.0f);
                    break;
                case 3:     //New game+ with cat powerup #2
                    health = maxHealth = Mathf.RoundToInt(maxHealth * 2.5f);
                    break;
                case 4:     //New game+ with cat powerup #3
                    health = maxHealth = Mathf.RoundToInt(maxHealth * 3.0f);
                    break;
            }
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        GameHandler.instance.UnregisterEnemy(this);               //Unregister at GameHandler
    }

    void OnEnable() {
        if (!animo) {
            animo = GetComponent<Animator>();
        }
        if (animo) {
            // A random normalized start time in layer 0 keeps several copies of the same enemy
            // from animating in lockstep.
            animo.Play(0, -1, Random.value); //offest animators
        }
        AddAllMeshRenderers();

        // Removed first, so a disable/enable cycle does not add a second handler.
        HitEvent -= EnemyBase_HitEvent;
        HitEvent += EnemyBase_HitEvent;
    }



    /// <summary>
    /// Flash and hit animation run on every hit event; only sword, shield and undefined attacks
    /// trigger the animation.
    /// </summary>
    private void EnemyBase_HitEvent(HitEventInfos infos, int dmg) {
        if (hitFlashType == HIT_FLASH_TYPE.DEFAULT_RED) {
            StartCoroutine(HandleHitFlashRed());
        } else if (hitFlashType == HIT_FLASH_TYPE.GHOSTLY) {
            StartCoroutine(HandleHitFlashGhostly());
        }

        if (infos.attacktype == ATTACKTYPE.SWORD || infos.attacktype == ATTACKTYPE.UNDEFINED || infos.attacktype == ATTACKTYPE.SHIELD) {
            HandleHitAnimation(infos);
        }
    }

    public override void Update()
    {
        base.Update();

    }

    private void FixedUpdate() {
        // An empty movespeed name disables the speed parameter update; rigidbody speed is fed
        // every physics step.
        if (animo && movespeed.Length > 0 && rigidb) {
            animo.SetFloat(movespeed, rigidb.velocity.magnitude);
        }
    }

    public void UpdateAnimatorPosition() {
        // Moves the parent to this object's world position, so the parent must exist.
        transform.parent.position = transform.position;
    }

    private IEnumerator HandleHitFlashGhostly() {
        // The HDR values above 1 make the emission glow; the fade ends on a near-white emission
        // rather than none.
        Color _colDefault = new Color(1.3f, 1.3f,1.3f);
        Color _colRed = new Color(1.825f, 0f, 0f);
        float _time = 1f;

        foreach (MeshRenderer rendi in rendis) {
            if (rendi == null) continue;
            rendi.material.EnableKeyword("_EMISSION");
            rendi.material.SetColor("_EmissionColor", _colRed);
        }

        yield return new WaitForSeconds(0.11f);

        // _time drops by twice the frame time, so the fade to the default colour takes about 0.5
        // seconds after the 0.11 second hold.
        while (_time > 0) {
            _time -= Time.deltaTime * 2f;
            foreach (MeshRenderer rendi in rendis) {
                if (rendi == null) continue;
                rendi.material.SetColor("_EmissionColor", Color.Lerp(_colRed, _colDefault, 1 - _time));
            }
            yield return null;
        }
    }


    private IEnumerator HandleHitFlashRed() {
        float col = 1f;
        foreach (MeshRenderer rendi in rendis) {
            if (rendi == null) continue;
            rendi.material.EnableKeyword("_EMISSION");
            rendi.material.SetColor("_EmissionColor", new Color(col, 0.0f, 0.0f));
        }

        yield return new WaitForSeconds(0.11f);

        // Red emission fades from 1 to 0 over about 0.5 seconds; the last frame can leave col
        // slightly negative.
        while (col > 0) {
            col -= Time.deltaTime * 2;
            foreach (MeshRenderer rendi in rendis) {
                if (rendi == null) continue;
                rendi.material.SetColor("_EmissionColor", new Color(col, 0.0f, 0.0f));
            }
            yield return null;
        }
    }

    private void HandleHitAnimation(HitEventInfos _infos) {
        // Hits tagged Bullet never play a hit animation.
        if ((!animo) || (_infos.gameObject != null && _infos.gameObject.tag == "Bullet")) {
            return; //Don't play hit animation when hit by bullet
        }


        if (triggerHit == null || triggerHit.Length == 0) {
            return;     //Can't play hit animation without hit trigger name
        }

        Vector3 _hitVelocity = _infos.hitVelocity; //bullet velocity for example

        //Check if hit infos contain velocity, calculate angle between enemy and hit and play corresponding hit anim or do random one
        if (_hitVelocity == Vector3.zero) {
            Debug.Log("Velocity of hit was zero so no angle can be calculated");
            animo.SetTrigger(triggerHit);
            return;
        }

        // Only the horizontal direction counts, so hits from above or below still choose a side.
        _hitVelocity.y = 0f;
        _hitVelocity = _hitVelocity.normalized; //ignore height

        // 0 degrees means the hit travels along our right; e.g. 90 is a frontal or rear hit and
        // plays the default trigger, 120 plays the right-hand trigger.
        float _angle = Vector3.Angle(_hitVelocity, transform.right); //compare hit vel with our transform
        if (_angle >= 105) {
            animo.SetTrigger(AnimExists(triggerHitRight));
        }
        if (_angle >= 75 && _angle < 105) {
            animo.SetTrigger(triggerHit);
        }
        if (_angle < 75) {
            animo.SetTrigger(AnimExists(triggerHitLeft));
        }

        //Rotate instantly on hit to hit position (if alive)
        if (rotateOnHitToHitPosition && RealHealth > 0) {
            // With rotation on, the enemy turns to face where the hit came from, against its velocity.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, Quaternion.LookRotation(-_hitVelocity).eulerAngles.y, transform.eulerAngles.z);
        }
    }

    //Check if we have a custom name, if yes -> return it, if not -> return default trigger
    //Convenient name for muffing checks with ternary
    private string AnimExists(string s) {
        if (s != null && s.Length > 0) {
            return s;
        }
        return triggerHit;
    }

    /// <summary>
    /// Knockback enemy
    /// </summary>
    /// <param name="_sourcePoint">Position of Attack</param>
    /// <param name="_strength">Knockback-Strength</param>
    /// <param name="yForceMultiplier">Additional Push into air</param>
    public virtual void Knockback(Vector3 _sourcePoint, float _strength, float yForceMultiplier = 1f) {
        // Knockback shares the hit cooldown, so repeated hits within it don't stack velocity.
        if (hitCooldownTimer > 0)
            return;                             //Don't do knockback if in hit cooldown

        Vector3 _attackPos = new Vector3(_sourcePoint.x, 0, _sourcePoint.z);
        Vector3 _enemyPos = new Vector3(transform.position.x, 0, transform.position.z);
        // Resistance 0 keeps full strength, 1 removes the horizontal push; the upward part is
        // never reduced by resistance.
        _strength *= (1 - knockbackResistance);

        // The velocity is replaced, not added to; if source and enemy share x and z the horizontal
        // part is zero.
        rigidb.velocity = ((_enemyPos - _attackPos).normalized) * _strength + new Vector3(0, knockbackYForce * yForceMultiplier, 0);
    }

    public override void OnDeath(GameObject source)
    {
        // Kills are counted before the base death handling runs.
        GameHandler.instance.playerLiving.currentKills++;
        base.OnDeath(source);
    }

    public float DistanceToPlayer() {
        return Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position);
    }

    private void OnTriggerStay(Collider other) {
        // Dead enemies and those without touch damage skip the check, which runs every physics
        // step the player stays inside.
        if (touchDamage <= 0 || RealHealth <= 0)
            return;

        if (Util.IsPlayerTag(other.gameObject.tag)) {
            PlayerLiving pl = other.gameObject.GetComponent<PlayerLiving>();
            // pl is null if the collider tagged as player has no PlayerLiving; such a collider is skipped.
            if (pl != null)
                OnHitPlayer(pl);
        }
    }

    public virtual void OnHitPlayer(PlayerLiving p) {
        p.DoHit(gameObject, touchDamage);

        if (killOnPlayerTouch) {
            // Death is passed no source object.
            OnDeath(null);
        }
    }

    private void AddAllMeshRenderers() {
        // Only child renderers tagged Enemy flash; the list is rebuilt on every enable.
        rendis = GetComponentsInChildren<MeshRenderer>().Where(x => x.tag == "Enemy").ToArray();
    }

}
