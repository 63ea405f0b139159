/*
 * A walker whose stop-distance reaction does nothing; instead it tries a running jump attack when
 * the player comes within jumpAttackDistance, subject to a cooldown and to Util.IsValid(0.65f).
 */
using UnityEngine;

public class AISkeletonDefault : AIWalkToEnemy
{
    [Header("Skele Default Specific")]
    public float timeBetweenJumpAttacks = 2;
    public float jumpAttackDistance = 2.5f;
    private float _timerJumpAttack;
    private bool _hasReachedJumpAttackDist;
    protected override void OnReachedStopDistance()
    {
    }

    public override void Update()
    {
        base.Update();

        var playerDist = Vector3.Distance(GameHandler.instance.playerLiving.transform.position, transform.position);

        if (playerDist < jumpAttackDistance && !_hasReachedJumpAttackDist)
        {
            _hasReachedJumpAttackDist = true;

            if (_timerJumpAttack < 0 && Util.IsValid(0.65f))
            {
                _timerJumpAttack = timeBetweenJumpAttacks;
                SetTrigger("running_jump_attack");
            }
        }

        _timerJumpAttack -= Time.deltaTime;

        // The attempt is re-armed only once the player is a unit beyond the attack range; example:
        // at 2.5 it re-arms past 3.5, so hovering at the edge gives one try.
        if (playerDist > jumpAttackDistance + 1)
        {
            _hasReachedJumpAttackDist = false;
        }
    }
}
