// The start: the three world generators and the building blocks, mappings and decorators they use.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using VRTK;
using static Kit;
using static WorldGeneratorEvolved;

/// <summary>
/// Builds a world generator object and the data it generates from. Build puts tile and room
/// creators, a NavMeshSurface, a wall placer, vegetation, wall and ceiling decorators, and arcs for
/// "withered" on one object. Last it adds the WorldGeneratorEvolved, wired to those creators, with
/// GenerationDetails filled from fixed mapping tables. RoomTypes, EnemyMappings and Blocks build a
/// fresh array on each call, so each generator gets its own. The index argument decides the
/// progress step and the floor that unlocks.
/// </summary>
public static class Worlds
{
    /// <summary>Room types every generator knows (see notes/SCENE_NAMES.md).</summary>
    static GenerationDetails.RoomType[] RoomTypes()
    {
        // normal and secrets default to true. "start" turns off only normal generation, while the
        // boss and secret rooms turn off both. The corridor types have a minimum and maximum of 0.
        GenerationDetails.RoomType T(string id, int min, int max, Color c, bool normal = true, bool secrets = true)
        {
            return new GenerationDetails.RoomType { identifier = id, minAmount = min, maxAmount = max, minimapColor = c, generatesNormally = normal, spawnsSecrets = secrets };
        }
        return new[]
        {
            T("start", 1, 1, new Color(0.2f, 0.8f, 0.2f), false),
            T("boss1", 1, 1, new Color(0.8f, 0.1f, 0.1f), false, false),
            T("boss2", 1, 1, new Color(0.8f, 0.1f, 0.1f), false, false),
            T("default", 0, 8, new Color(0.6f, 0.6f, 0.6f)),
            T("shop", 0, 1, new Color(0.9f, 0.8f, 0.2f)),
            T("challenge", 0, 1, new Color(0.8f, 0.4f, 0.1f)),
            T("unlock", 0, 1, new Color(0.3f, 0.5f, 0.9f)),
            T("secret", 0, 2, new Color(0.5f, 0.2f, 0.6f), false, false),
            T(CORRIDOR_VAR_UNIFORM, 0, 0, new Color(0.5f, 0.5f, 0.5f), false),
            T(CORRIDOR_VAR_DIRECTIONAL, 0, 0, new Color(0.5f, 0.5f, 0.5f), false),
        };
    }

    /// <summary>Enemy mapping ids: one per enemy kind, plus easy / medium / hard mixes.</summary>
    static GenerationDetails.EnemyMapping[] EnemyMappings()
    {
        // There are 19 single kinds plus 3 mixes, 22 mappings in all. Each kind is also the
        // mapping id, so "bat" maps to the prefab "enemy_bat".
        var maps = new List<GenerationDetails.EnemyMapping>();
        string[] kinds = { "walker", "jumper", "flyer", "charger", "bat", "ghost", "book", "shroom", "bud", "exploding_bud", "slime", "mimic", "skeleton", "champion", "humanoid", "knight", "beholder", "wizard", "target" };
        foreach (var k in kinds)
        {
            maps.Add(Mapping(k, "enemy_" + k));
        }
        // The mixes reuse the single-kind prefab names, and every entry in them has the same
        // probability, 1f.
        maps.Add(Mapping("easy", "enemy_walker", "enemy_jumper", "enemy_bat", "enemy_slime"));
        maps.Add(Mapping("medium", "enemy_skeleton", "enemy_flyer", "enemy_shroom", "enemy_ghost", "enemy_book"));
        maps.Add(Mapping("hard", "enemy_champion", "enemy_humanoid", "enemy_knight", "enemy_wizard"));
        return maps.ToArray();
    }

    /// <summary>
    /// Each prefab name is looked up through Prefabs.Get and becomes an entry with probability 1f.
    /// With no names, entries is an empty array.
    /// </summary>
    static GenerationDetails.EnemyMapping Mapping(string id, params string[] prefabs)
    {
        return new GenerationDetails.EnemyMapping
        {
            mappingID = id,
            amount = 1f,
            entries = prefabs.Select(p => new GenerationDetails.EnemyMapping.EnemyEntry { objToSpawn = Prefabs.Get(p), probability = 1f }).ToArray(),
        };
    }

    /// <summary>A world generator with its mappings, building blocks and decorators.</summary>
    public static WorldGeneratorEvolved Build(string name, string folder, GameObject parent, int index)
    {
        // Every generator part is added to this one object, placed at the origin of its parent.
        var go = Obj(name, parent, Vector3.zero);
        var tileCreator = Add<TileCreator>(go);
        var roomCreator = Add<RoomCreator>(go);
        Add<NavMeshSurface>(go);

        // Torches, between 4 and 12 of them, go only on walls whose mesh is among WallMeshes. They
        // sit 1.8 up and 0.2 out from the wall.
        Add<WallPlacer>(go, w => w.placeEntries = new[]
        {
            new WallPlacer.PlaceEntry
            {
                identifer = "torches", possibleObjects = new[] { Prefabs.Get("block_torch") }, minAmount = 4, maxAmount = 12,
                wallEntries = new[] { new WallPlacer.WallInfo { identifier = "wall", wallMeshes = WallMeshes(), needsFlag = "", maxDistancesFromMiddle = new Vector3(0.5f, 0, 0), offset = new Vector3(0, 1.8f, 0.2f), maxToSpawn = 99 } },
            },
        });
        // In overgrown, grass density per 4-tile area is 0.5, against 0.15 in the other folders.
        Add<Vegetater>(go, v => v.vegetationInfos = new[]
        {
            new Vegetater.VegetateInfo { identifier = "grass", ignoreOnLowGraphics = true, amountPer4Tile = folder == "overgrown" ? 0.5f : 0.15f, ignoreOnTile = "", needsFlag = "", randomness = 0.5f, maxDistFromCenter = new Vector3(1.5f, 0, 1.5f), minDistFromCenter = Vector3.zero, vegetationObjects = new[] { Prefabs.Get("block_grass") } },
        });
        Add<WallDecorator>(go, d =>
        {
            // The decorator gets its own WallMeshes array, built the same way as the torch
            // placer's.
            d.wallsToConsiderDuringGen = WallMeshes();
            d.decorationInfos = new[]
            {
                new WallDecorator.WallInfo { identifier = "pots", possibleDecos = new[] { Prefabs.Get("block_pot") }, amountPerWall = 0.2f, randomness = 0.5f, needsFlag = "", maxDistancesFromMiddle = new Vector3(1.5f, 0, 0), offset = new Vector3(0, 0, 0.4f) },
            };
        });
        Add<CeilingDecorator>(go, d => d.decorationInfos = new[]
        {
            new CeilingDecorator.DecorateInfo { identifier = "chains", amountPer4Tile = 0.1f, ignoreOnTile = "", randomness = 0.5f, maxDistFromCenter = new Vector3(1.5f, 0, 1.5f), vegetationObjects = new[] { Prefabs.Get("block_chain") } },
        });
        // Only the "withered" folder adds the vacant-arc generator.
        if (folder == "withered")
        {
            Add<CustomGeneratorVacantArcs>(go, c => c.arcObject = Prefabs.Get("block_arc"));
        }

        // Add returns the new component, so Build returns the configured generator.
        return Add<WorldGeneratorEvolved>(go, w =>
        {
            w.globalDifficulty = 1f;
            w.generationDetails = new GenerationDetails
            {
                folderName = folder,
                worldSize = new Vector2Int(40, 40),
                baseMaterial = new Material(Shader.Find("Standard")) { name = folder },
                roomTypes = RoomTypes(),
                ceilingMappings = new[]
                {
                    new GenerationDetails.CeilingMapping { identifier = "stone", gameObject = Prefabs.Get("ceiling_stone") },
                    new GenerationDetails.CeilingMapping { identifier = "wood", gameObject = Prefabs.Get("ceiling_wood") },
                    new GenerationDetails.CeilingMapping { identifier = "none", gameObject = null },
                },
                groundMappings = new[]
                {
                    new GenerationDetails.GroundMapping { identifier = "stone", gameObject = Prefabs.Get("ground_stone"), isSolid = true },
                    new GenerationDetails.GroundMapping { identifier = "wood", gameObject = Prefabs.Get("ground_wood"), isSolid = true },
                    new GenerationDetails.GroundMapping { identifier = "grass", gameObject = Prefabs.Get("ground_grass"), isSolid = true },
                    new GenerationDetails.GroundMapping { identifier = "water", gameObject = Prefabs.Get("ground_water"), isSolid = true },
                    new GenerationDetails.GroundMapping { identifier = "pit", gameObject = Prefabs.Get("ground_pit"), isSolid = false },
                    new GenerationDetails.GroundMapping { identifier = "none", gameObject = null, isSolid = false },
                },
                doorMappings = new[]
                {
                    new GenerationDetails.DoorMapping { doorType = "default", possibleObjects = new[] { Prefabs.Get("doorway") } },
                    new GenerationDetails.DoorMapping { doorType = "door", possibleObjects = new[] { Prefabs.Get("block_door") } },
                    new GenerationDetails.DoorMapping { doorType = "boss", possibleObjects = new[] { Prefabs.Get("block_boss_door") } },
                    new GenerationDetails.DoorMapping { doorType = "none", possibleObjects = new GameObject[0] },
                    new GenerationDetails.DoorMapping { doorType = "challenge", possibleObjects = new[] { Prefabs.Get("challenge_doorway") } },
                },
                enemyMappings = EnemyMappings(),
                wallMappings = new[]
                {
                    new GenerationDetails.WallMapping { wallType = "default", objectHeight4 = Prefabs.Get("wall4_stone"), objectHeight8 = Prefabs.Get("wall8_stone") },
                    new GenerationDetails.WallMapping { wallType = "stone", objectHeight4 = Prefabs.Get("wall4_stone"), objectHeight8 = Prefabs.Get("wall8_stone") },
                    new GenerationDetails.WallMapping { wallType = "wood", objectHeight4 = Prefabs.Get("wall4_wood"), objectHeight8 = Prefabs.Get("wall8_wood") },
                },
            };
            // Blocks builds a new array for each generator.
            w.buildingBlocks = Blocks();
            w.tileCreator = tileCreator;
            w.roomCreator = roomCreator;
            w.enemySpawnPositionPrefab = Prefabs.Get("enemy_spawn_position");
            w.doorCube = Prefabs.Get("door_cube");
            w.DEBUG_ENABLE_COMBINE = true;
            // The art-only decorations (torches, chains) merge into "Combiners DECO", nothing collides with them;
            // combiners every 64 with radius 32 cover the whole 160 by 160 floor.
            w.combineInfos = new[] { new CombineInfo { type = MeshCombineCanditate.TYPE.DECO, hasShadow = true, generateCollider = false, layerToSetOn = "Default", material = w.generationDetails.baseMaterial, manhattanRadius = 32f } };
            // Index 0 gives progress 1 and unlocks OVERGROWN_DUNGEON_II. Index 1 gives 2 and
            // WITHERED_DUNGEON_I. Any other index, including negatives, falls through to
            // INFERNAL_DUNGEON_I.
            w.globalProgressToSpawnUnlock = index + 1;
            w.floorToSpawnUnlock = index == 0 ? CURRENT_FLOOR.OVERGROWN_DUNGEON_II : index == 1 ? CURRENT_FLOOR.WITHERED_DUNGEON_I : CURRENT_FLOOR.INFERNAL_DUNGEON_I;
            // An empty array, so no override rules apply.
            w.overrideRules = new OverrideRule[0];
        });
    }

    static Mesh[] WallMeshes()
    {
        // Two meshes, "wall4" and "wall8", whose names match the objectHeight4 and objectHeight8
        // wall prefabs used in wallMappings.
        return new[] { WallMesh("wall4", 4, 4), WallMesh("wall8", 4, 8) };
    }

    /// <summary>Every building block identifier (extra objects and tile pieces) and its template.</summary>
    static BuildingBlock[] Blocks()
    {
        var list = new List<BuildingBlock>();
        // Each (id, category) pair in Prefabs.BlockIds becomes a block whose template is "block_"
        // plus the id, so an id x maps to "block_x".
        foreach (var (id, cat) in Prefabs.BlockIds)
        {
            list.Add(new BuildingBlock { identifier = id, gameObject = Prefabs.Get("block_" + id), category = cat });
        }
        // The editor's enemy marker (ModdingHandlerRooms.SaveFile drops "enemy_spawn" extra objects; enemies keep them).
        list.Add(new BuildingBlock { identifier = "enemy_spawn", gameObject = Prefabs.Get("enemy_spawn_position"), category = BuildingBlockCategory.MOBS });
        return list.ToArray();
    }
}
