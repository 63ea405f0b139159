/*
 * Shows one upgrade as a tile in the compendium and drives the shared hover panel. CreateMesh
 * stores the upgrade info and picks the tile sprite. PointerEnter plays feedback and places and
 * fills the panel that unlockCompendiumReference owns, and PointerExit hides it. The reference
 * must already be set, as UnlockCompendium.Start does before CreateMesh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockCompendiumPickupImage : MonoBehaviour
{
    public ItemCreator itemCreator;
    public Sprite lockedImg;
    public Sprite notFoundImg;
    public AudioClip selectSound;

    [HideInInspector]
    public UnlockCompendium unlockCompendiumReference;

    /// <summary>
    /// Kept from CreateMesh so PointerEnter can pass the same info to the panel.
    /// </summary>
    private ItemUpgrade.UpgradeInfo _info;


    public void CreateMesh(ItemUpgrade.UpgradeInfo info)
    {
        _info = info;

        // The real sprite appears only when the upgrade is both unlocked and found. Otherwise the
        // tile shows the not-found or locked image.
        itemCreator.sprite = info.Unlocked ? (info.FoundItem ? info.sprite : notFoundImg) : lockedImg;
        itemCreator.CreateItemMesh();
    }

    public void PointerEnter()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, selectSound, 0, 12);
        GameHandler.instance.DoHapticPulse(false, 0.5f, 0.05f);
        unlockCompendiumReference.pickupHoverInfos.gameObject.SetActive(true);
        // The panel is moved 0.15 units below the tile and 0.09 units against the tile's forward
        // direction.
        unlockCompendiumReference.pickupHoverInfos.GetComponent<RectTransform>().position = transform.GetComponent<RectTransform>().position + Vector3.down * 0.15f - transform.forward * 0.09f;
        unlockCompendiumReference.pickupHoverInfos.UpdateInfos(_info);
    }

    public void PointerExit()
    {
        unlockCompendiumReference.pickupHoverInfos.gameObject.SetActive(false);
    }
}
