// Job 14: the developer console. Typed commands change the player's state as their messages say.
using System.Linq;
using Xunit;

public class ConsoleTests
{
    static string Message()
    {
        return TestHost.Screen().Where(l => l.StartsWith("[label] ")).Last();
    }

    [Fact]
    public void TypedCommandsChangeCashAndMaxHealthAndUnknownGivesTheError()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        host.Run("key C");
        var player = GameHandler.instance.playerLiving;

        host.Run("type player cash 55");
        Assert.Equal("[label] Set player cash to 55", Message());
        Assert.Equal(55, player.currentCash);
        host.Run("type applyupgrade GOLD_INGOT");
        Assert.Equal("[label] Applied upgrade GOLD_INGOT successfully", Message());
        Assert.Equal(155, player.currentCash);
        host.Run("wait 0.1");
        Assert.Equal("155", GameHandler.instance.playerStatsUI.textCash.text);

        host.Run("type player maxhealth 20");
        Assert.Equal("[label] Set Player max Health to 20", Message());
        host.Run("type player maxhealth 101");
        Assert.Equal("[label] Max Health value is too large!", Message());
        Assert.Equal(20, player.maxHealth);
        host.Run("type applyupgrade golden_heart");
        Assert.Equal(22, player.maxHealth);

        // A bare prefix is refused, and the home base has no shop to teleport to; the console takes each next command.
        host.Run("type player");
        Assert.Equal("[label] ERROR: COULD NOT PARSE COMMAND!", Message());
        host.Run("type debug teleportshop");
        Assert.Equal("[label] Could not teleport to shop room (not found)", Message());

        host.Run("type teleport home");
        Assert.Equal("[label] ERROR: COULD NOT PARSE COMMAND!", Message());
    }
}
