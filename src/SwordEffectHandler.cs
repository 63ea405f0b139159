/*
 * Adds chain lightning to a sword while the THUNDER_BLADE upgrade is active. Start subscribes to
 * the sibling SwordBase's EntityHitEvent and spawns a fixed pool of Lightning objects. Each
 * qualifying hit zaps up to the pool size of other living enemies near the struck one. Update
 * counts down the cooldown that each zap sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;

public class SwordEffectHandler : MonoBehaviour
{
    public GameObject lightningObject;

    [Header("Lighting Effect")]
    public float maxLightingDistance = 4;
    public int amountOfLightningEffects = 3;
    public float timeBetweenZaps = 1f;

    /// <summary>
    /// Reused for every zap; a hit uses at most this many effects, taken from the start of the
    /// array.
    /// </summary>
    private Lightning[] _lightningEffectsPool;

    private float _zapBetweenTimer;

    private SwordBase _swordBase;

    void Start()
    {
        _swordBase = GetComponent<SwordBase>();
        _swordBase.EntityHitEvent += SwordEffectHandler_EntityHitEvent;

        _lightningEffectsPool = new Lightning[amountOfLightningEffects];
        for (int i = 0; i < amountOfLightningEffects; i++)
        {
            // The pool objects are created at (1000, 1000, 1000) and are moved only when
            // DoZapBetween is called.
            _lightningEffectsPool[i] = Instantiate(lightningObject, Vector3.one * 1000, Quaternion.identity).GetComponent<Lightning>();
        }
    }

    private void SwordEffectHandler_EntityHitEvent(Collision other, float dmg, LivingBase _l)
    {
        if (GameHandler.instance.activeUpgrades.ContainsKey(ITEM_UPGRADES.THUNDER_BLADE))
        {
            // A hit during the cooldown, on something without a rigidbody or on a non-EnemyBase
            // produces no lightning.
            if (_zapBetweenTimer > 0) return;

            if (other.rigidbody == null) return;

            var e = other.rigidbody.GetComponent<EnemyBase>();

            if (e == null) return;

            var allEnemies = GameHandler.instance.globalEnemyList.ToArray();
            // The shuffle varies which nearby enemies are chosen when more are in range than there
            // are effects.
            Util.Shuffle(allEnemies);

            var enemiesInRange = new System.Collections.Generic.List<EnemyBase>();

            // The cooldown starts even if no enemy turns out to be in range.
            _zapBetweenTimer = timeBetweenZaps;
            foreach (var currEnemy in allEnemies)
            {
                // Skips the enemy that was struck, enemies at or beyond maxLightingDistance, and
                // dead ones. With five in range and three effects, three random targets each take
                // 5 lightning damage.
                if (currEnemy.GetComponent<Rigidbody>() != other.rigidbody && (Vector3.Distance(currEnemy.transform.position, other.transform.position) < maxLightingDistance) && currEnemy.health > 0)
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

    public void Update()
    {
        _zapBetweenTimer -= Time.deltaTime;
    }
}
