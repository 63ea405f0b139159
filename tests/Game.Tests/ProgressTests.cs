// Job 11: the shop; job 12: persistent progress.
using System.Globalization;
using System.Linq;
using UnityEngine;
using VRTK;
using Xunit;

public class ProgressTests
{
    static void Console(Commands host, string command)
    {
        host.Run("key C");
        host.Run("type " + command);
        host.Run("key C");
    }

    /// <summary>Puts the left hand inside the stand's box, beside its item.</summary>
    static void TouchStand(Commands host, GameObject stand)
    {
        // Puts the hand 0.25 along x and 0.2 along z from the stand's origin, at height 1.1. For a
        // stand at (6, 0, -10) this sends "hand L 6.25 1.1 -9.8".
        var p = stand.transform.position;
        // InvariantCulture keeps a dot as the decimal separator in the command text under any
        // system locale.
        host.Run(string.Format(CultureInfo.InvariantCulture, "hand L {0} 1.1 {1}", p.x + 0.25f, p.z + 0.2f));
        // Gives the hand a tenth of a second in the box before the caller presses the trigger.
        host.Run("wait 0.1");
    }

    [Fact]
    public void BuyingFromAStandTakesThePriceFromCashAndFreesTheItem()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        // Runs the input lines in order before the console teleports the player to the shop.
        foreach (var l in new[] { "wait 1", "move 0 0 8", "wait 3", "press R trigger", "wait 0.1", "release R trigger", "wait 8" })
        {
            host.Run(l);
        }
        Console(host, "debug teleportshop");
        Console(host, "player cash 100");
        host.Run("wait 0.5");

        // The generated shop room's stands hold frozen items with their price.
        var player = GameHandler.instance.playerLiving;
        // Picks the active shop stand nearest the player; First throws if the shop room has none.
        var stand = Engine.SceneObjects.Where(g => g.activeInHierarchy && g.name == "shop_stand")
            .OrderBy(g => Vector3.Distance(g.transform.position, player.transform.position)).First();
        var item = stand.GetComponentInChildren<ItemBase>();
        Assert.True(item.currentlyInShop);
        Assert.False(item.GetComponent<VRTK_InteractableObject>().isGrabbable);
        // The price is read before buying, because both later checks use it. With a price of 30,
        // cash drops from 100 to 70 and CashSpendInShop becomes 30.
        int price = item.PriceInShop;
        Assert.True(price > 0);

        TouchStand(host, stand);
        host.Run("press L trigger");
        host.Run("release L trigger");

        Assert.Equal(100 - price, player.currentCash);
        Assert.Equal(price, GameHandler.instance.unlockHandler.CashSpendInShop);
        Assert.False(item.currentlyInShop);
        // A bought item ends up unparented, grabbable and with no rigidbody constraints, the
        // reverse of the frozen state checked above.
        Assert.Null(item.transform.parent);
        Assert.True(item.GetComponent<VRTK_InteractableObject>().isGrabbable);
        Assert.Equal(RigidbodyConstraints.None, item.GetComponent<Rigidbody>().constraints);
    }

    [Fact]
    public void BuyingAProgressItemSpendsAncientCoinsAndRaisesItsStatAlsoAfterARestart()
    {
        // The folder is kept so the second Start below reads the same saved PlayerPrefs.
        var data = TestHost.NewDataFolder();
        var host = TestHost.Start(data);
        host.Run("wait 1");
        Console(host, "player ancientcoins 50");

        // Into the explorer's shop bubble; holding the trigger a second buys its first item.
        host.Run("move -14 0 4");
        host.Run("wait 1");
        host.Run("press R trigger");
        host.Run("wait 1.5");
        host.Run("release R trigger");

        var handle = Object.FindObjectOfType<PlayerSwordHandle>().GetComponent<MeshFilter>();
        // 50 coins minus 3 leaves 47, and the sword damage rises from the base of 5 to 6.
        Assert.Equal(47, GameHandler.instance.playerLiving.GlobalAncientCoins);
        Assert.Equal(1, PlayerPrefs.GetInt("progress_shop_explorer"));
        Assert.Equal(6, GameHandler.instance.playerLiving.SwordDamage);
        Assert.Equal("handle_1", handle.sharedMesh.name);

        // Restarts on the same data, so coins, damage and handle mesh must come back from what was
        // saved.
        host = TestHost.Start(data);
        host.Run("wait 1");
        handle = Object.FindObjectOfType<PlayerSwordHandle>().GetComponent<MeshFilter>();
        Assert.Equal(47, GameHandler.instance.playerLiving.GlobalAncientCoins);
        Assert.Equal(6, GameHandler.instance.playerLiving.SwordDamage);
        Assert.Equal("handle_1", handle.sharedMesh.name);
    }

    /// <summary>
    /// Spawns the prefab "block_" plus id at (x, 0, z) with no rotation.
    /// </summary>
    static GameObject Block(string id, float x, float z)
    {
        return Object.Instantiate(Prefabs.Get("block_" + id), new Vector3(x, 0, z), Quaternion.identity);
    }

    [Fact]
    public void TooLittleCashBuysNothingButAStoreVoucherMakesTheItemFree()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        Block("shopkeeper", 6, -7);
        var stand = Block("shop_stand", 6, -10);
        host.Run("wait 0.1");
        var item = stand.GetComponentInChildren<ItemBase>();
        var player = GameHandler.instance.playerLiving;

        TouchStand(host, stand);
        host.Run("press L trigger");
        host.Run("release L trigger");
        // A new data folder starts the player with 0 cash, so the first press buys nothing.
        Assert.True(item.currentlyInShop);

        Console(host, "applyupgrade STORE_VOUCHER");
        Assert.Equal(0, item.PriceInShop);
        // Moves the hand away to the origin before touching the stand again, so the second touch
        // starts fresh.
        host.Run("hand L 0 1 0");
        TouchStand(host, stand);
        host.Run("press L trigger");
        Assert.False(item.currentlyInShop);
        Assert.Equal(0, player.currentCash);
        // The voucher is used up by the purchase, and cash stays 0 because the price was 0.
        Assert.Equal(0, player.freeStoreItems);
    }

    [Fact]
    public void KillingTheShopkeeperFreesItemsAndRaisesPricesTheBlackMarketSellsAndKillingItsKeeperRemovesItsStand()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var keeper = Block("shopkeeper", 6, -7);
        var stand = Block("shop_stand", 6, -10);
        var black = Block("blackmarket", -6, -10);
        // A second ordinary stand, used only to count its buy sound.
        var bought = Block("shop_stand", 2, -10);
        host.Run("wait 0.1");
        var item = stand.GetComponentInChildren<ItemBase>();
        var blackStand = black.GetComponentInChildren<BuyItem>();
        var player = GameHandler.instance.playerLiving;

        Console(host, "player cash 60");
        var blackItem = blackStand.GetComponentInChildren<ItemBase>();
        TouchStand(host, blackStand.gameObject);
        host.Run("press L trigger");
        host.Run("release L trigger");
        Assert.Equal(60 - blackItem.PriceInShop, player.currentCash);
        Assert.False(blackItem.currentlyInShop);
        // A stand already bought from plays its buy sound once: not again when the shopkeeper dies.
        TouchStand(host, bought);
        host.Run("press L trigger");
        host.Run("release L trigger");
        var sources = AudioManager.instance.GetComponentsInChildren<AudioSource>();
        // Exactly one audio source sits at that stand's position after the buy.
        Assert.Single(sources, s => s.transform.position == bought.transform.position);

        // 100 damage is dealt to both keepers from the player's object.
        keeper.GetComponent<LivingBase>().DoHit(player.gameObject, 100);
        black.GetComponent<LivingBase>().DoHit(player.gameObject, 100);
        host.Run("wait 0.1");
        Assert.False(item.currentlyInShop);
        Assert.True(item.GetComponent<VRTK_InteractableObject>().isGrabbable);
        // One killed shopkeeper gives a price multiplier of 1.5.
        Assert.Equal(1.5f, player.shopPriceMultiplier);
        Assert.Equal(1, GameHandler.instance.unlockHandler.ShopkeepersKilled);
        // Unity's overloaded == makes a destroyed object equal null, so this checks that the stand
        // was destroyed.
        Assert.True(blackStand == null);
        sources = AudioManager.instance.GetComponentsInChildren<AudioSource>();
        Assert.Single(sources, s => s.transform.position == bought.transform.position);
    }

    [Fact]
    public void AStatisticPastItsThresholdUnlocksAtStartAndTheOpenCompendiumShowsItWhenPointedAt()
    {
        var data = TestHost.NewDataFolder();
        var host = TestHost.Start(data);
        host.Run("wait 1");
        // Sets the statistic in the first run; the second Start must read it and unlock
        // STORE_VOUCHER.
        GameHandler.instance.unlockHandler.CashSpendInShop = 100;
        host = TestHost.Start(data);
        host.Run("wait 1");
        var all = GameHandler.instance.progressHandler.GetAllUpgrades().Select(u => u.upgrade).ToList();
        Assert.Equal(1, PlayerPrefs.GetInt("unlocked_STORE_VOUCHER"));

        host.Run("move 14 0 2");
        host.Run("wait 0.5");
        // The upgrade's index in GetAllUpgrades selects which compendium pickup clone to point at.
        host.Run("point compendium_pickup(Clone) " + all.IndexOf(ITEM_UPGRADES.STORE_VOUCHER));
        // Unlocked but not yet found shows this text instead of the name.
        Assert.Contains("[text] PickupDesc: YOU HAVE NOT FOUND THIS ITEM YET", TestHost.Screen());
        // GOLD_INGOT stays locked and shows its threshold of 500 coins.
        host.Run("point compendium_pickup(Clone) " + all.IndexOf(ITEM_UPGRADES.GOLD_INGOT));
        Assert.Contains("[text] PickupName: LOCKED", TestHost.Screen());
        Assert.Contains("[text] PickupDesc: SPEND 500 COINS IN SHOPS", TestHost.Screen());
    }

    [Fact]
    public void ASacrificeTakesOneHealthForBothTriggersWhenTwoPlayerCollidersAreAtTheStatue()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        Object.Instantiate(Prefabs.Get("block_sacrifice_statue"), new Vector3(-6, 0, -8), Quaternion.identity);
        // A second player collider comes in with the body; both triggers still sacrifice once.
        Kit.Box(Kit.Obj("HeadCollider", GameHandler.instance.playerLiving.gameObject, null, "Player"), new Vector3(0.2f, 0.2f, 0.2f), true);
        foreach (var l in new[] { "move -5.2 0 -8", "wait 0.2", "press L trigger", "wait 0.1", "press R trigger", "wait 0.1" })
        {
            host.Run(l);
        }
        // Base health of 6 minus one sacrifice gives 5, even with both triggers pressed.
        Assert.Equal(5, GameHandler.instance.playerLiving.health);
    }

    [Fact]
    public void TheGuidesLinearBubbleTakesOnePressATextWithTwoPlayerCollidersAndWithoutRestartShowsItsLastTextAgain()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var bubble = Kit.FindAny("GuideBubble").GetComponent<SpeechBubble>();
        // With restart turned off, leaving the bubble and coming back keeps its place in the text
        // sequence.
        bubble.restartLinearAfterLeave = false;
        // A second player collider comes in with the body; one press still moves on by one text, so
        // the guide has not finished (raised the global progress) after the first of its two.
        Kit.Box(Kit.Obj("HeadCollider", GameHandler.instance.playerLiving.gameObject, null, "Player"), new Vector3(0.2f, 0.2f, 0.2f), true);
        // Recorded so the check below can show that one press did not finish the guide.
        int progress = GameHandler.instance.playerLiving.GlobalProgress;
        foreach (var l in new[] { "move 2 0 5", "wait 2", "press R trigger", "release R trigger", "wait 2" })
        {
            host.Run(l);
        }
        Assert.Equal(progress, GameHandler.instance.playerLiving.GlobalProgress);
        // The second press reaches the last text; the player then walks off to z 12 and back.
        foreach (var l in new[] { "press R trigger", "release R trigger", "wait 0.5", "move 2 0 12", "wait 0.5", "move 2 0 5", "wait 2" })
        {
            host.Run(l);
        }
        // With no restart, the bubble shows its last text again on return.
        Assert.Equal("BRING BACK ANCIENT COINS FOR THE SHOPS.", bubble.textMesh.text);
    }
}
