/*
 * Fills the basic item panel with the name, description and rarity label, and a background taken
 * from the parent's rarityBackgrounds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ItemHighlightInfoBasic : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI itemName;
    public TextMeshProUGUI itemDesc;
    public Image bg;
    public Text rarity;

    public void UpdateBasicInfos(ItemBase _b, ItemHightlightInfo _info)
    {
        itemName.text = _b.displayName;
        itemDesc.text = _b.displayDesc;

        rarity.text = Translator.GetRarityString(_b.rarity);
        // Indexed by the rarity's integer value, so the array needs an entry for every rarity.
        bg.sprite = _info.rarityBackgrounds[(int)_b.rarity];
    }
}
