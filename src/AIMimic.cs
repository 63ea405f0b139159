/*
 * A mimic that stays closed until its first damaging hit, which enables its AIJumpToEnemy and
 * plays the awaken sound; only after that does seeing the player update the animator.
 */
using UnityEngine;

public class AIMimic : AI
{
    [Header("Mimic Specific")]
    public AIJumpToEnemy jumpToEnemy;

    public AudioClip soundAwaken;
    private bool _open;

    public override void Start()
    {
        base.Start();

        jumpToEnemy.enabled = false;

        // The popup animation is started from its first frame.
        animo.Play("MimicPopup", 0, 0);
        animo.playbackTime = 0;
    }

    public override void OnLoosePlayer()
    {
        animo.SetBool("seesPlayer", false);
    }

    public override void OnSeePlayer()
    {
        if (_open)
        {
            animo.speed = 1.0f;
            animo.SetBool("seesPlayer", true);
        }
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);

        // Hits that deal zero damage do not wake it.
        if (dmg > 0)
        {
            if (!_open)
            {
                jumpToEnemy.enabled = true;

                _open = true;

                AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, soundAwaken, 5, 12);
            }
        }
    }
}
