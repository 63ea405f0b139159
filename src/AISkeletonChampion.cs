/*
 * A walker that, while within stop distance, starts a jump attack at most once every
 * timeBetweenJumpAttacks seconds, with the cooldown counted down each frame.
 */
using UnityEngine;

public class AISkeletonChampion : AIWalkToEnemy
{
    [Header("Skele Champion Specific")]
    public float timeBetweenJumpAttacks = 2;
    private float _timerJumpAttack;
    protected override void OnReachedStopDistance()
    {
        base.OnReachedStopDistance();

        if (_timerJumpAttack < 0)
        {
            _timerJumpAttack = timeBetweenJumpAttacks;
            SetTrigger("jumpattack");
        }
    }


    public override void Update()
    {
        base.Update();

        _timerJumpAttack -= Time.deltaTime;
    }
}
