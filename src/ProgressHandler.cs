/*
 * Holds the permanent progress purchases and item upgrade data, and turns bought progress into
 * player stats. Awake flattens the upgrades of all ItemUpgrade entries into one cached array,
 * which GetAllUpgrades and GetUpgrade read. RefreshUpgrades has to run again after upgradeItems
 * changes. ApplyProgress first runs each global progress checker, then adds the bonuses of bought
 * progress items to fixed base stats and writes the totals to GameHandler's player and to the
 * sword handle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ProgressHandler : MonoBehaviour
{


    [System.Serializable]
    public class ProgressItem
    {
        public string identifer;
        public string name;
        public string desc;
        public Sprite icon;
        public int price;
        public bool bought;
    }

    public ItemUpgrade[] upgradeItems;
    /// <summary>
    /// Static, so it outlives this component; ApplyProgress only ever sets it to true.
    /// </summary>
    public static bool START_ITEM_IN_STARTROOM;
    public PlayerSwordHandle playerSwordHandle;

    public ProgressItem[] progressItems;

    public GlobalProgressChecker[] globalProgressCheckers;

    ItemUpgrade.UpgradeInfo[] _allUpgrades;

    void Awake()
    {
        RefreshUpgrades();
    }

    public ItemUpgrade.UpgradeInfo[] GetAllUpgrades() { return _allUpgrades; }

    public void RefreshUpgrades() {
        // Concatenates every item's upgrades in array order, so duplicates across items are kept.
        _allUpgrades = upgradeItems.SelectMany(x => x.upgrades).ToArray();

    }
    public ItemUpgrade.UpgradeInfo GetUpgrade(ITEM_UPGRADES upgrade)
    {
        // Returns the first matching upgrade; ElementAt throws when none matches.
        return _allUpgrades.Where(x => x.upgrade == upgrade).ElementAt(0);
    }

    public ProgressItem GetProgressItem(string _s)
    {
        // Matching ignores case here, while the switch in ApplyProgress compares identifiers
        // exactly.
        foreach (ProgressItem _pitem in progressItems)
            if (_pitem.identifer.ToLower() == _s.ToLower())
                return _pitem;
        return null;
    }

    public void ApplyProgress()
    {
        // Null entries in the checker array are skipped.
        foreach (GlobalProgressChecker _globalProgressChecker in globalProgressCheckers) {
            if (_globalProgressChecker != null)
                _globalProgressChecker.ApplyProgressCheck();
        }


        // Base stats before bonuses: no crit, sword 5, knife 3, health 6, plain handle, full
        // prices, no block chance.
        float _critChance = 0f;
        int _swordDmg = 5;
        int _knifeDmg = 3;
        int _health = 6;
        int _bladeHandle = 0;
        float _shopDiscount = 1f;
        float _regnerateBlockChance = 0;
        foreach (ProgressItem _pItem in progressItems)
        {
            if (_pItem.bought == true)
            {
                // Bonuses stack, e.g. all three HANDLE items give sword damage 8 and handle mesh
                // 3, and both WIT items give a price multiplier of 0.8.
                switch (_pItem.identifer)
                {
                    case "EXPL_WRATH":
                        _critChance += 0.03f;
                        break;
                    case "EXPL_HANDLE":
                        _swordDmg+=1;
                        _bladeHandle++;
                        break;
                    case "EXPL_WIT":
                        _shopDiscount -= 0.1f;
                        break;
                    case "ADV_HANDLE":
                        _swordDmg += 1;
                        _bladeHandle++;
                        break;
                    case "ADV_HEART":
                        _health+=2;
                        break;
                    case "ADV_LUCK":
                        START_ITEM_IN_STARTROOM = true;
                        break;
                    case "ADV_GEAR":
                        _regnerateBlockChance += 0.1f;
                        break;
                    case "ARCH_HANDLE":
                        _swordDmg += 1;
                        _bladeHandle++;
                        break;
                    case "ARCH_WIT":
                        _shopDiscount -= 0.1f;
                        break;
                    case "ARCH_KNIFE":
                        _knifeDmg += 1;
                        break;
                    case "ARCH_WRATH":
                        _critChance += 0.02f;
                        break;
                    default:
                        // Unknown identifiers are logged and add nothing, but the running totals
                        // are still written below.
                        Debug.LogError("Could not apply " + _pItem.identifer + " progress identifier since it does not exist!");
                        break;
                }



                // The writes sit inside the bought branch, so they repeat after each bought item
                // and the last write holds all totals; with nothing bought, no player stat is
                // written.
                GameHandler.instance.playerLiving.KnifeCritChance = _critChance;
                GameHandler.instance.playerLiving.SwordCritChance = _critChance;

                GameHandler.instance.playerLiving.SwordDamage = _swordDmg;

                playerSwordHandle.SaveHandleMesh(_bladeHandle);

                GameHandler.instance.playerLiving.shopPriceMultiplier = _shopDiscount;

                GameHandler.instance.playerLiving.maxHealth = _health;
                // Current health is reset to the new maximum.
                GameHandler.instance.playerLiving.health = _health;

                GameHandler.instance.playerLiving.BlockChance = _regnerateBlockChance;

                GameHandler.instance.playerLiving.KnifeDamage = _knifeDmg;
            }
        }
    }
}
