// Job 1: start the game. The home base loads with the base stats, the HUD and the console's hint.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    const string Hint = "Hide this hint by pressing H";

    [Fact]
    public void HomeBaseStartsWithBaseStatsHudAndTheHintThatHStaysHidden()
    {
        var data = TestHost.NewDataFolder();
        var host = TestHost.Start(data);
        host.Run("wait 1");

        // GameHandler is the instance, and ProgressHandler.ApplyProgress gave the base stats.
        var gh = GameHandler.instance;
        Assert.NotNull(gh);
        Assert.Same(gh, Object.FindObjectOfType<GameHandler>());
        var player = gh.playerLiving;
        Assert.Equal(5, player.SwordDamage);
        Assert.Equal(3, player.KnifeDamage);
        Assert.Equal(6, player.health);
        Assert.Equal(6, player.maxHealth);
        Assert.Equal(CURRENT_FLOOR.OVERGROWN_DUNGEON_I, gh.currentFloor);

        // UI_HP: three full hearts for 6 health; PlayerStatsUI: cash and keys.
        var hearts = gh.playerStatsUI.playerHP.GetComponentsInChildren<Image>();
        Assert.Equal(3, hearts.Length);
        Assert.All(hearts, h => Assert.Equal("heart_full", h.sprite.name));
        Assert.Equal("0", gh.playerStatsUI.textCash.text);
        Assert.Equal("0", gh.playerStatsUI.textKeys.text);

        // The console's hint label shows until H hides it; the choice is saved.
        var screen = TestHost.Screen();
        Assert.Contains(screen, l => l.Contains(Hint));
        Assert.Contains(screen, l => l.Contains("heart_full"));
        host.Run("key H");
        host.Run("wait 0.1");
        Assert.DoesNotContain(TestHost.Screen(), l => l.Contains(Hint));
        Assert.Equal(0, PlayerPrefs.GetInt("streamInfosOverlay", 1));

        // A restart on the same data keeps it hidden, and the stats start the same.
        host = TestHost.Start(data);
        host.Run("wait 1");
        Assert.DoesNotContain(TestHost.Screen(), l => l.Contains(Hint));
        Assert.Equal(6, GameHandler.instance.playerLiving.health);
        Assert.Equal(5, GameHandler.instance.playerLiving.SwordDamage);
    }
}
