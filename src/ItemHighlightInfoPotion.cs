/*
 * Fills the potion panel for either a potion or a food item. A potion shows its value text (hidden
 * when empty), its icon and, when effectDuration is positive, a duration such as "10 sec.". Food
 * hides the duration box and shows half its heal amount beside its highlight sprite. Any other
 * item type gets only the name, rarity and background.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ItemHighlightInfoPotion : MonoBehaviour
{
    [Header("Configuration")]
    public TextMeshProUGUI potionName;
    public TextMeshProUGUI textPotionValue;
    public TextMeshProUGUI textPotionDuration;
    public GameObject bgPotionDuration;
    public Image iconPotion;
    public Text rarity;
    public Image bg;

    public void UpdatePotionInfos(ItemBase _i, ItemHightlightInfo _info)
    {
        potionName.text = _i.displayName;
        if(_i is ItemPotion)
        {
            ItemPotion _po = (ItemPotion)_i;

            // Reads Length, so potionValue must not be null.
            textPotionValue.gameObject.SetActive(_po.potionValue.Length > 0);
            textPotionValue.text = _po.potionValue;
            iconPotion.sprite = _po.potionIcon;

            if(_po.effectDuration <= 0)
            {
                textPotionDuration.text = "";
                bgPotionDuration.SetActive(false);
            }
            else
            {
                bgPotionDuration.SetActive(true);
                textPotionDuration.text = _po.effectDuration + " sec.";
            }
        }
        else if(_i is ItemFood)
        {
            ItemFood _food = (ItemFood)_i;
            bgPotionDuration.SetActive(false);
            iconPotion.sprite = _food.highlightInfoSprite;
            // healAmount / 2 is shown; the text is re-enabled, as an earlier potion may have hidden it.
            textPotionValue.gameObject.SetActive(true);
            textPotionValue.text = "" + Mathf.RoundToInt(_food.healAmount / 2);
        }

        rarity.text = Translator.GetRarityString(_i.rarity);
        bg.sprite = _info.rarityBackgrounds[(int)_i.rarity];
    }

}
