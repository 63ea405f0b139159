// Job 18: HUD and info panels. Touching an item shows its highlight panel; grabbing it hides the panel.
using Xunit;

public class HudTests
{
    [Fact]
    public void TouchingAnItemShowsItsPanelAndGrabbingItHidesIt()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        // key C toggles the console, so the pair around the spawn opens it for the typed command
        // and closes it again.
        host.Run("key C");
        host.Run("type spawn potion_health");
        host.Run("key C");
        host.Run("wait 1");

        // The hand only touches the potion here and the grip comes later, so these panel lines
        // come from touching alone.
        host.Run("hand L at potion_health(Clone)");
        host.Run("wait 0.3");
        var screen = TestHost.Screen();
        Assert.Contains("[text] PotionName: HEALTH POTION", screen);
        Assert.Contains("[text] Rarity: Uncommon", screen);
        Assert.Contains("[text] PotionValue: +4 HP", screen);

        host.Run("press L grip");
        host.Run("wait 0.3");
        // After the grip the left controller holds the item, and the panel's name line is gone.
        Assert.NotNull(GameHandler.instance.itemInLeftController);
        Assert.DoesNotContain("[text] PotionName: HEALTH POTION", TestHost.Screen());
    }

    [Fact]
    public void AShopItemsPanelShowsItsPriceWhenAffordable()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        host.Run("key C");
        host.Run("type generator test_od shop");
        // The cash of 100 is above the stand's price of 15, which is the affordable case this test
        // checks.
        host.Run("type player cash 100");
        host.Run("key C");
        host.Run("wait 1");

        host.Run("hand L at shop_stand");
        host.Run("wait 0.3");
        var screen = TestHost.Screen();
        Assert.Contains("[text] HelpText: PRESS TRIGGER TO BUY", screen);
        Assert.Contains("[text] Price: 15", screen);
    }
}
