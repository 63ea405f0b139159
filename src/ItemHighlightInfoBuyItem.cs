/*
 * Shows a shop item's price and buy prompt, coloured by whether the player's current cash covers
 * PriceInShop.
 */
using UnityEngine;
using TMPro;

public class ItemHighlightInfoBuyItem : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI helpText;
    public TextMeshProUGUI priceText;

    public void UpdateBuyInfo(ItemBase _b)
    {
        priceText.text = "" + _b.PriceInShop;

        // Cash equal to the price counts as affordable. "FREE!" appears only in this branch, when
        // the price is 0.
        if (GameHandler.instance.playerLiving.currentCash >= _b.PriceInShop)
        {
            helpText.color = Color.white;

            if (_b.PriceInShop == 0)
                helpText.text = "FREE!";
            else helpText.text = "PRESS TRIGGER TO BUY";

            priceText.color = Color.yellow;
        }
        else
        {
            helpText.color = Color.red;
            helpText.text = "CANT AFFORD ITEM";

            priceText.color = Color.red;
        }
    }
}
