/*
 * The base for pickable items. It tracks grabbed from VRTK interaction events and shows or hides
 * the highlight info panel through GameHandler on touch, grab, untouch and disable. It also holds
 * shop pricing and spawn data: a price adjusted by the player's multiplier or free items, a
 * rarity, a floor, and a random spawn roll.
 */
using UnityEngine;
using VRTK;

public class ItemBase : BaseInteract
{
    public string displayName;
    public string displayDesc;
    [Header("Item Base General Info")]
    public bool showHightlightInfo = true;

    [SerializeField]
    private int _priceInShop = 15;
    public int PriceInShop {
        get {
            // The price is 0 while the player has free store items left. Otherwise the base price
            // times shopPriceMultiplier is rounded, so 15 at a multiplier of 1.2 gives 18.
            return (GameHandler.instance.playerLiving.freeStoreItems <= 0) ? Mathf.RoundToInt(_priceInShop * GameHandler.instance.playerLiving.shopPriceMultiplier) : 0;
        }
        set {
            _priceInShop = value;
        }
    }
    public int UnmodifiedPriceInShop
    {
        get {
            // The raw serialized price, without the multiplier or free-item rule.
            return _priceInShop;
        }
    }

    public Rarity rarity;
    public CURRENT_FLOOR spawnsAfterFloor;

    [Header("Spawn Infos")]
    [Range(0,1)]
    public float spawnProbability = 1;

    [Header("Runtime Variables")]
    public bool currentlyInShop;

    [HideInInspector]
    public bool grabbed;

    public override void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnGrab(sender, e);
        grabbed = true;
        if (showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, e.interactingObject);
        }
    }

    public override void OnUngrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnUngrab(sender, e);
        grabbed = false;
    }

    public override void OnTouch(object sender, InteractableObjectEventArgs e)
    {
        base.OnTouch(sender, e);
        // Info shows only for items not already held and with x scale above 0.5.
        if (!grabbed && showHightlightInfo && transform.localScale.x > 0.5f)
        {
            GameHandler.instance.ShowItemHightlightInfo(true, e.interactingObject, this);
        }
    }

    public override void OnUntouch(object sender, InteractableObjectEventArgs e)
    {
        base.OnUntouch(sender, e);
        if (showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, e.interactingObject, null);
        }
    }

    public bool IsValid()
    {
        // The roll is a float in 0..1, so a spawnProbability of 0 never passes and 0.3 passes for
        // rolls below 0.3.
        return Random.Range(0f, 1f) < spawnProbability;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (showHightlightInfo)
        {
            // The panel is hidden for every controller that last touched this item, since no
            // untouch event arrives once it is disabled.
            foreach (var item in lastTouchingControllerObjects)
            {
                GameHandler.instance.ShowItemHightlightInfo(false, item, this);
            }
        }
    }
}
