/*
 * Upgrade pickup that rolls one upgrade from a set of upgrade items at start. It shows that
 * upgrade's sprite, name and description. When used, it applies the upgrade, marks it as found and
 * adds its image to the inventory. Start must run before OnUse, because OnUse reads the rolled
 * info and the item creator that Start sets up.
 */
using System.Collections.Generic;
using UnityEngine;

public class FairUpgradeSpawner : ItemBase
{
    public ITEM_UPGRADES forceUpgrade = ITEM_UPGRADES.NONE;

    public ItemUpgrade[] upgradeItems;
    /// <summary>
    /// The list is flattened to one entry per (item, upgrade) pair. A random index into it
    /// therefore picks items in proportion to how many upgrades each has.
    /// </summary>
    private List<(ItemUpgrade, ItemUpgrade.UpgradeInfo)> _upgrades;
    public AudioClip pickupSound;
    public GameObject pickupParticles;
    private ItemUpgrade.UpgradeInfo _rolledInfo;

    private ItemCreator _creator;

    // Start is called before the first frame update
    void Start()
    {
        _upgrades = new List<(ItemUpgrade, ItemUpgrade.UpgradeInfo)>();
        foreach (ItemUpgrade item in upgradeItems)
        {
            foreach (ItemUpgrade.UpgradeInfo info in item.upgrades)
            {
                _upgrades.Add((item, info));
            }
        }

        _creator = GetComponent<ItemCreator>();

        _rolledInfo = GetUpgradeFair();
        _creator.sprite = _rolledInfo.sprite;
        _creator.CreateItemMesh();

        // Underscores become spaces, so a name such as A_B displays as "A B".
        displayName = _rolledInfo.upgrade.ToString().Replace('_', ' ');
        displayDesc = _rolledInfo.desc;

        if (GameHandler.IN_MODDER)
        {
            Destroy(GetComponent<RotateWhenIdle>());
        }
    }

    /// <summary>
    /// A forced upgrade returns the first pair whose upgrade matches. It also takes that item's
    /// pickup sound and particles. If nothing matches, it returns null.
    /// </summary>
    private ItemUpgrade.UpgradeInfo GetUpgradeFair()
    {
        if (forceUpgrade != ITEM_UPGRADES.NONE)
        {
            foreach (var item in _upgrades)
            {
                if (item.Item2.upgrade == forceUpgrade)
                {
                    pickupSound = item.Item1.pickupSound;
                    pickupParticles = item.Item1.pickupParticles;
                    return item.Item2;
                }
            }
            return null;
        }
        else
        {
            // Only the chosen pair's item is used; that item's GetRandUpgrade(0) picks the
            // upgrade. For example, an item with 3 upgrades and one with 1 are chosen 3/4 and 1/4
            // of the time.
            return _upgrades[UnityEngine.Random.Range(0, _upgrades.Count)].Item1.GetRandUpgrade(0);
        }
    }

    public override void OnUse()
    {
        base.OnUse();

        AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.95f, 1.05f, pickupSound, 10);
        if (pickupParticles != null)
        {
            // The spawned particles are removed after 10 s.
            Destroy(Instantiate(pickupParticles, transform.position, Quaternion.identity), 10f);
        }

        GameHandler.instance.ApplyUpgrade(_rolledInfo.upgrade);
        // The flag is set on the shared UpgradeInfo object itself, not on a copy held by this
        // spawner.
        _rolledInfo.FoundItem = true;

        GameHandler.instance.inventory.AddPickupImgToInv(_creator.sprite, _rolledInfo.upgrade);
        SafeDestroy();
    }
}
