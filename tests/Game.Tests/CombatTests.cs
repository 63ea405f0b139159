// Jobs 4-6: melee, bow and throwing knife against enemies spawned from the console.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>Starts the home base, waits for the sword in the right hand, opens the console and spawns name.</summary>
    static (Commands host, EnemyBase enemy) StartWith(string name)
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1.5");
        host.Run("key C");
        host.Run("type spawn " + name);
        host.Run("wait 0.3");
        return (host, GameObject.Find(name + "(Clone)").GetComponent<EnemyBase>());
    }

    /// <summary>Puts the right hand on the enemy, lifts it and brings the sword down through it.</summary>
    static void Slash(Commands host, string enemy)
    {
        host.Run("hand R at " + enemy);
        host.Run("swing R 0 0.8 0");
        host.Run("swing R 0 -0.4 0");
    }

    [Fact]
    public void SwordSwungThroughAnEnemyTakesTheSwordDamageAndKillsItWithItsDrops()
    {
        var (host, walker) = StartWith("enemy_walker");
        var player = GameHandler.instance.playerLiving;
        Assert.Same(GameHandler.instance.itemInRightController.gameObject, GameObject.Find("PlayerSword"));

        Slash(host, "enemy_walker(Clone)");
        Assert.Equal(10 - player.SwordDamage, walker.health);
        Assert.Contains(TestHost.Screen(), l => l == "[text] hit_splash(Clone): 5");

        host.Run("wait 0.8");
        Slash(host, "enemy_walker(Clone)");
        host.Run("wait 0.1");
        Assert.True(walker == null);
        Assert.Equal(1, player.currentKills);
        Assert.NotEmpty(Object.FindObjectsOfType<Coin>());
    }

    [Fact]
    public void SlowTouchDealsNothingAndACritDealsTwoPointThreeTimes()
    {
        var (host, target) = StartWith("enemy_target");
        host.Run("hand R 0 0.9 0.6");
        for (int i = 0; i < 40; i++)
        {
            host.Run("swing R 0 -0.01 0");
        }
        Assert.Equal(1000, target.health);

        host.Run("type player swordcritchance 100");
        host.Run("hand R 0 1.3 0.6");
        host.Run("swing R 0 -0.3 0");
        host.Run("swing R 0 -0.6 0");
        Assert.Equal(1000 - 12, target.health);
        Assert.Contains(TestHost.Screen(), l => l == "[text] hit_splash(Clone): 12");
    }
}
