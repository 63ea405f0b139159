/*
 * Rolls one upgrade for this item when it spawns, shows that upgrade's sprite, name and
 * description on it, and applies the upgrade when the player uses or grabs it. Start calls
 * GetRandUpgrade, which records the chosen upgrade in GameHandler's spawnedUpgradesOnFloor so it
 * is not rolled again while it is listed there. OnUse then saves the found flag, applies the
 * upgrade, adds its icon to the inventory and removes the item. Unlock and found flags are kept in
 * PlayerPrefs, keyed by the upgrade's enum name.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using VRTK;

public class ItemUpgrade : ItemBase
{
    private ItemCreator _creator;
    public AudioClip pickupSound;
    public GameObject pickupParticles;

    public UpgradeInfo[] upgrades;

    [Serializable]
    public class UpgradeInfo
    {
        public ITEM_UPGRADES upgrade;
        public string desc;
        [Range(0f, 1f)]
        public float probability = 1f;
        public Sprite sprite;
        /// <summary>
        /// A negative value means no cap; otherwise the entry is skipped once GameHandler reports
        /// that many of this upgrade already applied.
        /// </summary>
        public int maxAmount = -1;
        public bool isBad;
        public bool lockedItem;
        public string unlockText;

        public bool Unlocked
        {
            // Entries that are not locked always read as unlocked; locked ones need their
            // PlayerPrefs flag to equal 1.
            get => !lockedItem || PlayerPrefs.GetInt("unlocked_" + upgrade) == 1;
            set => PlayerPrefs.SetInt("unlocked_" + upgrade, value ? 1 : 0);
        }

        public bool FoundItem
        {
            get => PlayerPrefs.GetInt("found_" + upgrade) == 1;
            set => PlayerPrefs.SetInt("found_" + upgrade, value ? 1 : 0);
        }
    }

    private UpgradeInfo _rolledInfo;
    private void Start()
    {
        _creator = GetComponent<ItemCreator>();
        _rolledInfo = GetRandUpgrade();
        // A null result means no entry qualified within the retry limit, so the item removes
        // itself instead of showing an empty upgrade.
        if (_rolledInfo == null)
        {
            Destroy(gameObject);
            return;
        }
        _creator.sprite = _rolledInfo.sprite;
        _creator.CreateItemMesh();
        // Underscores in the enum name become spaces, so an upgrade named FOO_BAR is displayed as
        // FOO BAR.
        displayName = _rolledInfo.upgrade.ToString().Replace("_", " ");
        displayDesc = _rolledInfo.desc;

        if(GameHandler.IN_MODDER)
            Destroy(GetComponent<RotateWhenIdle>());
    }

    public UpgradeInfo GetRandUpgrade(int _try = 0)
    {
        UpgradeInfo u = upgrades[Random.Range(0, upgrades.Length)];
        bool maxedUpgrade = u.maxAmount >= 0 && GameHandler.instance.GetUpgradeAmount(u.upgrade) >= u.maxAmount;
        // The method retries through recursion: calls with _try 0 through 100 test one random
        // entry each, and the call with _try 101 returns null, so at most 101 entries are tested.
        if (_try > 100) return null;
        if (u.probability.IsValid() && !maxedUpgrade && !GameHandler.instance.spawnedUpgradesOnFloor.Contains(u.upgrade) && u.Unlocked)
        {
            GameHandler.instance.spawnedUpgradesOnFloor.Add(u.upgrade);
            return u;
        }
        else
        {
            return GetRandUpgrade(++_try);
        }
    }


    [ContextMenu("USE")]
    void Debug_Use()
    {
        OnUse();
    }
    public override void OnUse()
    {
        base.OnUse();
        // Relies on Start having set _rolledInfo. The spawned particle copy is destroyed after 10
        // seconds.
        _rolledInfo.FoundItem = true;

        AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.95f, 1.05f, pickupSound, 10);
        if (pickupParticles != null)
        {
            Destroy(Instantiate(pickupParticles, transform.position, Quaternion.identity), 10);
        }

        GameHandler.instance.ApplyUpgrade(_rolledInfo.upgrade);
        GameHandler.instance.inventory.AddPickupImgToInv(_creator.sprite, _rolledInfo.upgrade);
        SafeDestroy();
    }

    public override void OnGrab()
    {
        base.OnGrab();
        // A grab counts as a use, so the upgrade is applied as soon as the item is picked up.
        OnUse();
    }
}
