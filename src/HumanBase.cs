/*
 * Human enemy that caches its distance to the player, refreshed every 0.4 seconds by a coroutine,
 * and turns toward the player's headset once that distance is under distToStartSmoothLook and its
 * AI has seen the target and is not stunned. On start, each armor piece gets its configured health
 * and is enabled at random by its probability.
 */
using System.Collections;
using UnityEngine;

public class HumanBase : EnemyBase {
    [Header("Human Infos")]
    public float attackDistance;

    [HideInInspector] public bool canDealDamage; //wird durch das dealdamage true false bei bestimmten frames 

    /// <summary>
    /// Starts at 0 and is first set 0.4 s after Start, so until then the distance check in Update
    /// always passes.
    /// </summary>
    private float _playerDistance;

    private AI _ai;

    [Header("Armor Setup")]
    public ArmorInfo[] armorInfos;

    public override void Start()
    {
        base.Start();
        StartCoroutine(CheckForAttack());
        _ai = GetComponent<AI>();
        foreach (ArmorInfo armorInfo in armorInfos) {
            armorInfo.armorPiece.maxHealth = armorInfo.armorPiece.health = armorInfo.health;
            armorInfo.armorPiece.gameObject.SetActive(Util.IsValid(armorInfo.probToBeEnabled));
        }
    }

    private IEnumerator CheckForAttack() {
        while (true) {
            yield return new WaitForSeconds(0.4f);
            _playerDistance = DistanceToPlayer();
        }
    }

    /// <summary>
    /// Any nonzero value sets canDealDamage to true and 0 sets it to false.
    /// </summary>
    public void CanDealDamage(int b) {
        canDealDamage = System.Convert.ToBoolean(b);
    }

    public override void Update()
    {
        base.Update();

        if (_playerDistance < distToStartSmoothLook && _ai.hasSeenTarget && !_ai.IsStunned() && GameHandler.instance.playerHeadset != null) {
            SmoothLook(GameHandler.instance.playerHeadset.position - transform.position);
            // Only the yaw is kept after SmoothLook, so the body stays upright.
            transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
        }
    }

    public float distToStartSmoothLook = 4f;

    [System.Serializable]
    public struct ArmorInfo {
        public ArmorPiece armorPiece;
        public int health;

        [Range(0f, 1f)]
        public float probToBeEnabled;
    }
}
