// Job 15: the room editor. A room edited, saved and opened again keeps its tiles, extra objects, enemies and probability.
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class EditorTests
{
    [Fact]
    public void RoomEditedSavedAndOpenedAgainKeepsTilesExtraObjectsAndEnemies()
    {
        var data = TestHost.NewDataFolder();
        var file = Path.Combine(data, "edited.room");
        var host = TestHost.Start(data, true, "--size", "3x2");
        host.Run("wait 2");
        // The camera looks straight down at the origin, 45 pixels a unit: tile (1,0) is at 1140,540.
        foreach (var c in new[]
        {
            "mouse 1140 540", "mouseclick 0", "key R", "choose RoomFlags dark", "choose RoomFlags water", "choose GroundType wood", "click IsDoor", "click pillar", "choose RoomType default", "choose Probability 0.4",
            "click ExtraObjectsMode", "choose Category PROPS", "click spikes", "mouse 1140 720", "wait 0.1", "mouseclick 0",
            "choose Category MOBS", "click enemy_spawn", "mouse 1320 540", "wait 0.1", "mouseclick 0", "mouseclick 1", "click walker",
        })
        {
            host.Run(c);
        }
        TestHost.Answer(file);
        host.Run("click Save");
        Assert.Contains("\"possibleEnemies\":[\"walker\"]", File.ReadAllText(file));
        Assert.Contains("\"probability\":0.4", File.ReadAllText(file));

        host = TestHost.Start(data, true);
        host.Run("wait 2");
        TestHost.Answer(file);
        host.Run("click Open");
        host.Run("wait 1");

        var room = ModdingHandlerRooms.instance.currentWorldGenerator.roomCreator.roomFile;
        Assert.Equal("default", room.type);
        Assert.Equal(0.4f, room.probability);
        Assert.Equal(6, room.tiles.Length);
        var tile = room.GetTileAt(1, 0);
        Assert.Equal(("wood", 90, true), (tile.ground, tile.rot, tile.isDoor));
        Assert.Equal(new[] { "ground", "pillar" }, tile.possibleTiles);
        var extra = Object.FindObjectsOfType<ExtraObject>().Single();
        Assert.Equal(("spikes", new Vector3(4, 0, 4)), (extra.extraObjects.identifier, extra.transform.position));
        var enemy = ModdingHandlerRooms.instance.enemyInfos.Single();
        Assert.Equal(new Vector3(8, 0, 0), enemy.Key.transform.position);
        Assert.Equal(new[] { "walker" }, enemy.Value.possibleEnemies);
        var screen = TestHost.Screen();
        Assert.Contains("[text] Name: spikes", screen);
        Assert.Contains("[text] EditorInfo: walker", screen);
        Assert.Contains("[text] FlagsText: dark, water", screen);
        Assert.Contains("[text] ProbabilityValue: 40%", screen);
        Assert.Contains("[dropdown] RoomType: default (start, boss1, boss2, default, shop, challenge, unlock, secret, corridor_var_uniform, corridor_var_directional)", screen);

        // An empty file opens nothing and leaves the room; a picked object deleted stays gone after a room rotation.
        var empty = Path.Combine(data, "empty.room");
        File.WriteAllText(empty, "");
        TestHost.Answer(empty);
        host.Run("click Open");
        Assert.Equal("spikes", Object.FindObjectsOfType<ExtraObject>().Single().extraObjects.identifier);
        foreach (var c in new[] { "click ExtraObjectsMode", "mouse 1140 720", "wait 0.1", "mouseclick 0", "key Delete", "click Rotate" })
        {
            host.Run(c);
        }
        Assert.Empty(Object.FindObjectsOfType<ExtraObject>());

        // In VR, opening a file twice keeps one set of controller handlers: button two still turns on hand-move mode.
        ModdingHandlerRooms.instance.VR_MODE = true;
        foreach (var c in new[] { "click Open", "wait 1", "click Open", "wait 1", "click ExtraObjectsMode", "click ExtraObjectsMode", "choose Category DECO", "click crate", "hand R 2 1 2", "press R button2", "wait 0.1" })
        {
            TestHost.Answer(file);
            host.Run(c);
        }
        Assert.Equal(new Vector3(2, 1, 2), ModdingHandlerRooms.instance.currentActiveObject.transform.position);

        // With a tiles handler, a block with no mesh gets a marker colored from its own name.
        host.Run("key Escape");
        var tiles = new GameObject("TilesHandler").AddComponent<ModdingHandlerTiles>();
        tiles.noMeshfilterObj = ModdingHandlerRooms.instance.noMeshfilterObj;
        host.Run("choose Category ITEMS");
        host.Run("click item_spawn");
        var hash = MD5.HashData(Encoding.UTF8.GetBytes("item_spawn"));
        Assert.Equal(new Color(hash[0] / 255f, hash[1] / 255f, hash[2] / 255f, 0.3f), tiles.currentActiveSelectObj.GetComponentInChildren<MeshRenderer>().material.color);
    }
}
