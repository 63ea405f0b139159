/*
 * Weapon stat panel marked Obsolete. It fills the name, damage and crit stats, the rarity and the
 * background, and can also fill a nested comparison panel with the sword in the player's hand.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[Obsolete]
public class ItemHighlightInfoWeapon : MonoBehaviour
{
    [Header("Configuration")]
    public OverlayStat statDamage;
    public OverlayStat statCrit;
    public OverlayStat statSpecial;
    public Image bg;
    public Text txtRarity;
    public ItemHighlightInfoWeapon comparisonWindow;
    public TextMeshProUGUI txtWeaponName;

    public void UpdateWeaponInfo(SwordBase _sword, ItemHightlightInfo _info)
    {
        // The nested comparison call relies on this early return when no sword is held.
        if (_sword == null) return;

        txtWeaponName.text = _sword.displayName;

        statDamage.ActivateStat(true, 9999, "");
        // critChance is a fraction: 0.15 shows as 15 with "%".
        statCrit.ActivateStat(true, Mathf.RoundToInt(_sword.critChance*100), "%");

        if (comparisonWindow)
        {
            SwordBase _comp = GameHandler.instance.GetPlayerSwordInHand();
            comparisonWindow.gameObject.SetActive(_comp != null);
            comparisonWindow.UpdateWeaponInfo(_comp, _info);
            
            if (_comp)
            {
                // Red when the held sword crits more often than this one, green when less often,
                // and white when equal.
                statCrit.SetStatColor(_comp.critChance > _sword.critChance ? Color.red : _comp.critChance < _sword.critChance ? Color.green : Color.white);
            }
            else
            {
                statDamage.SetStatColor(Color.white);
                statCrit.SetStatColor(Color.white);
                statSpecial.SetStatColor(Color.white);
            }
        }

        txtRarity.text = Translator.GetRarityString(_sword.rarity);

        bg.sprite = _info.rarityBackgrounds[(int)_sword.rarity];
    }
}
