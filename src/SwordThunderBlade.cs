/*
 * Makes a SwordBase variant that chains lightning from each enemy it hits to other enemies within
 * range, limited by a cooldown. Start fills a pool of Lightning objects, OnHitEntity picks targets
 * and zaps them, and Update runs the base sword update and then counts the cooldown down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;

/// <summary>
/// depricated.
/// </summary>
[System.Obsolete]
public class SwordThunderBlade : SwordBase
{
    [Header("Thunder Blade Specific")]
    public float maxLightingDistance = 4;
    public int amountOfLightningEffects = 3;
    public float timeBetweenZaps = 1f;
    public GameObject lightningObject;

    /// <summary>
    /// Filled in Start and reused for every zap; only the first entries, up to the number of
    /// targets, are used.
    /// </summary>
    private Lightning[] _lightningEffectsPool;

    private float _zapBetweenTimer;

    private void Start()
    {
        _lightningEffectsPool = new Lightning[amountOfLightningEffects];
        for (int i = 0; i < amountOfLightningEffects; i++)
        {
            _lightningEffectsPool[i] = Instantiate(lightningObject, Vector3.one * 1000, Quaternion.identity).GetComponent<Lightning>();
        }
    }

    public override void Update()
    {
        base.Update();
        _zapBetweenTimer -= Time.deltaTime;
    }

    public override void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnGrab(sender, e);
        transform.position = e.interactingObject.transform.position;
    }

    public override void OnHitEntity(Collision other, float dmg, LivingBase _l)
    {
        // The base particle burst runs first, even while the cooldown blocks lightning.
        base.OnHitEntity(other, dmg, _l);

        if (_zapBetweenTimer > 0) return;

        if (other.rigidbody == null) return;

        var e = other.rigidbody.GetComponent<EnemyBase>();

        if (e == null) return;

        var allEnemies = GameHandler.instance.globalEnemyList.ToArray();
        var enemiesInRange = new System.Collections.Generic.List<EnemyBase>();

        // The cooldown starts before the search, so a hit with no enemies in range still uses it.
        _zapBetweenTimer = timeBetweenZaps;
        foreach (var currEnemy in allEnemies)
        {
            // Targets are taken in list order with no shuffle and no health check. Only the struck
            // rigidbody and enemies at or beyond maxLightingDistance are excluded.
            if (currEnemy.GetComponent<Rigidbody>() != other.rigidbody && (Vector3.Distance(currEnemy.transform.position, other.transform.position) < maxLightingDistance))
            {
                enemiesInRange.Add(currEnemy);
            }
        }

        int numEffects = Mathf.Min(amountOfLightningEffects, enemiesInRange.Count);

        for (int i = 0; i < numEffects; i++)
        {
            _lightningEffectsPool[i].DoZapBetween(e.GetLightningEffectPos(), enemiesInRange[i].GetLightningEffectPos());
            enemiesInRange[i].DoEffectHit(5f, ATTACKTYPE.LIGHTING);
        }
    }
}
