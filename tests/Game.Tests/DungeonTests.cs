// Jobs 2, 3 and 17: generate a floor from the dungeon entrance, complete it and go on, the maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    /// <summary>Home base start, walk into the dungeon entrance, press the trigger on the dungeon map (setUp changes the first floor's generator before).</summary>
    static Commands EnterDungeon(System.Action<WorldGeneratorEvolved> setUp = null)
    {
        var host = TestHost.Start(TestHost.NewDataFolder());
        host.Run("wait 1");
        // This runs before the move into the entrance, so the changed generator is the one that
        // builds the first floor.
        setUp?.Invoke(GameHandler.instance.worldGenOvergrown);
        host.Run("move 0 0 8");
        host.Run("wait 3");
        host.Run("press R trigger");
        host.Run("release R trigger");
        host.Run("wait 4");
        return host;
    }

    /// <summary>The room types reached from the start room, walking tile to tile where no wall stands between.</summary>
    static HashSet<string> RoomsReachedFromStart((RoomCreator.RoomFile.TileInRoom t, RoomCreator.RoomFile r)[,] w)
    {
        // Cells off the grid count as not solid, so steps past the edge are dropped. "empty" and
        // "blocked" tiles are walls.
        bool Solid(int x, int z) => x >= 0 && z >= 0 && x < w.GetLength(0) && z < w.GetLength(1) && w[x, z].t.tileId != "empty" && w[x, z].t.tileId != "blocked";
        var todo = new Queue<(int, int)>();
        var seen = new HashSet<(int, int)>();
        // Every start-room cell seeds the search, so the whole start room counts as reached even
        // where its cells don't touch.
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
        // Corridor cells have no room and add no type; only room types come back.
        return new HashSet<string>(seen.Where(p => w[p.Item1, p.Item2].r != null).Select(p => w[p.Item1, p.Item2].r.type));
    }

    [Fact]
    public void DungeonEntranceGeneratesAConnectedFloorWithThePlayerAtTheEntrance()
    {
        // The corridor variators' crates have no building block here: they are skipped, the floor still builds.
        EnterDungeon(w => w.buildingBlocks = w.buildingBlocks.Where(b => b.identifier != "crate").ToArray());
        var gh = GameHandler.instance;
        Assert.Same(gh.worldGenOvergrown, gh.currentWorldGenerator);
        var world = gh.currentWorldGenerator.GetWorld();
        var cells = world.Cast<(RoomCreator.RoomFile.TileInRoom t, RoomCreator.RoomFile r)>().ToList();
        var rooms = cells.Where(c => c.r != null).Select(c => c.r.type).Distinct().ToList();
        Assert.Contains("start", rooms);
        Assert.Contains("boss1", rooms);
        Assert.Contains(cells, c => c.r == null && c.t.tileId.StartsWith("corridor"));
        var reached = RoomsReachedFromStart(world);
        Assert.Contains("boss1", reached);
        // Every room type except "secret" must be reachable, so a secret room may stay cut off
        // from the start.
        Assert.Empty(rooms.Except(reached).Except(new[] { "secret" }));

        var entrance = GameObject.Find("spawn_entrance_dungeon");
        // The player must stand within 0.5 units of the entrance spawn.
        Assert.True(Vector3.Distance(entrance.transform.position, gh.cameraRig.position) < 0.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<EnemySpawnPosition>());
        Assert.Contains(Engine.SceneObjects, g => g.name.StartsWith("block_grass"));
        Assert.NotNull(gh.minimap._finalTex);

        // A wall piece whose mesh starts at its pivot, turned a quarter: the torch and an ornament with a
        // collider of its own on a child both sit at the wall's middle.
        var wge = gh.currentWorldGenerator;
        // The quad spans local x and y from 0 to 4, so its middle is local (2, 2, 0).
        var mesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(4, 0, 0), new Vector3(4, 4, 0), new Vector3(0, 4, 0) } };
        var wall = new GameObject("wall piece") { layer = LayerMask.NameToLayer("Static") };
        wall.AddComponent<MeshFilter>().sharedMesh = mesh;
        wall.transform.SetParent(wge.transform);
        wall.transform.position = new Vector3(200, 0, 200);
        // A quarter turn about y sends local (2, 2, 0) to (0, 2, -2), so the middle lands at world
        // (200, 2, 198).
        wall.transform.rotation = Quaternion.Euler(0, 90, 0);
        var ornament = new GameObject("ornament", typeof(BoxCollider));
        new GameObject("part", typeof(BoxCollider)).transform.SetParent(ornament.transform, false);
        var decorator = wge.GetComponent<WallDecorator>();
        decorator.wallsToConsiderDuringGen = new[] { mesh };
        decorator.decorationInfos = new[] { new WallDecorator.WallInfo { possibleDecos = new[] { ornament }, amountPerWall = 1, needsFlag = "", checkCollisions = true } };
        decorator.Decorate(wge);
        var torches = wge.GetComponent<WallPlacer>().placeEntries[0].wallEntries[0];
        torches.wallMeshes = new[] { mesh };
        // With no offset and no spread from the middle, the torch must land exactly on the wall's
        // middle.
        torches.offset = torches.maxDistancesFromMiddle = Vector3.zero;
        wge.GetComponent<WallPlacer>().Place(wge);
        // The two children are the ornament and the torch.
        Assert.Equal(2, wall.transform.childCount);
        foreach (Transform t in wall.transform)
            Assert.True(Vector3.Distance(t.position, wall.transform.TransformPoint(2, 2, 0)) < 0.01f, t.name + " at " + t.position);
    }

    [Fact]
    public void ClearingFloorOnesWavesAndEnteringTheExitUnlocksItsItemAndGeneratesFloorTwo()
    {
        var host = EnterDungeon();
        var gh = GameHandler.instance;
        // With 999 sword damage each hit kills, and invincibility keeps the player alive through
        // every round of waves.
        foreach (var c in new[] { "player sworddamage 999", "player invincible true", "debug teleportboss" })
        {
            host.Run("key C");
            host.Run("type " + c);
        }
        host.Run("key C");
        host.Run("wait 2");
        // The teleport to the boss leaves the boss door closed for good.
        Assert.True(BossDoor.CLOSED_FOREVER);

        // Sword the waves' enemies until the floor's exit opens.
        var exit = gh.currentWorldGenerator.GetComponentInChildren<FloorCompleteHandler>();
        // There are at most 60 rounds, so an exit that never opens fails the test instead of
        // looping forever.
        for (int i = 0; i < 60 && !exit.openPart.activeSelf; i++)
        {
            // The hand is aimed by name, so each name gets one pair of swings per round. The list
            // is taken before the swings kill anything.
            foreach (var e in Object.FindObjectsOfType<EnemyBase>().Select(e => e.name).Distinct().ToList())
            {
                host.Run("hand R at " + e);
                host.Run("swing R 0 0 0.5");
                host.Run("swing R 0 0 -0.5");
            }
            host.Run("wait 0.5");
        }
        Assert.True(exit.openPart.activeSelf);

        var p = exit.openPart.transform.position;
        host.Run($"move {p.x} {p.y} {p.z}");
        host.Run("wait 3");
        // Reaching the open exit stores the floor's unlock in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("unlocked_CAFFEINE_PILLS", 0));
        Assert.Equal(CURRENT_FLOOR.OVERGROWN_DUNGEON_II, gh.currentFloor);
        host.Run("press R trigger");
        host.Run("wait 4");
        Assert.Contains(gh.worldGenOvergrown.GetWorld().Cast<(RoomCreator.RoomFile.TileInRoom, RoomCreator.RoomFile r)>(), c => c.r != null && c.r.type == "boss2");
        Assert.True(Vector3.Distance(GameObject.Find("spawn_entrance_dungeon").transform.position, gh.cameraRig.position) < 0.5f);
    }

    [Fact]
    public void MinimapRevealsAroundThePlayerAfterAMoveAndEverythingAfterVision()
    {
        // A floor wider than deep.
        var host = EnterDungeon(w => w.generationDetails.worldSize = new Vector2Int(40, 30));
        var w = GameHandler.instance.currentWorldGenerator.GetWorld();
        bool Solid(int x, int z) => w[x, z].Item1.tileId != "empty" && w[x, z].Item1.tileId != "blocked";
        char Shown(List<string> map, int x, int z)
        {
            var line = map[w.GetLength(1) - 1 - z];
            // A line may stop early, and a cell past its end counts as not shown.
            return x < line.Length ? line[x] : ' ';
        }
        var before = Commands.MapText();

        // A corridor cell far from the start room, not shown yet; after the move it and its neighbours are.
        var p = GameHandler.instance.cameraRig.position;
        var cell = Enumerable.Range(0, w.GetLength(0)).SelectMany(x => Enumerable.Range(0, w.GetLength(1)).Select(z => (x, z)))
            .First(c => w[c.x, c.z].Item2 == null && Solid(c.x, c.z) && Vector2.Distance(new Vector2(c.x * 4, c.z * 4), new Vector2(p.x, p.z)) > 20);
        Assert.Equal(' ', Shown(before, cell.x, cell.z));
        host.Run($"move {cell.x * 4} 0 {cell.z * 4}");
        host.Run("wait 2");
        var after = Commands.MapText();
        // '@' marks the player's own cell.
        Assert.Equal('@', Shown(after, cell.x, cell.z));
        // A neighbour that is a wall may stay hidden; only solid neighbours must show.
        foreach (var (x, z) in new[] { (cell.x + 1, cell.z), (cell.x - 1, cell.z), (cell.x, cell.z + 1), (cell.x, cell.z - 1) })
            Assert.True(!Solid(x, z) || Shown(after, x, z) != ' ', $"cell {x},{z} not revealed");
        Assert.True(after.Sum(l => l.Count(ch => ch != ' ')) > before.Sum(l => l.Count(ch => ch != ' ')));

        host.Run("key C");
        host.Run("type applyupgrade VISION");
        host.Run("key C");
        host.Run("wait 2");
        var all = Commands.MapText();
        // After VISION every solid cell must show, wherever the player has been.
        for (int x = 0; x < w.GetLength(0); x++)
            for (int z = 0; z < w.GetLength(1); z++)
                Assert.True(!Solid(x, z) || Shown(all, x, z) != ' ', $"cell {x},{z} not shown after VISION");
    }
}
