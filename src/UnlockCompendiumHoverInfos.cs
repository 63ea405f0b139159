/*
 * Fills the hover panel's name and description for one upgrade and colors both in one of three
 * states: locked, unlocked but not found, or found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockCompendiumHoverInfos : MonoBehaviour
{
    public TextMeshProUGUI pickupName;
    public TextMeshProUGUI pickupDesc;
    public Color colorLocked;
    public Color colorNotFound;
    public Color colorFound;

    public void UpdateInfos(ItemUpgrade.UpgradeInfo info)
    {
        // A found upgrade shows its enum name with underscores turned into spaces, so
        // BURNING_BLADE reads BURNING BLADE. An unlocked but unfound one shows ???, and a locked
        // one shows LOCKED.
        pickupName.text = info.Unlocked ? (info.FoundItem ? info.upgrade.ToString().Replace("_", " ") : "???") : "LOCKED";
        pickupDesc.text = info.Unlocked ? (info.FoundItem ? info.desc : "YOU HAVE NOT FOUND THIS ITEM YET") : info.unlockText;
        pickupName.color = pickupDesc.color = info.Unlocked ? (info.FoundItem ? colorFound : colorNotFound) : colorLocked;
    }
}
