/*
 * Shows a count badge for one upgrade and hides it for amounts below 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPickupImage : MonoBehaviour
{
    public Sprite[] amount_imgs;
    public Image img;

    public ITEM_UPGRADES correspondingUpgrade;

    public void UpdateNumbers()
    {
        SetAmount(GameHandler.instance.GetUpgradeAmount(correspondingUpgrade));
    }

    public void SetAmount(int amount)
    {
        if (amount < 2)
        {
            img.enabled = false;
            return;
        }
        img.enabled = true;

        // Amount 2 picks sprite 0; with 4 sprites, any amount of 5 or more clamps to index 3.
        img.sprite = amount_imgs[Mathf.Min(amount, amount_imgs.Length + 1) - 2];
    }
}
