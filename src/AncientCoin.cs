/*
 * Gives the player one global ancient coin when used, playing its pickup sound and destroying
 * itself. In modder mode its idle rotation is removed at start.
 */
using UnityEngine;

public class AncientCoin : ItemBase
{
    public AudioClip pickupSound;

    void Start()
    {
        if (GameHandler.IN_MODDER)
        {
            Destroy(GetComponent<RotateWhenIdle>());
        }
    }

    public override void OnUse()
    {
        base.OnUse();

        AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.9f, 1.1f, pickupSound);

        GameHandler.instance.playerLiving.GlobalAncientCoins++;
        SafeDestroy();
    }
}
