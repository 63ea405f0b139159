/*
 * An obsolete key item that, on use, adds keyAmount to the player's key count and then removes
 * itself with SafeDestroy.
 */
using UnityEngine;

[System.Obsolete]
public class ItemKey : ItemBase {
    public int keyAmount = 1;

    public override void OnUse()
    {
        base.OnUse();
        GameHandler.instance.playerLiving.currentKeys += keyAmount;
        SafeDestroy();
    }
}
