/*
 * Shows one item from a drop table on a shop pedestal and sells it to the player. Start links the
 * pedestal to the nearest shopkeeper unless it is a secret shop, then SpawnItem creates the item
 * frozen, ungrabbable and parented here. Touching it with an inventory toucher hooks that
 * controller's trigger if the player can afford it, and pressing the trigger charges cash and
 * releases the item. If the shopkeeper dies first, the item is released for free instead. Either
 * release destroys this component, and OnDestroy then drops the event subscriptions.
 */
using UnityEngine;
using VRTK;
using System.Linq;

public class BuyItem : MonoBehaviour
{

    [Header("Configuration")]
    public DropTables dropTable;
    public TextMesh priceOfItem;
    public AudioClip buySound;

    public bool useShopDiscount = true;
    public bool isSecretShop = false;
    

    VRTK_InteractableObject _interactableObj;
    ItemBase _spawnedItem;
    Rigidbody _spawnedRigidb;

    VRTK_ControllerEvents _controllerEvents;
    LivingBase _shopkeeper;

    // Use this for initialization
    void Start()
    {
        // Outside the modder the pedestal is lifted 0.3 units before the item spawns, so the item
        // appears at the raised spot.
        if (!GameHandler.IN_MODDER)
            this.transform.position += new Vector3(0, 0.3f, 0);

        if (!isSecretShop) {
            GameObject[] _shkHandlers = GameObject.FindGameObjectsWithTag("Shopkeeper");

            if (_shkHandlers.Length > 0)
            {
                // Picks the closest tagged object by distance to this pedestal; the LivingBase is
                // taken from that object's parent, not from the tagged object itself.
                _shopkeeper = _shkHandlers.OrderBy(x => Vector3.Distance(this.transform.position, x.transform.position)).ElementAt(0).transform.parent.GetComponent<LivingBase>();
                _shopkeeper.DeathEvent += Shopkeeper_DeathEvent;
            }
            else
            {
                // Destroy is deferred to the end of the frame, so the spawn below still runs, but
                // the item is a child of this object and is removed along with it.
                Destroy(this.gameObject);
            }       
        }



        if (!GameHandler.IN_MODDER)
            SpawnItem(dropTable.GetDrop().gameObject);
    }

    private void Shopkeeper_DeathEvent() {
        // Nothing was spawned, so there is nothing to hand out.
        if (_spawnedItem == null)
            return;

        _interactableObj.isGrabbable = true;
        _spawnedItem.transform.parent = null;
        _interactableObj.isUsable = true;
        _spawnedItem.currentlyInShop = false;
        _spawnedRigidb.constraints = RigidbodyConstraints.None;
        if (this.transform != null)
            AudioManager.instance.PlayOneShotAt(this.transform.position, 1, 0.9f, 1.1f, buySound);

        // Removing only this component leaves the released item in the world and runs OnDestroy to
        // unsubscribe.
        Destroy(this);
    }

    public void SpawnItem(GameObject g)
    {
        GameObject _i = Instantiate(g, this.transform.position, Quaternion.identity) as GameObject;

        _spawnedItem = _i.GetComponent<ItemBase>();

        _spawnedItem.currentlyInShop = true;

        // worldPositionStays keeps the item at the pedestal position while making it follow the
        // pedestal.
        _spawnedItem.transform.SetParent(this.transform, true);
        _spawnedRigidb = _i.GetComponent<Rigidbody>();
        _interactableObj = _i.GetComponent<VRTK_InteractableObject>();

        // Frozen and neither grabbable nor usable until it is bought or the shopkeeper dies.
        _spawnedRigidb.constraints = RigidbodyConstraints.FreezeAll;
        _interactableObj.isGrabbable = false;
        _interactableObj.isUsable = false;

        // Only adds the idle rotation if the item prefab does not already carry it.
        if (_spawnedItem.gameObject.GetComponent<RotateWhenIdle>() == null)
            _spawnedItem.gameObject.AddComponent<RotateWhenIdle>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "InventoryToucher") {
            // With useShopDiscount the listed PriceInShop is used as is; otherwise it is divided
            // by the player's multiplier, e.g. 90 / 0.9 = 100.
            float shopPrice = useShopDiscount ? _spawnedItem.PriceInShop : _spawnedItem.PriceInShop / GameHandler.instance.playerLiving.shopPriceMultiplier;
            if (GameHandler.instance.playerLiving.currentCash >= shopPrice)
            {
                // Unhooks the previously touching controller so only one controller's trigger can
                // buy at a time.
                if (_controllerEvents) {
                    _controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;
                }

                // Expects the controller events on the parent of the toucher collider.
                _controllerEvents = other.transform.parent.GetComponent<VRTK_ControllerEvents>();
                _controllerEvents.TriggerPressed += ContrEvents_TriggerPressed;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // Any toucher leaving unhooks whichever controller is currently stored.
        if (other.tag == "InventoryToucher" && _controllerEvents)
        {
            _controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;
        }
    }

    private void ContrEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        // The price and cash are checked again at press time, because cash can change between
        // touching and pressing.
        float shopPrice = useShopDiscount ? _spawnedItem.PriceInShop : _spawnedItem.PriceInShop  / GameHandler.instance.playerLiving.shopPriceMultiplier;
        if (GameHandler.instance.playerLiving.currentCash >= shopPrice)
        {
            _interactableObj.isGrabbable = true;
            _interactableObj.isUsable = true;
            // The check uses the unrounded price but the rounded amount is charged, e.g. a price
            // of 10.4 needs 10.4 cash yet takes 10.
            GameHandler.instance.playerLiving.currentCash -= Mathf.RoundToInt(shopPrice);

            GameHandler.instance.unlockHandler.CashSpendInShop += Mathf.RoundToInt(shopPrice);

            // The free item counter drops only on pedestals that use the shop discount and only
            // while it is above zero.
            if (GameHandler.instance.playerLiving.freeStoreItems > 0 && useShopDiscount)
                GameHandler.instance.playerLiving.freeStoreItems--;

            _spawnedItem.transform.parent = null;
            _spawnedItem.currentlyInShop = false;
            _spawnedRigidb.constraints = RigidbodyConstraints.None;
            GameHandler.instance.itemHighlightInfo.itemHighlightInfoBuyItem.gameObject.SetActive(false);
            AudioManager.instance.PlayOneShotAt(this.transform.position, 1, 0.9f, 1.1f, buySound);

            // Removing this component also unsubscribes from the trigger and the shopkeeper's death
            // through OnDestroy.
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        if (_controllerEvents) {
            _controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;
        }
        if (_shopkeeper) {
            _shopkeeper.DeathEvent -= Shopkeeper_DeathEvent;
        }
    }

    
}
