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
