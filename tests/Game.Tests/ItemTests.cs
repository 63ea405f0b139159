// Jobs 9 and 10: items (potions, keys, locks and chests) and the inventory's body slots.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    static void Run(Commands host, string format, params object[] args)
    {
        host.Run(string.Format(CultureInfo.InvariantCulture, format, args));
    }

    static void Console(Commands host, params string[] lines)
    {
        host.Run("key C");
        foreach (var l in lines)
        {
            host.Run("type " + l);
        }
        host.Run("key C");
    }

    /// <summary>The T nearest the headset: what the console just spawned in front of the player.</summary>
    static T Nearest<T>() where T : Component
    {
        var head = GameHandler.instance.playerHeadset.position;
        return Object.FindObjectsOfType<T>().OrderBy(t => Vector3.Distance(t.transform.position, head)).First();
    }

    /// <summary>Puts the sword away (button two on the weapon hand), then lowers the empty right hand slowly onto go and grips it.</summary>
    static void GrabRight(Commands host, GameObject go)
    {
        host.Run("press R button2");
        host.Run("release R button2");
        host.Run("wait 0.5");
        var p = go.transform.position;
        Run(host, "hand R {0} {1} {2}", p.x, p.y + 0.35f, p.z);
        host.Run("wait 0.2");
        for (int i = 0; i < 6; i++)
        {
            host.Run("swing R 0 -0.05 0");
        }
        host.Run("press R grip");
        host.Run("wait 0.1");
    }

    /// <summary>Grabs the bottle, pulls the cork with the left hand, holds the bottle upside down at the head.</summary>
    static void Drink(Commands host, ItemPotion potion)
    {
        GrabRight(host, potion.gameObject);
        var head = GameHandler.instance.playerHeadset.position;
        Run(host, "hand R {0} {1} {2}", head.x, head.y - 0.2f, head.z + 0.4f);
        host.Run("wait 0.1");
        var cork = potion.cork.transform.position;
        Run(host, "hand L {0} {1} {2}", cork.x, cork.y + 0.07f, cork.z);
        host.Run("press L grip");
        host.Run("swing L 0 0.1 0");
        Assert.True(potion.opened);
        host.Run("turn R 180 0 0");
        host.Run("wait 1.5");
        host.Run("release L grip");
    }

    /// <summary>Walks into the home base's entrance and presses the trigger on the dungeon map: the first floor of a run.</summary>
    static void FirstFloor(Commands host)
    {
        Run(host, "move {0} {1} {2}", HomeBase.EntrancePos.x, HomeBase.EntrancePos.y, HomeBase.EntrancePos.z);
        host.Run("wait 3");
        host.Run("press R trigger");
        host.Run("release R trigger");
        host.Run("wait 6");
    }

    [Fact]
    public void HealthPotionDrunkHealsAndAKeyOpensAChestThatSpawnsItsItemAPlainChestOpensOnAHit()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var player = GameHandler.instance.playerLiving;
        var plain = Object.Instantiate(Prefabs.Get("block_chest"), new Vector3(2, 0, 2), Quaternion.identity);
        host.Run("wait 0.5");
        var items = Object.FindObjectsOfType<ItemBase>().ToList();
        host.Run("hand R at block_chest(Clone)");
        host.Run("swing R 0 0.8 0");
        host.Run("wait 0.5");
        Assert.Equal(1, GameHandler.instance.unlockHandler.ChestsOpened);
        Assert.True(Vector3.Distance(Object.FindObjectsOfType<ItemBase>().Except(items).Single().transform.position, plain.transform.position) < 1f);
        Console(host, "player health 2", "spawn potion_health");
        host.Run("wait 1");

        Drink(host, Nearest<ItemPotion>());
        Assert.Equal(6, player.health);

        // A locked chest as a room places it; one key, use the lock.
        var chest = Object.Instantiate(Prefabs.Get("block_chest_locked"), new Vector3(0, 0, 2), Quaternion.identity).GetComponent<Chest>();
        Console(host, "player keys 1");
        host.Run("wait 0.5");
        var before = Object.FindObjectsOfType<ItemBase>().ToList();
        host.Run("hand L at Lock");
        host.Run("wait 0.1");
        host.Run("press L trigger");
        host.Run("release L trigger");
        host.Run("wait 0.5");
        Assert.Equal(0, player.currentKeys);
        Assert.True(chest.correspondingLock == null);
        Assert.True(chest != null);
        Assert.Equal(2, GameHandler.instance.unlockHandler.ChestsOpened);
        var spawned = Object.FindObjectsOfType<ItemBase>().Except(before).Single();
        Assert.True(Vector3.Distance(spawned.transform.position, chest.transform.position) < 1f);
    }

    [Fact]
    public void ItemReleasedInASlotStaysInItAcrossANewFloor()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        // The first floor of a run (the entrance empties the slots), then a potion into the right slot.
        FirstFloor(host);
        var entrance = GameObject.Find("spawn_entrance_dungeon");
        Assert.NotNull(entrance);
        Console(host, "spawn potion_health");
        host.Run("wait 1");
        var potion = Nearest<ItemPotion>();
        GrabRight(host, potion.gameObject);
        Assert.True(potion.grabbed);
        // The weapon hand holds a potion: button two leaves the put-away sword parked.
        host.Run("press R button2");
        host.Run("release R button2");
        host.Run("wait 0.5");
        Assert.Equal(Vector3.one * 1000f, GameObject.Find("PlayerSword").transform.position);
        host.Run("hand R at SlotRight");
        host.Run("release R grip");
        host.Run("wait 0.5");
        var slot = GameHandler.instance.inventory.GetSlotWithItem(potion.gameObject);
        Assert.NotNull(slot);
        Assert.True(potion.isInInventory);

        // A new floor (REROLL builds one at once, as the floor exit does).
        Console(host, "applyupgrade REROLL");
        host.Run("wait 6");
        Assert.True(entrance == null);
        Assert.NotNull(GameObject.Find("spawn_entrance_dungeon"));
        Assert.True(potion != null);
        Assert.Same(potion.gameObject, slot.objInSlot);
        Assert.True(Vector3.Distance(potion.transform.position, slot.transform.position) < 0.01f);

        // Grabbing it again takes it out.
        host.Run("hand R at SlotRight");
        host.Run("press R grip");
        host.Run("wait 0.1");
        Assert.True(potion.grabbed);
        Assert.False(potion.isInInventory);
        Assert.Null(slot.objInSlot);
    }

    [Fact]
    public void ReturningPotionTakesThePlayerBackToTheFloorEntrance()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        FirstFloor(host);
        var entrance = GameObject.Find("spawn_entrance_dungeon").transform.position;
        var rig = GameHandler.instance.cameraRig.transform;
        Run(host, "move {0} {1} {2}", entrance.x + 3, entrance.y, entrance.z);
        Console(host, "spawn potion_returning");
        host.Run("wait 1");
        Drink(host, Nearest<ItemPotion>());
        Assert.True(Vector3.Distance(rig.position, entrance) < 0.5f);
    }

    [Fact]
    public void GrabbedUpgradeIsAppliedFoundAndShownInTheInventory()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        Console(host, "spawn upgrade_ring");
        host.Run("wait 1");
        var item = Nearest<ItemUpgrade>();
        var upgrade = (ITEM_UPGRADES)System.Enum.Parse(typeof(ITEM_UPGRADES), item.displayName.Replace(" ", "_"));
        host.Run("hand L at upgrade_ring(Clone)");
        host.Run("press L grip");
        host.Run("wait 0.1");
        Assert.True(item == null);
        Assert.Equal(1, GameHandler.instance.GetUpgradeAmount(upgrade));
        Assert.Equal(1, PlayerPrefs.GetInt("found_" + upgrade));
        Assert.Equal(upgrade, GameHandler.instance.inventory.pickupsInInventory.Single().correspondingUpgrade);
    }
}
