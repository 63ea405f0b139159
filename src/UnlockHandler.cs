/*
 * Keeps lifetime statistics in PlayerPrefs and unlocks upgrades through the progress handler,
 * either when a statistic reaches its threshold or when certain dungeon floors are completed.
 * Start subscribes to every world generator's completion event and runs CheckUnlocks once. The
 * statistic setters do not run any checks, so thresholds are only tested when CheckUnlocks is
 * called.
 */
using UnityEngine;

public class UnlockHandler : MonoBehaviour
{
    /// <summary>
    /// Each statistic reads and writes PlayerPrefs directly under its own key, so there is no
    /// cached copy and a missing key reads as 0.
    /// </summary>
    public int ShopkeepersKilled
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_shopkeepers_killed", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_shopkeepers_killed", value);
        }
    }
    public int CashSpendInShop
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_cash_spend_in_shop", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_cash_spend_in_shop", value);
        }        
    }
    public int LocksOpened
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_locks_opened", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_locks_opened", value);
        }
    }
    public int PotsDestroyed
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_pots_destroyed", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_pots_destroyed", value);
        }
    }
    public int CashCollected
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_cash_collected", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_cash_collected", value);
        }
    }
    public int ChestsOpened
    {
        get
        {
            return PlayerPrefs.GetInt("statistics_chests_opened", 0);
        }
        set
        {
            PlayerPrefs.SetInt("statistics_chests_opened", value);
        }
    }


    void Start()
    {
        // register all dungeons to callback when completed
        foreach (WorldGeneratorEvolved wge in GameHandler.instance.worldGeneratorList)
        {
            wge.DungeonCompleted += _x_DungeonCompleted;
        }


        // unlock objects on start, for example when continueing a saved game
        CheckUnlocks();
    }

    private void _x_DungeonCompleted(CURRENT_FLOOR floor)
    {
        // Only four floors grant an item; the other listed floors and any floor not listed do
        // nothing.
        switch (floor)
        {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
                UnlockItem(ITEM_UPGRADES.CAFFEINE_PILLS);
                break;
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_II:
                UnlockItem(ITEM_UPGRADES.DUNGEON_MAP);
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
                UnlockItem(ITEM_UPGRADES.REROLL);
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_II:
                UnlockItem(ITEM_UPGRADES.ETERNAL_FOCUS);
                break;
            case CURRENT_FLOOR.SLIME_LAIR:
            case CURRENT_FLOOR.NECROMANCERS_TOMB:
            case CURRENT_FLOOR.INFERNAL_DUNGEON_II:
            case CURRENT_FLOOR.MAGMA_CHAMBERS:
                break;
        }
    }

    public void CheckUnlocks()
    {
        // The checks are independent, so one call can unlock several items: 500 spent in the shop
        // passes both the 100 and the 500 threshold.
        if (LocksOpened >= 10)
        {
            UnlockItem(ITEM_UPGRADES.GOLDEN_KEY);
        }
        if (CashSpendInShop >= 100)
        {
            UnlockItem(ITEM_UPGRADES.STORE_VOUCHER);
        }
        if (PotsDestroyed >= 100)
        {
            UnlockItem(ITEM_UPGRADES.LUCKY_POT);
        }
        if (CashSpendInShop >= 500)
        {
            UnlockItem(ITEM_UPGRADES.GOLD_INGOT);
        }
        if (ShopkeepersKilled >= 1)
        {
            UnlockItem(ITEM_UPGRADES.CORRUPTED_HEART);
        }
    }

    private void UnlockItem(ITEM_UPGRADES u)
    {
        // Only sets the flag; nothing here clears it, so an unlock does not depend on the
        // statistics staying above their thresholds.
        GameHandler.instance.progressHandler.GetUpgrade(u).Unlocked = true;
    }
}
