// Jobs 2, 3 and 17: generate a floor from the dungeon entrance, complete it and go on, the maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    /// <summary>Home base start, walk into the dungeon entrance, press the trigger on the dungeon map.</summary>
    static Commands EnterDungeon()
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        host.Run("move 0 0 8");
        host.Run("wait 3");
        host.Run("press R trigger");
        host.Run("wait 4");
        return host;
    }

    /// <summary>The room types reached from the start room, walking tile to tile where no wall stands between.</summary>
    static HashSet<string> RoomsReachedFromStart((RoomCreator.RoomFile.TileInRoom t, RoomCreator.RoomFile r)[,] w)
    {
        bool Solid(int x, int z) => x >= 0 && z >= 0 && x < w.GetLength(0) && z < w.GetLength(1) && w[x, z].t.tileId != "empty" && w[x, z].t.tileId != "blocked";
        var todo = new Queue<(int, int)>();
        var seen = new HashSet<(int, int)>();
        for (int x = 0; x < w.GetLength(0); x++)
            for (int z = 0; z < w.GetLength(1); z++)
                if (w[x, z].r != null && w[x, z].r.type == "start" && seen.Add((x, z)))
                    todo.Enqueue((x, z));
        while (todo.Count > 0)
        {
            var (x, z) = todo.Dequeue();
            foreach (var (nx, nz) in new[] { (x + 1, z), (x - 1, z), (x, z + 1), (x, z - 1) })
            {
                // Same room, corridor to corridor, or through a door.
                if (Solid(nx, nz) && (w[x, z].r == w[nx, nz].r || w[x, z].t.isDoor || w[nx, nz].t.isDoor) && seen.Add((nx, nz)))
                    todo.Enqueue((nx, nz));
            }
        }
        return new HashSet<string>(seen.Where(p => w[p.Item1, p.Item2].r != null).Select(p => w[p.Item1, p.Item2].r.type));
    }

    [Fact]
    public void DungeonEntranceGeneratesAConnectedFloorWithThePlayerAtTheEntrance()
    {
        EnterDungeon();
        var gh = GameHandler.instance;
        Assert.Same(gh.worldGenOvergrown, gh.currentWorldGenerator);
        var world = gh.currentWorldGenerator.GetWorld();
        var types = new List<(RoomCreator.RoomFile.TileInRoom, RoomCreator.RoomFile)>();
        foreach (var cell in world)
            types.Add(cell);
        var rooms = types.Where(c => c.Item2 != null).Select(c => c.Item2.type).Distinct().ToList();
        Assert.Contains("start", rooms);
        Assert.Contains("boss1", rooms);
        Assert.Contains(types, c => c.Item2 == null && c.Item1.tileId.StartsWith("corridor"));
        var reached = RoomsReachedFromStart(world);
        Assert.Contains("boss1", reached);
        Assert.Empty(rooms.Except(reached).Except(new[] { "secret" }));

        var entrance = GameObject.Find("spawn_entrance_dungeon");
        Assert.True(Vector3.Distance(entrance.transform.position, gh.cameraRig.position) < 0.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<EnemySpawnPosition>());
        Assert.Contains(Engine.SceneObjects, g => g.name.StartsWith("block_grass"));
        Assert.NotNull(gh.minimap._finalTex);
    }
}
