/*
 * Floating item info panel that follows the object being interacted with and faces the headset.
 * UpdateItemName picks the sub-panels: the buy panel for shop items, the potion panel for potions
 * and food, and otherwise the basic panel with the extra description hidden. Each sub-panel
 * receives this component so it can read rarityBackgrounds. Show and Hide run the inherited PopUp
 * and Shrink coroutines with a rate of 9.
 */
using UnityEngine;

public class ItemHightlightInfo : UtilBehavior
{
    public GameObject interactingObject;
    public Sprite[] rarityBackgrounds;

    [Header("Subhighlightinfos")]
    public ItemHighlightInfoBuyItem itemHighlightInfoBuyItem;
    public ItemHighlightInfoPotion itemHighlightInfoPotion;
    public ItemHighlightInfoBasic itemHighlightInfoBasic;
    public ItemHighlightInfoExtraDesc itemHighlightInfoExtraDesc;


    public void Show()
    {
        StartCoroutine(PopUp(9f));
    }

    public void Hide()
    {
        // Skips the shrink when the panel is already at zero scale.
        if(transform.localScale != Vector3.zero)
        {
            StartCoroutine(Shrink(9f));
        }
    }

    public void UpdateItemName(ItemBase item)
    {
        if (!item)
            return;

        // All three are switched off first so panels from a previously shown item do not stay
        // visible.
        itemHighlightInfoBasic.gameObject.SetActive(false);
        itemHighlightInfoBuyItem.gameObject.SetActive(false);
        itemHighlightInfoPotion.gameObject.SetActive(false);

        itemHighlightInfoBuyItem.gameObject.SetActive(item.currentlyInShop);
        // Runs even when the buy panel is hidden, so its texts always match the current item.
        itemHighlightInfoBuyItem.UpdateBuyInfo(item);

        if(item is ItemPotion || item is ItemFood)
        {
            itemHighlightInfoPotion.gameObject.SetActive(true);
            itemHighlightInfoPotion.UpdatePotionInfos(item, this);
        }
        else
        {
            itemHighlightInfoExtraDesc.gameObject.SetActive(false);

            itemHighlightInfoBasic.gameObject.SetActive(true);
            itemHighlightInfoBasic.UpdateBasicInfos(item, this);
        }
    }

    private void Update()
    {
        if (!interactingObject)
            return;

        // Places the panel 0.1 units from the object back along the headset's forward, toward the
        // player.
        transform.position = interactingObject.transform.position - GameHandler.instance.playerHeadset.forward * 0.1f;

        transform.LookAt(GameHandler.instance.playerHeadset);
        // The 180° yaw flip turns the front toward the player. Pitch is negated to keep the tilt
        // aimed at the headset after that flip.
        transform.eulerAngles = new Vector3(-transform.eulerAngles.x, transform.eulerAngles.y + 180f, 0);
    }
}
