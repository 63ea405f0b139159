// Job 16: world objects. A plate pressed by the player kills its receiver's targets, and spikes hurt the player.
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldObjectTests
{
    /// <summary>The building block id placed at pos, as the generator places a room's extra object.</summary>
    static GameObject Place(string id, Vector3 pos)
    {
        return Object.Instantiate(Prefabs.Get("block_" + id), pos, Quaternion.identity);
    }

    [Fact]
    public void PlatePressedByThePlayerKillsItsReceiversTargetsAndSpikesHurtThePlayer()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var player = GameHandler.instance.playerLiving;
        var plate = Place("pressure_plate", new Vector3(-6, 0, -8));
        // A once-only plate, touched by a hand first: the hand does not use up its one press.
        plate.GetComponentInChildren<ButtonActivator>().pressOnce = true;
        host.Run("hand R at Plate");
        host.Run("wait 0.1");
        var gate = plate.GetComponentInChildren<ButtonReceiverKill>().livingBases.Single();
        host.Run("move -6 0 -8");
        host.Run("wait 0.2");
        Assert.True(gate != null && gate.health < 0);
        host.Run("wait 0.5");
        Assert.True(gate == null);

        // Spikes start up, hurt through their damage collider every hit cooldown, then go down for 2 s.
        var spikes = Place("spikes", new Vector3(8, 0, -8)).GetComponent<Spikes>();
        host.Run("move 8 0 -8");
        host.Run("wait 1");
        Assert.InRange(player.health, 3, 4);
        host.Run("wait 1.2");
        int health = player.health;
        host.Run("wait 1.5");
        Assert.False(spikes.dmgCollider.enabled);
        Assert.Equal(health, player.health);
        Assert.Equal(-0.4f, spikes.transform.position.y, 3);

        // A moving wall switched off and on mid-stroke keeps its rest and comes back to it.
        host.Run("move 8 0 -2");
        var wall = Place("moving_wall", new Vector3(8, 0, 2));
        host.Run("wait 1.5");
        wall.SetActive(false);
        wall.SetActive(true);
        host.Run("wait 4.3");
        Assert.Equal(2f, wall.transform.position.z, 2);

        // The old proximity door, locked: the player passing from its positive z side leaves it shut.
        var door = Kit.Obj("ProximityDoor", (Transform)null, new Vector3(-12, 0, 8));
        Kit.Obj("Leaf", door);
        Kit.Box(door, new Vector3(2, 3, 2), true, new Vector3(0, 1.5f, 0));
#pragma warning disable CS0612 // the old door, kept in the code though no room uses it
        Kit.Add<DoorProximityOpen>(door, d => d.correspondingLock = Kit.Add<Lock>(Kit.Obj("DoorLock")));
#pragma warning restore CS0612
        host.Run("move -12 0 8.5");
        host.Run("wait 0.2");
        host.Run("move -12 0 14");
        host.Run("wait 0.3");
        Assert.InRange(Quaternion.Angle(Quaternion.identity, door.transform.GetChild(0).localRotation), 0f, 1f);
    }

    [Fact]
    public void SpikesTurnedOffByTheirPlateNoLongerHurt()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        Place("receiver_spikes", new Vector3(8, 0, -8));
        host.Run("wait 0.1");
        host.Run("move 8 0 -8");
        host.Run("wait 0.5");
        host.Run("move 8 0 -12");
        host.Run("wait 5"); // the running cycle ends, then the spikes sink for good
        host.Run("move 8 0 -6");
        host.Run("wait 3");
        Assert.Equal(6, GameHandler.instance.playerLiving.health);
    }

    [Fact]
    public void WoodBarricadeBreaksAtTheFirstHitAndAChandelierHitByTheSwordFallsHurtsThePlayerAndBreaksAPotNearIt()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        var barricade = Place("wood_barricade", new Vector3(-12, 0, -12)).GetComponent<WoodBarricade>();
        host.Run("wait 0.1");
        barricade.DoHit(GameHandler.instance.playerLiving.gameObject, GameHandler.instance.playerLiving.SwordDamage, ATTACKTYPE.SWORD);
        host.Run("wait 0.1");
        Assert.True(barricade == null);

        var chandelier = Place("chandelier", new Vector3(-8, 0, -8)).GetComponentInChildren<Chandelier>();
        var pot = Place("pot", new Vector3(-7, 0, -8));
        host.Run("move -8 0 -9");
        host.Run("wait 0.5");
        host.Run("hand R at Chandelier");
        host.Run("swing R 0 0.8 0");
        host.Run("swing R 0 -0.4 0");
        host.Run("wait 2");
        Assert.True(chandelier.transform.position.y < 0.5f);
        Assert.Equal(5, GameHandler.instance.playerLiving.health);
        Assert.True(pot == null);

        // Grass on a ledge 1 up is cut by the sword as grass on the ground is.
        var grass = Place("grass", new Vector3(-8, 1, -10)).GetComponent<GrassCut>();
        host.Run("wait 0.1");
        host.Run("hand R at block_grass(Clone)");
        host.Run("swing R 0 0.6 0");
        host.Run("swing R 0 -0.6 0");
        Assert.Contains(grass, GameHandler.instance.grassCutUpdateList);

        // In New Game+ a locked chest may be gone at start; its lock, where it stays, opens nothing later.
        GameHandler.instance.playerLiving.newGamePlusLevel = 4;
        var chest = Place("chest_locked", new Vector3(-10, 0, -12));
        var chestLock = chest.GetComponentInChildren<Lock>();
        chestLock.transform.SetParent(null);
        host.Run("wait 0.1");
        Assert.True(chest == null);
        chestLock.GetComponent<LivingBase>().DoHit(GameHandler.instance.playerLiving.gameObject, 1);
        host.Run("wait 0.1");
        Assert.Equal(0, GameHandler.instance.unlockHandler.ChestsOpened);
    }

    [Fact]
    public void StartItemShowsOnTheFirstFloorWithLuck()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        ProgressHandler.START_ITEM_IN_STARTROOM = true; // as the ADV_LUCK progress item sets it
        var startItem = Place("start_item", new Vector3(3, 0, 3));
        host.Run("wait 0.1");
        Assert.True(startItem.transform.Find("Item").gameObject.activeSelf);
    }
}
