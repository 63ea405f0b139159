// Job 13: settings. A clicked setting moves to its next option, is saved and applied, and is kept after a restart.
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void ClickedSettingIsSavedAndAppliedAgainInANewScene()
    {
        var data = TestHost.NewDataFolder();
        var host = TestHost.Start(data);
        host.Run("wait 1");
        Assert.Contains(TestHost.Screen(), l => l.Contains("Hide this hint"));

        host.Run("click setting_spectator_cam");
        host.Run("click setting_movement_controller");
        host.Run("wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("spectator_cam", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("movement_controller", -1));
        Assert.Equal(0, PlayerPrefs.GetInt("movement_turnmode", -1));
        Assert.True(Settings.specCam);
        Assert.DoesNotContain(TestHost.Screen(), l => l.Contains("Hide this hint"));

        // A new start reads the indices and applies them again.
        host = TestHost.Start(data);
        host.Run("wait 1");
        var gh = GameHandler.instance;
        var settings = gh.inventory.settingsObject;
        Assert.Equal("ON", settings.GetSetting("spectator_cam").GetValue());
        Assert.True(Settings.specCam);
        Assert.True(gh.spectatorCam.activeSelf);
        Assert.DoesNotContain(TestHost.Screen(), l => l.Contains("Hide this hint"));
        // Right hand moves, the left one turns.
        Assert.True(settings.vrtkMovementRight.activeSelf);
        Assert.False(settings.vrtkMovementLeft.activeSelf);
        Assert.True(settings.vrtkSnapTurningLeft.gameObject.activeSelf);
        Assert.False(settings.vrtkSnapTurningRight.gameObject.activeSelf);
        host.Run("press L button2");
        host.Run("wait 0.1");
        Assert.Contains("[text] Label: RIGHT TOUCHPAD", TestHost.Screen());
    }
}
