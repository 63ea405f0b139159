/*
 * Builds a dungeon level as a grid of cells, each four world units wide, and then turns it into
 * scene objects. GenerateWorld resets earlier output and seeds both random generators. It places
 * the start room, the boss room and randomly drawn room templates into the shared _world grid. It
 * joins door points with a TriangleNet Delaunay triangulation that Prim's algorithm reduces to a
 * spanning tree, re-adds a few short edges, and carves a corridor per edge with a breadth-first
 * search over free cells. It then decorates corridors, attaches secret rooms, instantiates
 * grounds, ceilings, tiles, walls, doors, props and enemy markers, and runs sibling decorator
 * components. Finally it bakes the navmesh and merges meshes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static RoomCreator;
using static TileCreator;
using UnityEngine;
using UnityEngine.AI;

using System.IO;
using System.Globalization;

public class WorldGeneratorEvolved : MonoBehaviour
{
    /// <summary>
    /// Tile and room-type identifiers that the grid logic compares against TileInRoom.tileId and
    /// RoomFile.type. The two corridor variator names are used both as room file types and as the
    /// tileId written into decorated corridor cells.
    /// </summary>
    public const string
        EMPTY = "empty",
        BLOCKED = "blocked",
        CORRIDOR = "corridor",
        CORRIDOR_VAR_UNIFORM = "corridor_var_uniform",
        CORRIDOR_VAR_DIRECTIONAL = "corridor_var_directional";

    [Serializable]
    public class GenerationDetails
    {
        /// <summary>
        /// Names the data folder: tiles are read from
        /// Application.dataPath/gamedata/&lt;folderName&gt;/tiles, and the same name is passed to
        /// RoomCreator when room files are loaded.
        /// </summary>
        public string folderName;

        [Serializable]
        public class RoomType
        {
            public string identifier;
            /// <summary>
            /// maxAmount caps how many rooms of this type the placement loop inserts and how many
            /// secret rooms are attached.
            /// </summary>
            public int minAmount, maxAmount;
            public Color minimapColor;
            /// <summary>
            /// Only types with generatesNormally set are tried in the 50-pass placement loop;
            /// start, boss and secret rooms are placed by their own steps.
            /// </summary>
            public bool generatesNormally = true;
            /// <summary>
            /// A secret room is never attached to a cell that borders a room whose type has this
            /// set to false.
            /// </summary>
            public bool spawnsSecrets = true;
        }

        [Serializable]
        public class CeilingMapping
        {
            public string identifier;
            public GameObject gameObject;
        }

        [Serializable]
        public class GroundMapping
        {
            public string identifier;
            public GameObject gameObject;
            /// <summary>
            /// A non-solid neighbouring ground blocks a secret room at that cell, and in
            /// CheckDoorPlacing it makes the wall fallback appear instead of the door.
            /// </summary>
            public bool isSolid = true;
        }

        [Serializable]
        public class DoorMapping
        {
            public string doorType;
            public GameObject[] possibleObjects;
            /// <summary>
            /// Passed to CheckDoorPlacing as expandWalls, so the door sits 0.5 + inset cells from
            /// the cell centre; the default -0.125 gives 0.375 cells, which is 1.5 world units.
            /// </summary>
            public float inset = -0.125f;
        }

        [Serializable]
        public class WallMapping
        {
            public string wallType;
            /// <summary>
            /// The 8-high wall is used where the ceiling is above 3 and the 4-high wall otherwise.
            /// objectHeight4 also fills height gaps next to doors.
            /// </summary>
            public GameObject objectHeight4, objectHeight8;
        }

        [Serializable]
        public class EnemyMapping
        {
            [Serializable]
            public class EnemyEntry
            {
                public GameObject objToSpawn;
                /// <summary>
                /// RandEnemy keeps a drawn entry only when Util.IsValid(probability) returns true
                /// for it.
                /// </summary>
                [Range(0f, 1f)] public float probability = 1f;
            }

            public string mappingID;
            public EnemyEntry[] entries;
            public float amount = 1f;
        }

        /// <summary>
        /// Grid size in cells; its y component is the world Z axis. World extents are four times
        /// these values.
        /// </summary>
        public Vector2Int worldSize;
        /// <summary>
        /// Assigned after spawning to every MaterialOnGenerationChange renderer in the scene.
        /// </summary>
        public Material baseMaterial;

        public RoomType[] roomTypes;
        public CeilingMapping[] ceilingMappings;
        public GroundMapping[] groundMappings;
        public DoorMapping[] doorMappings;
        public EnemyMapping[] enemyMappings;
        public WallMapping[] wallMappings;


        /// <summary>
        /// Number of free cells a normally placed room must keep around its tiles, and also its
        /// distance from the grid border; secret rooms use 0.
        /// </summary>
        public int roomPadding = 1;
        /// <summary>
        /// World-unit radius inside which RemoveNearTorches deletes other torches.
        /// </summary>
        public int minDistBetweenTorches = 7;
        /// <summary>
        /// Side length of the square window that must hold no corridor variator before another is
        /// placed; 3 checks x-1..x+1 and y-1..y+1.
        /// </summary>
        public int MinDistBetweenCorridorVariators = 3;
        /// <summary>
        /// Ceiling height for every cell without a room. With the default of 3, such cells get
        /// 4-high walls because only heights above 3 select the 8-high walls.
        /// </summary>
        public float corridorHeight = 3f;
        /// <summary>
        /// Side length of the square window that must hold no secret room cell before another
        /// secret room is placed.
        /// </summary>
        public int minDistBetweenSecretRooms = 3;
        /// <summary>
        /// Fraction of triangulation edges to add back after the spanning tree. For example, 40
        /// edges × 0.15 truncates to 6 re-added edges.
        /// </summary>
        public float delauneyReaddPerc = 0.15f;
        /// <summary>
        /// Interpolation factor between the shortest and longest triangulation edge that sets the
        /// length cap for re-added edges. For example, min 8, max 88 and 0.5 give a cap of 48.
        /// </summary>
        public float maxReaddEdgeLengthFactor = 0.5f;


        #region getter

        /// <summary>
        /// Returns the first type with a matching identifier, or null.
        /// </summary>
        public RoomType GetRoomType(string id)
        {
            foreach (RoomType mapping in roomTypes)
                if (mapping.identifier == id)
                    return mapping;
            return null;
        }

        public WallMapping GetWallMapping(string id)
        {
            foreach (WallMapping mapping in wallMappings)
                if (mapping.wallType == id)
                    return mapping;
            return null;
        }

        public EnemyMapping GetEnemyMapping(string id)
        {
            foreach (EnemyMapping mapping in enemyMappings)
                if (mapping.mappingID == id)
                    return mapping;

            return null;
        }

        /// <summary>
        /// Resolves the mapping by id and hands it to RandEnemy, so the id has to exist in
        /// enemyMappings.
        /// </summary>
        public GameObject GetRandEnemy(string mappingId)
        {
            var mapping = GetEnemyMapping(mappingId);

            return RandEnemy(mapping);
        }

        /// <summary>
        /// Picks a uniformly random entry and accepts it when its probability check passes;
        /// otherwise it recurses and draws again, so each acceptance needs a fresh Random value.
        /// </summary>
        private GameObject RandEnemy(EnemyMapping mapping)
        {
            var enemy = mapping.entries[UnityEngine.Random.Range(0, mapping.entries.Length)];

            if (Util.IsValid(enemy.probability))
                return enemy.objToSpawn;
            return RandEnemy(mapping);
        }

        public GameObject GetCeilingObjFor(string id)
        {
            foreach (CeilingMapping mapping in ceilingMappings)
                if (mapping.identifier == id)
                    return mapping.gameObject;
            return null;
        }

        /// <summary>
        /// Ground lookup used for spawning floors and for the isSolid checks on secret rooms and
        /// doors.
        /// </summary>
        public GroundMapping GetGround(string id)
        {
            foreach (GroundMapping mapping in groundMappings)
                if (mapping.identifier == id)
                    return mapping;
            return null;
        }

        public DoorMapping GetDoor(string id)
        {
            foreach (DoorMapping mapping in doorMappings)
                if (mapping.doorType == id)
                    return mapping;
            return null;
        }

        #endregion
    }

    [Serializable]
    public class OverrideRule
    {
        public bool overrideWall4;
        public bool overrideWall8;
        public bool overrideGroundWood;
        public bool overrideGroundStone;
        [Range(0f, 1f)] public float probToOverride;

        public GameObject[] objsToOverride;
    }

    [Serializable]
    public class BuildingBlock
    {
        public string identifier;
        public GameObject gameObject;
        public BuildingBlockCategory category;
    }

    public enum BuildingBlockCategory
    {
        NONE, MOBS, ITEMS, DECO, PROPS, SPECIAL, WALLSNCEIL
    }

    [Serializable]
    public class GeneratedRoom
    {
        public RoomFile original;
        public Vector2Int pos;
        public float yRotation;

        public GeneratedRoom(Vector2Int _pos, RoomFile _original)
        {
            original = _original;
            pos = _pos;
        }

        /// <summary>
        /// Returns the grid cell of every door tile, found by adding the room offset: a door at
        /// (2,0) in a room at (10,5) gives (12,5). The string part is always empty.
        /// </summary>
        public (string, Vector2Int)[] GetDoors()
        {
            var l = new List<(string, Vector2Int)>();

            foreach (var t in original.tiles)
                if (t.isDoor)
                    l.Add(("", t.pos + pos));

            return l.ToArray();
        }
    }

    [HeaderAttribute("World Configuration")] [RangeAttribute(1f, 5f)]
    public float globalDifficulty = 1f;

    public GenerationDetails generationDetails;

    #region Building Configuration

    [HeaderAttribute("Configuration")] public BuildingBlock[] buildingBlocks;
    public TileRepresentation[] buildingTiles;
    public TileCreator tileCreator;
    public RoomCreator roomCreator;

    #endregion

    /// <summary>
    /// Reseeded from seed on each GenerateWorld call and used to shuffle the scan orders of
    /// corridor decoration and secret room search.
    /// </summary>
    public static System.Random sysRandom;
    /// <summary>
    /// A forceSeed of 0 makes GenerateWorld draw a new seed; any other value is used as given and
    /// stored here.
    /// </summary>
    public int seed;
    public GameObject enemySpawnPositionPrefab;
    /// <summary>
    /// In force-spawn mode this cube is placed on door cells, but only on the sides that face the
    /// grid border, because it is passed an empty list of neighbour ids.
    /// </summary>
    public GameObject doorCube;

    [HeaderAttribute("Mesh Combine Settings")]
    public bool DEBUG_ENABLE_COMBINE;

    public int vertexForceCombineThreshold;

    [Serializable]
    public class CombineInfo
    {
        public MeshCombineCanditate.TYPE type;
        public bool hasShadow;
        public bool generateCollider;
        public PhysicMaterial physicMaterial;
        public string layerToSetOn;
        public Material material;
        public float manhattanRadius = 5f;
    }

    public CombineInfo[] combineInfos;


    /// <summary>
    /// In play mode the "unlock" room type is placed only when the current floor equals
    /// floorToSpawnUnlock and the player's GlobalProgress equals this value; outside play mode it
    /// is always allowed.
    /// </summary>
    [HeaderAttribute("Unlock Infos")] public int globalProgressToSpawnUnlock;
    public CURRENT_FLOOR floorToSpawnUnlock;

    [HeaderAttribute("Override Rules")] public OverrideRule[] overrideRules;

    [HeaderAttribute("Debugging")]
    public bool showGenerationGraphInfos;

    public bool printDebugMessages;
    [HeaderAttribute("Runtime Vars")] public List<RoomFile> roomFiles;
    /// <summary>
    /// The level grid indexed [x, z]. Item1 is the tile data and Item2 the owning room, null for
    /// corridors and free cells. Room tiles are stored as the same TileInRoom objects the room file
    /// holds, so editing a cell edits that room's tile.
    /// </summary>
    private (RoomFile.TileInRoom, RoomFile)[,] _world;
    /// <summary>
    /// Kept after generation so OnDrawGizmos can draw the triangulation.
    /// </summary>
    private TriangleNet.Mesh _triangleNetMesh;

    /// <summary>
    /// File names already inserted; GetRandRoomFileOfType skips them unless the file allows
    /// duplicates. ResetValues clears it.
    /// </summary>
    private HashSet<string> roomsAdded = new HashSet<string>();

    /// <summary>
    /// Each inserted room with its world offset (cell × 4), used later to spawn its extra objects
    /// and enemies.
    /// </summary>
    private List<(RoomFile, Vector3)> _spawnedRooms = new List<(RoomFile, Vector3)>();

    /// <summary>
    /// Pairs of vertex indexes. The code reads them as indexes into importantRooms and into the
    /// triangulation's vertices, in insertion order.
    /// </summary>
    private List<int[]> _minSpanTree;

    public delegate void OnDungeonGenerated();

    /// <summary>
    /// Raised near the end of GenerateWorld, after navmesh baking and mesh combining.
    /// </summary>
    public event OnDungeonGenerated DungeonGenerated;

    public delegate void OnDungeonCompleted(CURRENT_FLOOR floor);

    public event OnDungeonCompleted DungeonCompleted;

    /// <summary>
    /// Bounds in world units of the area the mesh combiners cover. GenerateWorld sets max to
    /// worldSize × 4, so a 30-cell side gives 120.
    /// </summary>
    [HideInInspector] public int minX;
    [HideInInspector] public int minZ;
    [HideInInspector] public int maxX;
    [HideInInspector] public int maxZ;
    
    /// <summary>
    /// Linear lookup of a loaded tile by identifier; returns null when no file supplied it.
    /// </summary>
    TileRepresentation GetBuildingTile(string id)
    {
        foreach (var bTile in buildingTiles)
        {
            if (bTile.identifier == id)
            {
                return bTile;
            }
        }

        return null;
    }

    [ContextMenu("Read building tiles from disk")]
    public void ReadBuildingTilesFromDisk()
    {
        var dir = new System.IO.DirectoryInfo(Application.dataPath + "/gamedata/" + generationDetails.folderName + "/tiles");
        var info = dir.GetFiles("*.tile");

        buildingTiles = new TileRepresentation[info.Length];

        int i = 0;

        foreach (var file in info)
        {
            string content = "";
            
            try
            {
                // Open the text file using a stream reader.
                using (var sr = new StreamReader(file.FullName))
                {
                    // Read the stream as a string.
                    content = sr.ReadToEnd();
                }
            }
            catch (IOException e)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);

                break;
            }

            // JsonUtility.FromJson with an explicit type returns object, so the result is cast
            // back with as.
            TileRepresentation file_ = JsonUtility.FromJson(content, typeof(TileRepresentation)) as TileRepresentation;

            buildingTiles[i] = file_;

            i++;
        }
    }

    /// <summary>
    /// Set only by ForceSpawnRoom. GenerateWorld does not clear it, so later calls on the same
    /// instance stay in single-room mode.
    /// </summary>
    bool FORCE_SPAWN_MODE = false;

    /// <summary>
    /// Builds a level holding only the given room: the grid is sized to the room's dimensions so it
    /// fills the grid at (0,0), and roomFiles is replaced so no rooms are read from disk.
    /// </summary>
    public void ForceSpawnRoom(RoomFile _file, int forceSeed = 1)
    {
        generationDetails.worldSize = _file.GetRoomDims();

        FORCE_SPAWN_MODE = true;

        roomFiles = new List<RoomFile>();

        roomFiles.Add(_file);

        GenerateWorld(forceSeed);
    }

    [ContextMenu("Generate")]
    public void GenerateWorld(int forceSeed = 0, int floor = 1)
    {
        // Clears the previous level's children, navmesh data and used-file set before anything new
        // is spawned.
        ResetValues();

        if (forceSeed == 0)
            seed = UnityEngine.Random.Range(Int32.MinValue, int.MaxValue);
        else
            seed = forceSeed;

        // Unity's global generator and sysRandom are both seeded from the same value.
        UnityEngine.Random.InitState(seed);
        sysRandom = new System.Random(seed);

        ReadBuildingTilesFromDisk();
        _spawnedRooms.Clear();

        if (!FORCE_SPAWN_MODE)
        {
            ReadRoomsFromDisk();
        }

        int worldSizeX = generationDetails.worldSize.x,
            worldSizeZ = generationDetails.worldSize.y;

        // Each cell starts with its own TileInRoom and no room. Everything below treats a cell as
        // free when its tileId equals EMPTY.
        _world = new (RoomFile.TileInRoom, RoomFile)[worldSizeX, worldSizeZ];

        for (int i = 0; i < worldSizeX; i++)
            for (int j = 0; j < worldSizeZ; j++)
                _world[i, j] = (new RoomFile.TileInRoom(), null);
        
        // The combiner area spans the whole grid in world units.
        minX = 0;
        minZ = 0;
        maxX = worldSizeX * 4;
        maxZ = worldSizeZ * 4;

        // Triangulation input: one vertex per door tile of a normally placed room, plus a centre
        // vertex each for the start and boss rooms. All positions are in world units (cell × 4).
        var importantRooms = new List<(TriangleNet.Geometry.Vertex, GeneratedRoom)>();
        // Maps a door vertex's world coordinates to its room. The start and boss centre vertices
        // are not in it, so re-added edges can never touch them.
        var roomLookup = new Dictionary<(int, int), GeneratedRoom>();

        Dictionary<string, int> roomTypeToAmount = new Dictionary<string, int>();

        var watch = Stopwatch.StartNew();

        if (!FORCE_SPAWN_MODE)
        {
            // The start room is centred-left at the top edge: in a 40×40 grid a 6×5 room goes to
            // (20, 35). It is inserted without a fit check into the still empty grid.
            var spawnRoom = GetRandRoomFileOfType("start");
            spawnRoom.RollTiles();
            var spawnRoomDims = spawnRoom.GetRoomDims();
            (int ms, int me) spawnRoomPos = (worldSizeX / 2, worldSizeZ - spawnRoomDims.y);

            InsertRoomIntoWorld(spawnRoom, spawnRoomPos.ms, spawnRoomPos.me);
            // Vertex at the room centre in world units; for the example above, ((20 + 3) × 4, (35
            // + 2.5) × 4) = (92, 150).
            var spawnRoomVertex = new TriangleNet.Geometry.Vertex((spawnRoomPos.ms + spawnRoomDims.x * 0.5f) * 4, (spawnRoomPos.me + spawnRoomDims.y * 0.5f) * 4);
            var spawnGenRoom = new GeneratedRoom(new Vector2Int(spawnRoomPos.ms, spawnRoomPos.me), spawnRoom);
            
            importantRooms.Add((spawnRoomVertex, spawnGenRoom));
            
            // The three *_II floors select the "boss2" template; all other floors, and runs
            // without a GameHandler, use "boss1".
            bool looksLikeWinningFloor = false;
            
            if (GameHandler.instance != null)
                looksLikeWinningFloor = GameHandler.instance.currentFloor == CURRENT_FLOOR.OVERGROWN_DUNGEON_II ||
                                        GameHandler.instance.currentFloor == CURRENT_FLOOR.WITHERED_DUNGEON_II ||
                                        GameHandler.instance.currentFloor == CURRENT_FLOOR.INFERNAL_DUNGEON_II;

            var bossRoom = looksLikeWinningFloor ? GetRandRoomFileOfType("boss2") : GetRandRoomFileOfType("boss1");
            bossRoom.RollTiles();
            var bossRoomDims = bossRoom.GetRoomDims();
            (int ms, int me) bossRoomPos = (UnityEngine.Random.Range(1, worldSizeX - bossRoomDims.x), 0);

            InsertRoomIntoWorld(bossRoom, bossRoomPos.ms, bossRoomPos.me);
            var bossRoomVertex = new TriangleNet.Geometry.Vertex((bossRoomPos.ms + bossRoomDims.x * 0.5f) * 4, (bossRoomPos.me + bossRoomDims.y * 0.5f) * 4);
            var bossGenRoom = new GeneratedRoom(new Vector2Int(bossRoomPos.ms, bossRoomPos.me), bossRoom);
            
            importantRooms.Add((bossRoomVertex, bossGenRoom));
        }

        var lockRoomOk = false;
        
        // Outside play mode the unlock room is always allowed; in play mode GameHandler.instance
        // and its player are read directly.
        if (Application.isPlaying)
        {
            if (GameHandler.instance.currentFloor == this.floorToSpawnUnlock && GameHandler.instance.playerLiving.GlobalProgress == this.globalProgressToSpawnUnlock)
                lockRoomOk = true;
        }
        else
            lockRoomOk = true;
        

        if (!FORCE_SPAWN_MODE)
        {
            // Fifty passes over all room types, with up to seven placement attempts per type and
            // pass, so one type gets at most 50 rooms before maxAmount is applied.
            for (int k = 0; k < 50; k++)
            {
                foreach (var roomType in generationDetails.roomTypes)
                {
                    if (roomType.generatesNormally)
                    {
                        if (roomType.identifier == "unlock" && !lockRoomOk)
                            continue;

                        var roomFile = GetRandRoomFileOfType(roomType.identifier);

                        if (roomFile != null)
                        {
                            // A file that fails its probability check is swapped for a new draw,
                            // and that uses up one of the seven attempts.
                            for (int i = 0; i < 7; i++)
                            {
                                if (!Util.IsValid(roomFile.probability))
                                {
                                    roomFile = GetRandRoomFileOfType(roomType.identifier);
                                    continue;
                                }
                        
                                // Each attempt re-rolls the same copy and may rotate it again, so
                                // rotations build up across failed attempts. The dimensions are
                                // read after the optional rotation.
                                roomFile.RollTiles();
                            
                                if (Util.IsValid(0.5f))
                                    roomFile.RotateRoom(1);
                            
                                var dims = roomFile.GetRoomDims();
                                // Random.Range on ints excludes the maximum, so with a 40-cell
                                // world and an 8-cell room the origin lies in 0..31.
                                var posX = UnityEngine.Random.Range(0, generationDetails.worldSize.x - dims.x);
                                var posZ = UnityEngine.Random.Range(0, generationDetails.worldSize.y - dims.y);
                        
                                // With roomPadding 1, every occupied cell of the room needs a free
                                // ring around it and must stay at least one cell from the border.
                                if (DoesRoomFitAtPosition(roomFile, posX, posZ, generationDetails.roomPadding))
                                {
                                    // Only counts already stored are compared with maxAmount, so
                                    // the first room of a type is always accepted, even when
                                    // maxAmount is 0. Hitting the cap moves on to the next attempt
                                    // instead of ending the loop.
                                    if (roomTypeToAmount.ContainsKey(roomType.identifier))
                                    {
                                        if (roomTypeToAmount[roomType.identifier] >= roomType.maxAmount)
                                            continue;
                                        roomTypeToAmount[roomType.identifier]++;
                                    }
                                    else
                                        roomTypeToAmount.Add(roomType.identifier, 1);

                                    InsertRoomIntoWorld(roomFile, posX, posZ);
                        
                                    var generatedRoom = new GeneratedRoom(new Vector2Int(posX, posZ), roomFile);
                        
                                    // Every door tile becomes its own triangulation vertex at
                                    // world coordinates (cell × 4) and is registered in roomLookup
                                    // under those integer coordinates.
                                    foreach (var doorInRoom in roomFile.tiles)
                                    {
                                        if (doorInRoom.isDoor)
                                        {
                                            int tileX = (posX + doorInRoom.pos.x) * 4,
                                                tileZ = (posZ + doorInRoom.pos.y) * 4;

                                            TriangleNet.Geometry.Vertex vertexToAdd = new TriangleNet.Geometry.Vertex(tileX, tileZ);

                                            importantRooms.Add((vertexToAdd, generatedRoom));

                                            roomLookup.Add((tileX, tileZ), generatedRoom);
                                        }
                                    }

                                    // A placed room ends this type's attempts for the current
                                    // pass.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Force-spawn mode inserts a deep copy at the origin; the template in roomFiles stays
            // unchanged.
            var rFile = roomFiles[0].DeepCopy();
            rFile.GetRoomDims();
            rFile.RollTiles();

            print(rFile.tiles[0].tileId);

            InsertRoomIntoWorld(rFile, 0, 0);
        }
        
        watch.Stop();
        
        if (printDebugMessages)
            print("Time for placing Rooms: " + watch.ElapsedMilliseconds);
        
        // Corridors need more than three vertices. In normal mode the start and boss rooms supply
        // two, so at least two door vertices are needed; force-spawn mode supplies none and gets
        // no corridors.
        if (importantRooms.Count > 3)
        {
            var _polyVertices = new TriangleNet.Geometry.Polygon();

            foreach (var vertex in importantRooms)
                _polyVertices.Add(vertex.Item1);

            var settings = new TriangleNet.Meshing.ConstraintOptions
            {
                ConformingDelaunay = true,
                SegmentSplitting = 2,
                Convex = false
            };

            // TriangleNet triangulates the vertex set with the conforming Delaunay options above.
            _triangleNetMesh = (TriangleNet.Mesh)TriangleNet.Geometry.ExtensionMethods.Triangulate(_polyVertices, settings);

            // Graph nodes 0..count-1 mirror importantRooms. Edge weights are distance × 100
            // truncated to int, so 12.345 becomes 1234 and weights keep two decimals.
            var tringleDelaunay = new PrimAlgorithm.Graph<int>(Enumerable.Range(0, importantRooms.Count));

            foreach (TriangleNet.Geometry.Edge edge in _triangleNetMesh.Edges)
            {
                TriangleNet.Geometry.Vertex v1 = _triangleNetMesh.vertices[edge.P0];
                TriangleNet.Geometry.Vertex v2 = _triangleNetMesh.vertices[edge.P1];

                var dist = Vector2.Distance(new Vector2((float) v1.X, (float) v1.Y), new Vector2((float) v2.X, (float) v2.Y)) * 100f;

                //Der controller holt alles fröhlich selber raus. kann man auch von außen iwi anders machen, bis jetzt war es allerdings absolut nicht von nöten!!!
                var xa = PrimAlgorithm.GraphController.Controller;

                // Edges are added through the shared GraphController instance, not through a
                // method on the graph itself.
                xa.SetEdge(tringleDelaunay, edge.P0, edge.P1, (int) dist);
            }

            var pr = new PrimAlgorithm.Prim<int>();

            var previousPrime = new Dictionary<PrimAlgorithm.Graph<int>.Node, PrimAlgorithm.Graph<int>.Node>();
            // Prim starts at node 0, which in normal mode is the start room's centre vertex.
            // previousPrime maps each reached node to its parent, and each pair becomes one tree
            // edge.
            pr.prim(tringleDelaunay, tringleDelaunay.FindVertex(0), ref previousPrime);

            _minSpanTree = new List<int[]>();

            foreach (var kvp in previousPrime)
            {
                _minSpanTree.Add(new[] {kvp.Key.context, kvp.Value.context});
            }

            //add some edges back again

            int readdAmount = (int) (_triangleNetMesh.Edges.Count() * generationDetails.delauneyReaddPerc);
            // Real Euclidean lengths in world units, not the ×100 weights used for Prim.
            float minEdgeInDelauney = float.MaxValue, maxEdgeInDelauney = float.MinValue;

            foreach (TriangleNet.Geometry.Edge edge in _triangleNetMesh.Edges)
            {
                var verts = _triangleNetMesh.vertices;
                var dist = Mathf.Sqrt(Mathf.Pow((float) verts[edge.P0].X - (float) verts[edge.P1].X, 2) + Mathf.Pow((float) verts[edge.P0].Y - (float) verts[edge.P1].Y, 2));

                minEdgeInDelauney = Mathf.Min(minEdgeInDelauney, dist);
                maxEdgeInDelauney = Mathf.Max(maxEdgeInDelauney, dist);
            }

            var maxAllowedEdgeLength = Mathf.Lerp(minEdgeInDelauney, maxEdgeInDelauney, generationDetails.maxReaddEdgeLengthFactor);

            if (printDebugMessages)
            {
                print("Min and Max Edge Length in Delauney: " + minEdgeInDelauney + " " + maxEdgeInDelauney);
                print("Max allowed edge length is: " + maxAllowedEdgeLength);
            }

            // Caps the loop at 100 random draws, successful or not, so fewer edges than
            // readdAmount may be added.
            int readdSafety = 0;

            while (readdAmount > 0)
            {
                readdSafety++;
                if (readdSafety > 100)
                {
                    if (printDebugMessages)
                        print("Could not add enough edges back from delauney");
                    break;
                }

                // Draws with replacement. An edge already added is caught below, because the check
                // runs against _minSpanTree, which holds both tree and re-added edges.
                var randomEdge = _triangleNetMesh.Edges.ElementAt(UnityEngine.Random.Range(0, _triangleNetMesh.Edges.Count()));

                bool canBeAdded = true;

                // Rejects an edge already present in either direction.
                foreach (int[] edgeExisting in _minSpanTree)
                {
                    if (edgeExisting[0] == randomEdge.P0 && edgeExisting[1] == randomEdge.P1)
                    {
                        canBeAdded = false;
                        break;
                    }

                    if (edgeExisting[0] == randomEdge.P1 && edgeExisting[1] == randomEdge.P0)
                    {
                        canBeAdded = false;
                        break;
                    }
                }
                
                TriangleNet.Geometry.Vertex v1 = _triangleNetMesh.vertices[randomEdge.P0];
                TriangleNet.Geometry.Vertex v2 = _triangleNetMesh.vertices[randomEdge.P1];

                if (printDebugMessages)
                    print(v1.X + "  " + v1.Y + "  " + v2.X + "  " + v2.Y);

                //i hate triangle.net why cant I just get the connections fucking hell
                if (roomLookup.ContainsKey(((int) v1.X, (int) v1.Y)) && roomLookup.ContainsKey(((int) v2.X, (int) v2.Y)) && roomLookup[((int) v1.X, (int) v1.Y)] != roomLookup[((int) v2.X, (int) v2.Y)])
                {
                    var verts = _triangleNetMesh.vertices;
                    var dist = Mathf.Sqrt(Mathf.Pow((float) verts[randomEdge.P0].X - (float) verts[randomEdge.P1].X, 2) + Mathf.Pow((float) verts[randomEdge.P0].Y - (float) verts[randomEdge.P1].Y, 2));

                    // Over-long edges are rejected here, and the draw still counts against
                    // readdSafety.
                    if (dist > maxAllowedEdgeLength)
                        canBeAdded = false;

                    if (canBeAdded)
                    {
                        _minSpanTree.Add(new[] {randomEdge.P0, randomEdge.P1});
                        readdAmount--;
                    }
                }
            }

            var allCorridors = new List<List<Vector2Int>>();

            foreach (var e in _minSpanTree)
            {
                if (printDebugMessages)
                    print("Connection: " + e[0] + " - " + e[1]);

                // Tree edges between two doors of the same room need no corridor and are skipped.
                var r1 = importantRooms[e[0]].Item2;
                var r2 = importantRooms[e[1]].Item2;

                if (r1 != r2)
                {
                    (string, Vector2Int)[] doors1 = r1.GetDoors(), doors2 = r2.GetDoors();

                    (string, Vector2Int) shortestDoor = ("", Vector2Int.left * 10000), shortestDoorNext = ("", Vector2Int.right * 10000);
                    float shortestDistance = Single.MaxValue;

                    foreach (var d1 in doors1)
                        foreach (var d2 in doors2)
                        {
                            var distBetweenDoors = Vector2.Distance(d1.Item2, d2.Item2);
                            
                            if (distBetweenDoors < shortestDistance)
                            {
                                shortestDistance = distBetweenDoors;
                                shortestDoor = d1;
                                shortestDoorNext = d2;
                            }
                        }

                    // Breadth-first search: paths works as a queue of complete paths, and each new
                    // neighbour gets a copy of its parent path plus that cell. The first path that
                    // reaches the target is therefore the shortest through free cells.
                    var paths = new List<List<Vector2Int>>();
                    var currentPath = new List<Vector2Int>();
                    currentPath.Add(shortestDoor.Item2);
                    paths.Add(currentPath);

                    bool found = false;
                    List<Vector2Int> foundTiles = null;

                    // Limits the number of expanded paths. When it runs out, the pair simply gets
                    // no corridor.
                    int safety = 50000;

                    for (int i = 0; i < paths.Count; i++)
                    {
                        safety--;
                        // The break at the target only leaves the neighbour loop, so the search
                        // stops at this check on the next iteration.
                        if (found || safety <= 0)
                        {
                            if (printDebugMessages)
                            {
                                print("Pathcounts: " + paths.Count);
                                print(paths[i].Last().x + " " + paths[i].Last().y);
                                print(safety);
                            }

                            break;
                        }

                        for (int j = 0; j < 4; j++)
                        {
                            int[] offsetX = new[] {1, -1, 0, 0};
                            int[] offsetZ = new[] {0, 0, 1, -1};

                            Vector2Int candidate = new Vector2Int(paths[i].Last().x + offsetX[j], paths[i].Last().y + offsetZ[j]);

                            // Neighbours outside the grid are ignored.
                            if (candidate.x >= 0 && candidate.y >= 0 && candidate.x < worldSizeX && candidate.y < worldSizeZ)
                            {
                                // The target door is tested before the EMPTY test because door
                                // cells belong to a room and are never free. The found path
                                // includes both door cells.
                                if (candidate == shortestDoorNext.Item2)
                                {
                                    found = true;
                                    foundTiles = paths[i];
                                    foundTiles.Add(candidate);
                                    break;
                                }
                                else if (_world[candidate.x, candidate.y].Item1.tileId == EMPTY)
                                {
                                    var copyOfPathForBranch = new List<Vector2Int>(paths[i]);
                                    copyOfPathForBranch.Add(candidate);
                                    paths.Add(copyOfPathForBranch);
                                    // Marking cells as visited ensures each cell is queued at most
                                    // once.
                                    _world[candidate.x, candidate.y].Item1.tileId = "visited";
                                }
                            }
                        }
                    }

                    // Visited marks are cleared after every search so the next pair sees those
                    // cells as free again.
                    for (int i = 0; i < worldSizeX; i++)
                        for (int j = 0; j < worldSizeZ; j++)
                            if (_world[i, j].Item1.tileId == "visited")
                                _world[i, j].Item1.tileId = EMPTY;

                    if (foundTiles != null)
                        allCorridors.Add(foundTiles);
                }
            }

            // Corridor cells are written only after every search has run. Later searches could
            // therefore route through the same cells, and corridors may share them.
            foreach (var cor in allCorridors)
            {
                foreach (var c in cor)
                {
                    // Only free cells become CORRIDOR, so the door cells at both ends keep their
                    // room tile, and a cell shared by two corridors is written once.
                    if (_world[c.x, c.y].Item1.tileId == EMPTY)
                    {
                        _world[c.x, c.y].Item1.tileId = CORRIDOR;

                        _world[c.x, c.y].Item1.pos = new Vector2Int(c.x, c.y);
                    }
                }
            }
        }

        //corridor decorator
        
        watch = Stopwatch.StartNew();

        // These are deferred LINQ queries, so each enumeration reshuffles with fresh sysRandom
        // values; the inner order differs for every x.
        var zeroToX = Enumerable.Range(0, worldSizeX).OrderBy(x => sysRandom.Next());
        var zeroToY = Enumerable.Range(0, worldSizeZ).OrderBy(x => sysRandom.Next());

        // Each entry holds the cell, the rotation in degrees (0 or 90) and the variator's prop or
        // enemy list for later spawning.
        var corridorPositions = new List<(Vector2Int, int, List<RoomFile.ExtraObjectsInRoom>)>();

        var corridorEnemies = new List<(Vector2Int, int, List<RoomFile.EnemiesInRoom>)>();

        if (!FORCE_SPAWN_MODE)
        {
            foreach (int x in zeroToX)
            {
                foreach (int y in zeroToY)
                {
                    if (_world[x, y].Item1.tileId == CORRIDOR)
                    {
                        var minDist = generationDetails.MinDistBetweenCorridorVariators;

                        // minDist / 2 is integer division, so minDist 3 gives a 3×3 window from
                        // x-1 to x+1. The area test skips the last grid row and column.
                        bool corridorVariatorNearbyUniform = DoesAreaContainTile(x - minDist / 2, y - minDist / 2, minDist, minDist, CORRIDOR_VAR_UNIFORM);
                        bool corridorVariatorNearbyDirectional = DoesAreaContainTile(x - minDist / 2, y - minDist / 2, minDist, minDist, CORRIDOR_VAR_DIRECTIONAL);

                        bool isNearCorridorDecorator = corridorVariatorNearbyDirectional || corridorVariatorNearbyUniform;

                        if (!isNearCorridorDecorator)
                        {
                            // Half of the eligible corridor cells get a uniform variator. The rest
                            // get a directional one only where the corridor runs straight, and
                            // other cells keep their plain corridor.
                            if (Util.IsValid(0.5f))
                            {
                                var toPlace = GetCorridorVariatorUniform();
                                // The cell takes the variator's first tile object, then is
                                // retagged so the spacing checks and the CORRIDOR equality tests
                                // see it as a variator.
                                _world[x, y].Item1 = toPlace.tiles[0];
                                _world[x, y].Item1.tileId = CORRIDOR_VAR_UNIFORM;
                                
                                corridorPositions.Add((new Vector2Int(x, y), 0, toPlace.extraObjects));
                                corridorEnemies.Add((new Vector2Int(x,y), 0, toPlace.enemies));
                            }
                            else
                            {
                                //need 2 connection points

                                var nextToSelfWest = IsTileAt(x - 1, y, CORRIDOR);
                                var nextToSelfEast = IsTileAt(x + 1, y, CORRIDOR);
                                // IsTileAt uses exact equality, so neighbouring variators do not
                                // count as corridor here.
                                var nextToSelfNorth = IsTileAt(x, y - 1, CORRIDOR);
                                var nextToSelfSouth = IsTileAt(x, y + 1, CORRIDOR);

                                //direction x = north
                                if (!nextToSelfWest && !nextToSelfEast && nextToSelfNorth && nextToSelfSouth && !IsTileDoor(x - 1, y) && !IsTileDoor(x + 1, y))
                                {
                                    var toPlace = GetCorridorVariatorDirectional();
                                    _world[x, y].Item1 = toPlace.tiles[0];
                                    _world[x, y].Item1.tileId = CORRIDOR_VAR_DIRECTIONAL;
                                    
                                    corridorPositions.Add((new Vector2Int(x, y), 0, toPlace.extraObjects));
                                    corridorEnemies.Add((new Vector2Int(x, y), 0, toPlace.enemies));

                                    _world[x, y].Item1.rot = 0;
                                }
                                //direction z = west
                                else if (nextToSelfWest && nextToSelfEast && !nextToSelfNorth && !nextToSelfSouth && !IsTileDoor(x, y - 1) && !IsTileDoor(x, y + 1))
                                {
                                    var toPlace = GetCorridorVariatorDirectional();
                                    _world[x, y].Item1 = toPlace.tiles[0];
                                    _world[x, y].Item1.tileId = CORRIDOR_VAR_DIRECTIONAL;
                                    
                                    corridorPositions.Add((new Vector2Int(x, y), 90, toPlace.extraObjects));
                                    corridorEnemies.Add((new Vector2Int(x, y), 90, toPlace.enemies));

                                    _world[x, y].Item1.rot = 90;
                                }
                            }
                        }
                    }
                }
            }
        }

        //secret rooms
        if (!FORCE_SPAWN_MODE)
        {
            // A new shuffle for the secret room search; the inner order again changes with every
            // gx.
            zeroToX = Enumerable.Range(0, generationDetails.worldSize.x).OrderBy(x => sysRandom.Next());
            zeroToY = Enumerable.Range(0, generationDetails.worldSize.y).OrderBy(x => sysRandom.Next());

            int maxSecretRooms = 0;

            foreach (int gx in zeroToX)
            {
                foreach (int gy in zeroToY)
                {
                    // Counts against the "secret" type's maxAmount.
                    if (maxSecretRooms < generationDetails.GetRoomType("secret").maxAmount)
                    {
                        // Up to ten redraws until a file passes its probability check; if none
                        // passes, the last draw is used anyway.
                        var fileReal = GetRandRoomFileOfType("secret");
                        for (int i = 0; i < 10; i++)
                        {
                            if (Util.IsValid(fileReal.probability))
                                break;
                            fileReal = GetRandRoomFileOfType("secret");
                        }

                        fileReal.RollTiles();

                        if (TileAt(gx, gy).tileId == EMPTY)
                        {
                            // Neighbours in the order -x, +x, +z, -z; sides outside the grid come
                            // back null and are skipped.
                            var neighbours = new[] {TileAt(gx - 1, gy), TileAt(gx + 1, gy), TileAt(gx, gy + 1), TileAt(gx, gy - 1)};
                            var roomNeighbours = new[] {RoomAt(gx - 1, gy), RoomAt(gx + 1, gy), RoomAt(gx, gy + 1), RoomAt(gx, gy - 1)};

                            int neighbourCount = 0;

                            for (int i = 0; i < neighbours.Length; i++)
                            {
                                if (neighbours[i] != null)
                                {
                                    // A neighbour owned by a room type that forbids secrets rules
                                    // out this cell, whatever the other sides hold.
                                    if (roomNeighbours[i] != null && !generationDetails.GetRoomType(roomNeighbours[i].type).spawnsSecrets)
                                    {
                                        neighbourCount = -2;
                                        break;
                                    }

                                    // Any neighbour that is not free is counted. The checks below
                                    // can still override the count with -1.
                                    if (neighbours[i].tileId != EMPTY)
                                        neighbourCount++;

                                    if (!neighbours[i].canSpawnSecret)
                                    {
                                        neighbourCount = -1;
                                        break;
                                    }

                                    if (!generationDetails.GetGround(neighbours[i].ground).isSolid)
                                    {
                                        neighbourCount = -1;
                                        break;
                                    }
                                }
                            }

                            // Exactly one occupied neighbour is required, so a secret room
                            // attaches to a single side; a cell with a corridor to the west and
                            // free cells elsewhere qualifies.
                            if (neighbourCount == 1)
                            {
                                var minDist = generationDetails.minDistBetweenSecretRooms;
                                bool nearbySecret = DoesAreaContainType(gx - minDist / 2, gy - minDist / 2, minDist, minDist, "secret");

                                // Padding 0 lets the secret room touch its neighbour directly.
                                if (!nearbySecret && DoesRoomFitAtPosition(fileReal, gx, gy, 0))
                                {
                                    // Rotation follows the first side (-x, +x, -z, +z) that holds
                                    // a room of a non-secret type or an unowned occupied tile such
                                    // as a corridor: -x gives RotateRoom(1), +x gives 3, -z gives
                                    // 2 and +z gives 0. If no side matches, the room is not
                                    // rotated.
                                    if (!RoomAtType(gx - 1, gy, "secret", true) || RoomAt(gx - 1, gy) == null && TileAtId(gx - 1, gy) != EMPTY)
                                        fileReal.RotateRoom(1);
                                    else if (!RoomAtType(gx + 1, gy, "secret", true) || RoomAt(gx + 1, gy) == null && TileAtId(gx + 1, gy) != EMPTY)
                                        fileReal.RotateRoom(3);
                                    else if (!RoomAtType(gx, gy - 1, "secret", true) || RoomAt(gx, gy - 1) == null && TileAtId(gx, gy - 1) != EMPTY)
                                        fileReal.RotateRoom(2);
                                    else if (!RoomAtType(gx, gy + 1, "secret", true) || RoomAt(gx, gy + 1) == null && TileAtId(gx, gy + 1) != EMPTY)
                                        fileReal.RotateRoom(0);

                                    InsertRoomIntoWorld(fileReal, gx, gy);
                                    maxSecretRooms++;
                                    // Only the inner loop ends, so at most one secret room is
                                    // placed per grid column gx.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //walls & Grounds
        for (int w = 0; w < worldSizeX; w++)
        {
            for (int z = 0; z < worldSizeZ; z++)
            {
                var currentTile = _world[w, z];

                // Free and blocked cells spawn nothing; all other cells get ground, ceiling and
                // tile objects at cell × 4.
                if (currentTile.Item1.tileId == EMPTY || currentTile.Item1.tileId == BLOCKED)
                    continue;

                // Room flags and tile extra flags are joined with '#' and appended to object
                // names, where later components can read them.
                string genericHintString = "";

                if (currentTile.Item2 != null && currentTile.Item2.roomFlags != null)
                    genericHintString = string.Join("#", currentTile.Item2.roomFlags);

                if (currentTile.Item1.extraFlags != null)
                    genericHintString += (genericHintString.Length > 0 ? "#" : "") + string.Join("#", currentTile.Item1.extraFlags);

                if (currentTile.Item1.ground != "none")
                {
                    GameObject ground = Instantiate(generationDetails.GetGround(currentTile.Item1.ground).gameObject, transform, true);
                    ground.transform.position = new Vector3(w * 4, 0, z * 4);
                    ground.transform.rotation = Quaternion.identity;
                    ground.name += "#" + string.Join("#", genericHintString);
                }

                if (currentTile.Item1.ceiling != "none")
                {
                    GameObject ceil = Instantiate(generationDetails.GetCeilingObjFor(currentTile.Item1.ceiling), transform, true);
                    // Room cells use their room's ceiling height and corridor cells use
                    // corridorHeight.
                    var ceilHeight = currentTile.Item2 != null ? currentTile.Item2.ceilingHeight : generationDetails.corridorHeight;
                    ceil.transform.position = new Vector3(w * 4, ceilHeight, z * 4);
                    ceil.transform.rotation = Quaternion.identity;
                    ceil.name += currentTile.Item1.tileId + " ";
                }

                // The tile object comes from the TileCreator for the building tile whose
                // identifier equals this cell's tileId, and is rotated by the tile's rot.
                GameObject tileToPlace = tileCreator.GetTileAsGameObject(GetBuildingTile(currentTile.Item1.tileId), this);
                tileToPlace.transform.SetParent(transform);
                tileToPlace.transform.position = new Vector3(w * 4, 0, z * 4);
                tileToPlace.transform.rotation = Quaternion.Euler(0, currentTile.Item1.rot, 0);
                tileToPlace.name += genericHintString;
            }
        }

        // The second pass adds walls and doors. It runs after all grounds exist, because PlaceWall
        // raycasts for ground beneath each wall.
        for (int w = 0; w < worldSizeX; w++)
        {
            for (int z = 0; z < worldSizeZ; z++)
            {
                if (_world[w, z].Item1.tileId == EMPTY || _world[w, z].Item1.tileId == BLOCKED)
                    continue;

                var currTile = _world[w, z];

                if (printDebugMessages)
                    print(currTile);

                var wall4 = generationDetails.GetWallMapping(currTile.Item1.wall).objectHeight4;
                var wall8 = generationDetails.GetWallMapping(currTile.Item1.wall).objectHeight8;

                // Heights above 3 pick the 8-high wall: corridors at the default 3 get the 4-high
                // one, and a room with ceiling 6 gets the 8-high one.
                var actualWall = (currTile.Item2 != null ? currTile.Item2.ceilingHeight : generationDetails.corridorHeight) > 3 ? wall8 : wall4;

                List<string> hints = new List<string>();

                if (currTile.Item2 != null && currTile.Item2.roomFlags != null)
                    hints.AddRange(currTile.Item2.roomFlags);
                if (currTile.Item1.extraFlags != null)
                    hints.AddRange(currTile.Item1.extraFlags);

                var hintAsArrayFlags = hints.ToArray();

                // Any tileId containing "NOWALL" skips walls and doors entirely.
                if (!currTile.Item1.tileId.Contains("NOWALL"))
                {
                    // Door cells get walls toward free, blocked or out-of-grid sides and then a
                    // door on each side that leads into a different, occupied area.
                    if (currTile.Item1.isDoor)
                    {
                        if (FORCE_SPAWN_MODE)
                            CheckAllWallsAndPlace(w, z, doorCube, 0f, null);

                        CheckAllWallsAndPlace(w, z, actualWall, 0f, hintAsArrayFlags, EMPTY, BLOCKED);

                        GameObject ob = GetDoorObjOfType(currTile.Item1.doorType);

                        if (ob != null)
                            CheckDoorPlacing(w, z, ob, actualWall, generationDetails.GetDoor(currTile.Item1.doorType).inset);
                    }
                    else if (currTile.Item2 != null)
                    {
                        // Room cells get a wall toward the grid border and toward any non-door
                        // neighbour whose id contains one of these strings. Matching is by
                        // substring, so "corridor" also matches both corridor variator ids.
                        CheckAllWallsAndPlace(w, z, actualWall, 0f, hintAsArrayFlags, EMPTY, BLOCKED, CORRIDOR, "shop", "corr_dirv");
                    }
                    else if (currTile.Item2 == null)
                    {
                        // Corridor cells use walls pulled 0.125 cells inwards. They face
                        // neighbouring room tiles, except doors and rooms whose type contains
                        // "secret", and they face free, blocked or out-of-grid sides.
                        CheckIfRoomAndPlaceWall(w, z, actualWall, -0.125f, hintAsArrayFlags, "secret");
                        CheckIfEmptyAndPlaceWall(w, z, actualWall, -0.125f, hintAsArrayFlags);
                    }
                }
            }
        }

        //spawn in the custom prefabs
        foreach (var roomInWorld in _spawnedRooms)
        {
            foreach (var extraObject in roomInWorld.Item1.extraObjects)
            {
                if (GetBuildingBlock(extraObject.identifier) == null)
                {
                    print(extraObject.identifier + " is missing its mapping in the room builder, skipping...");
                    continue;
                }

                GameObject newExtra = Instantiate(GetBuildingBlock(extraObject.identifier), transform);
                newExtra.transform.position = extraObject.pos + roomInWorld.Item2;
                newExtra.transform.eulerAngles = extraObject.rot;
                newExtra.name = extraObject.identifier;

                // In the room modder, objects are prepared for selection. Their combine markers
                // are removed so they stay separate, they are tagged clickable on the Static
                // layer, and each gets a collider if its root has none: a MeshCollider from the
                // first child mesh, or a BoxCollider when no mesh exists.
                if (this.FORCE_SPAWN_MODE && GameHandler.IN_MODDER)
                {
                    var combiners = newExtra.GetComponentsInChildren<MeshCombineCanditate>();
                    foreach (var combiner in combiners)
                        DestroyImmediate(combiner);

                    newExtra.transform.tag = "ModdingClickable";

                    newExtra.gameObject.layer = LayerMask.NameToLayer("Static");

                    if (newExtra.GetComponentInChildren<MeshFilter>() == null)
                    {
                        if (newExtra.GetComponent<Collider>() == null)
                            newExtra.AddComponent<BoxCollider>();
                    }
                    else if (newExtra.GetComponent<Collider>() == null)
                    {
                        var mc = newExtra.AddComponent<MeshCollider>();
                        mc.sharedMesh = newExtra.GetComponentInChildren<MeshFilter>().sharedMesh;
                    }

                    var moddingInstance = ModdingHandlerRooms.instance;

                    var extraComp = newExtra.AddComponent<ExtraObject>();
                    extraComp.extraObjects = extraObject;

                    // Mesh-less objects get a labelled highlighter tinted with the first three MD5
                    // bytes of their name at alpha 0.3, so equal names share a colour; bytes 255,
                    // 0, 128 give (1, 0, 0.502, 0.3).
                    if (newExtra.GetComponentInChildren<MeshFilter>() == null)
                    {
                        var highlighter = Instantiate(moddingInstance.noMeshfilterObj, newExtra.transform, true);
                        highlighter.GetComponentInChildren<TMPro.TextMeshPro>().text = newExtra.gameObject.name;
                        highlighter.transform.localPosition = Vector3.zero;
                        highlighter.transform.localScale = Vector3.one;

                        var md5 = ModdingHandlerRooms.instance.md5;

                        var hashHash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(newExtra.name));
                        var hashRGB = new Color(hashHash[0] / 255f, hashHash[1] / 255f, hashHash[2] / 255f, 0.3f);

                        foreach (var mat in highlighter.GetComponentsInChildren<MeshRenderer>().Select(x => x.material).ToArray())
                        {
                            mat.color = hashRGB;
                        }
                    }
                }
            }
        }

        //spawn corridor props
        foreach (var corri in corridorPositions)
        {
            foreach (var corridorProp in corri.Item3)
            {
                if (GetBuildingBlock(corridorProp.identifier) == null)
                {
                    print(corridorProp.identifier + " is missing its mapping in the room builder, skipping...");
                    continue;
                }

                GameObject newExtra = Instantiate(GetBuildingBlock(corridorProp.identifier), transform);
                newExtra.transform.position = corridorProp.pos + new Vector3(corri.Item1.x * 4, 0, corri.Item1.y * 4);
                newExtra.transform.eulerAngles = corridorProp.rot;

                newExtra.transform.RotateAround(new Vector3(corri.Item1.x * 4, 0, corri.Item1.y * 4), Vector3.up, corri.Item2);

                newExtra.name = corridorProp.identifier;
            }
        }

        // Corridor enemy markers get an enemy chosen in two steps: the entry picks a mapping id,
        // and GenerationDetails picks a prefab from that mapping.
        foreach (var corri in corridorEnemies)
        {
            foreach (var corridorEnemy in corri.Item3)
            {
                GameObject newExtra = Instantiate(enemySpawnPositionPrefab, transform);
                newExtra.transform.position = corridorEnemy.pos + new Vector3(corri.Item1.x * 4, 0, corri.Item1.y * 4);
                newExtra.transform.rotation = Quaternion.identity;

                newExtra.GetComponent<EnemySpawnPosition>().objToSpawn = generationDetails.GetRandEnemy(corridorEnemy.GetRandEnemy());
            }
        }
        
        //spawn enemies
        foreach (var roomInWorld in _spawnedRooms)
        {
            foreach (var enemy in roomInWorld.Item1.enemies)
            {
                GameObject newEnemy = Instantiate(enemySpawnPositionPrefab, transform);
                newEnemy.transform.position = roomInWorld.Item2 + enemy.pos;
                newEnemy.transform.rotation = Quaternion.identity;

                newEnemy.GetComponent<EnemySpawnPosition>().objToSpawn = generationDetails.GetRandEnemy(enemy.GetRandEnemy());

                if (this.FORCE_SPAWN_MODE && GameHandler.IN_MODDER)
                {
                    // The modder maps each marker to its source entry and shows every possible
                    // enemy id on it.
                    ModdingHandlerRooms.instance.enemyInfos.Add(newEnemy.GetComponent<EnemySpawnPosition>(), enemy);
                    newEnemy.GetComponent<EnemySpawnPosition>().UpdateModderInfos(string.Join("\n", enemy.possibleEnemies));
                }
            }
        }

        // FindObjectsOfType searches the whole scene, not only this generator's children.
        foreach (var mm in FindObjectsOfType<MaterialOnGenerationChange>())
        {
            mm.GetComponent<MeshRenderer>().sharedMaterial = generationDetails.baseMaterial;
        }

        watch.Stop();
        
        if (printDebugMessages)
            print("Time for instantiating Layout tiles: " + watch.ElapsedMilliseconds);

        //vegetate
        watch = Stopwatch.StartNew();
        // Every Vegetater on this GameObject runs once, after all layout objects exist.
        var vgtComps = GetComponents<Vegetater>();
        foreach (var vegetater in vgtComps)
        {
            vegetater.Vegetate();
        }
        watch.Stop();

        if (printDebugMessages)
            print("Time for Vegetating tiles: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        
        // A WallPlacer component on the same GameObject is required; it receives this generator.
        GetComponent<WallPlacer>().Place(this);
        
        watch.Stop();
        
        if (printDebugMessages)
            print("Time for extra stuff on wall placing: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();

        var decs = GetComponents<WallDecorator>();
        foreach (var decorator in decs)
        {
            decorator.Decorate(this);
        }
        
        watch.Stop();
        if (printDebugMessages)
            print("Time for decorating walls: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        var decsGround = GetComponents<CeilingDecorator>();
        foreach (var decorator in decsGround)
        {
            decorator.Decorate();
        }
        watch.Stop();

        if (printDebugMessages)
            print("Time for decorating Ceilings: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        var customGenerators = GetComponents<CustomGenerator>();
        foreach (var gen in customGenerators)
        {
            gen.Generate(this);
        }
        watch.Stop();

        if (printDebugMessages)
            print("Time for decorating custom stuff: " + watch.ElapsedMilliseconds);

        // At door cells, each neighbour with a lower positive ceiling gets a 4-high wall lifted to
        // that neighbour's ceiling height, closing the gap above the lower side; a door in a room
        // with ceiling 6 next to a corridor at 3 gets a wall starting at height 3. GetCeilHeight
        // returns -1 outside the grid, which the > 0 test excludes.
        for (int w = 0; w < worldSizeX; w++)
        {
            for (int z = 0; z < worldSizeZ; z++)
            {
                if (!_world[w, z].Item1.isDoor)
                    continue;

                float ceilHeight = GetCeilHeight(w, z);

                float ceilHeightLeft = GetCeilHeight(w - 1, z), ceilHeightRight = GetCeilHeight(w + 1, z);
                float ceilHeightUp = GetCeilHeight(w, z - 1), ceilHeightdown = GetCeilHeight(w, z + 1);

                var prefab4 = generationDetails.GetWallMapping(_world[w, z].Item1.wall).objectHeight4;

                if (ceilHeightUp > 0 && ceilHeightUp < ceilHeight)
                    PlaceWall(w, z - 0.5f, 0, prefab4, null, ceilHeightUp, "wall_heightDiff");
                if (ceilHeightdown > 0 && ceilHeightdown < ceilHeight)
                    PlaceWall(w, z + 0.5f, 180, prefab4, null, ceilHeightdown, "wall_heightDiff");

                if (ceilHeightLeft > 0 && ceilHeightLeft < ceilHeight)
                    PlaceWall(w - 0.5f, z, 90, prefab4, null, ceilHeightLeft, "wall_heightDiff");
                if (ceilHeightRight > 0 && ceilHeightRight < ceilHeight)
                    PlaceWall(w + 0.5f, z, 270, prefab4, null, ceilHeightRight, "wall_heightDiff");
            }
        }
        
        watch = Stopwatch.StartNew();
        RemoveDuplicatePitWalls();
        watch.Stop();
        
        if (printDebugMessages)
            print("Time for deleting duplicate pit walls: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        RemoveNearTorches();
        watch.Stop();
        
        if (printDebugMessages)
            print("Time for removing near torches: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        // Must run before CombineAndOptimizeMeshes, which destroys every RoomComponent object.
        ApplyRoomComponentOptions();
        watch.Stop();

        if (printDebugMessages)
            print("Time for room component options: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        // The navmesh is baked before mesh combining, while doors and room components still exist.
        GetComponent<NavMeshSurface>().BuildNavMesh();
        watch.Stop();
        if (printDebugMessages)
            print("Time for Navmesh: " + watch.ElapsedMilliseconds);

        watch = Stopwatch.StartNew();
        CombineAndOptimizeMeshes();
        watch.Stop();
        if (printDebugMessages)
            print("Time for Mesh Combine: " + watch.ElapsedMilliseconds);


        DungeonGenerated?.Invoke();

        // Sums vertexCount once per use of each shared mesh, so a 24-vertex mesh used 10 times
        // reports 240. The list is printed in ascending order whether or not printDebugMessages is
        // set.
        var myVerts = transform.GetComponentsInChildren<MeshFilter>().Where(x => x.sharedMesh != null).Select(x => x.sharedMesh);

        Dictionary<Mesh, int> _amount = new Dictionary<Mesh, int>();

        foreach (var mesh in myVerts)
        {
            if (_amount.ContainsKey(mesh))
                _amount[mesh] += mesh.vertexCount;
            else
                _amount.Add(mesh, mesh.vertexCount);
        }

        foreach (var meshName in _amount.Keys.OrderBy(x => _amount[x]))
        {
            print(meshName.name + ": " + _amount[meshName]);
        }

        if (printDebugMessages)
            print("Generated: " + transform.childCount + " children (total transforms: " + GetComponentsInChildren<Transform>().Length + ")");

        if (printDebugMessages)
            CopyWorldToDebugArray();
    }

    /// <summary>
    /// Returns -1 outside the grid, corridorHeight for cells without a room (corridors and free
    /// cells), and the room's ceiling height otherwise.
    /// </summary>
    private float GetCeilHeight(int x, int y)
    {
        if (y < 0 || x < 0 || x > generationDetails.worldSize.x - 1 || y > generationDetails.worldSize.y - 1)
            return -1;
        if (_world[x, y].Item2 == null)
            return generationDetails.corridorHeight;
        return _world[x, y].Item2.ceilingHeight;
    }

    /// <summary>
    /// Returns null outside the grid; callers that read fields directly must stay in range.
    /// </summary>
    private RoomFile.TileInRoom TileAt(int x, int y)
    {
        if (x < 0 || y < 0 || x > generationDetails.worldSize.x - 1 || y > generationDetails.worldSize.y - 1)
            return null;
        return _world[x, y].Item1;
    }

    /// <summary>
    /// Cells outside the grid read as EMPTY.
    /// </summary>
    private string TileAtId(int x, int y)
    {
        var toReturn = TileAt(x, y);

        if (toReturn == null)
            return EMPTY;
        return toReturn.tileId;
    }

    /// <summary>
    /// ifNull is returned both for cells without a room and for cells outside the grid.
    /// </summary>
    private bool RoomAtType(int x, int y, string type, bool ifNull = false)
    {
        var room = RoomAt(x, y);

        if (room == null)
            return ifNull;

        return room.type == type;
    }

    private RoomFile RoomAt(int x, int y)
    {
        if (x < 0 || y < 0 || x > generationDetails.worldSize.x - 1 || y > generationDetails.worldSize.y - 1)
            return null;
        return _world[x, y].Item2;
    }

    /// <summary>
    /// Picks a random template of the uniform variator type and deep-copies it, so the tile object
    /// written into the grid is not the template's own.
    /// </summary>
    private RoomCreator.RoomFile GetCorridorVariatorUniform()
    {
        var r = roomFiles.Where(x => x.type == CORRIDOR_VAR_UNIFORM).OrderBy(x => UnityEngine.Random.value).ElementAt(0).DeepCopy();

        return r;
    }
    
    private RoomCreator.RoomFile GetCorridorVariatorDirectional()
    {
        var r = roomFiles.Where(x => x.type == CORRIDOR_VAR_DIRECTIONAL).OrderBy(x => UnityEngine.Random.value).ElementAt(0).DeepCopy();

        return r;
    }

    /// <summary>
    /// False outside the grid.
    /// </summary>
    private bool IsTileDoor(int x, int y)
    {
        return TileAt(x, y) != null && TileAt(x, y).isDoor;
    }

    private GameObject GetBuildingBlock(string id)
    {
        foreach (var block in buildingBlocks)
            if (block.identifier == id)
                return block.gameObject;
        return null;
    }

    /// <summary>
    /// Exact tileId comparison against any of the given ids; false outside the grid.
    /// </summary>
    private bool IsTileAt(int x, int y, params string[] tiles)
    {
        if (x < 0 || x > generationDetails.worldSize.x - 1)
            return false;
        if (y < 0 || y > generationDetails.worldSize.y - 1)
            return false;

        foreach (var tile in tiles)
        {
            if (_world[x, y].Item1.tileId == tile)
                return true;
        }

        return false;
    }

    /// <summary>
    /// First mapping for the type that has objects wins, and a random object is taken from it; with
    /// none, no door is placed on that cell.
    /// </summary>
    private GameObject GetDoorObjOfType(string s)
    {
        foreach (var mapping in generationDetails.doorMappings)
        {
            if (mapping.doorType == s && mapping.possibleObjects != null && mapping.possibleObjects.Length != 0)
                return mapping.possibleObjects[UnityEngine.Random.Range(0, mapping.possibleObjects.Length)];
        }
        return null;
    }

    /// <summary>
    /// Shuffles all files, keeps those of the type that were not inserted yet or allow duplicates,
    /// and deep-copies the first. The query is deferred, so Count and ElementAt each reshuffle. A
    /// copy that fails its probability check makes the method call itself again; no candidate at
    /// all yields null.
    /// </summary>
    private RoomFile GetRandRoomFileOfType(string _type)
    {
        var objsWithType = roomFiles.OrderBy(x => UnityEngine.Random.value).Where(x => x.type == _type).Where(x => x.allowDuplicates || !roomsAdded.Contains(x.fileName));

        if (objsWithType.Count() > 0)
        {
            var toEvaluate = objsWithType.ElementAt(0).DeepCopy();

            if (!Util.IsValid(toEvaluate.probability))
                return GetRandRoomFileOfType(_type);

            return toEvaluate;
        }
        return null;
    }

    /// <summary>
    /// Splits on '#': field 3 is parsed as a height in invariant culture, with 3 as the default,
    /// and field 5 becomes comma-separated flags. "a#b#c#4.5#d#x,y" gives (4.5, ["x", "y"]).
    /// </summary>
    private (float, string[]) ProcessTile(string _tile)
    {
        var separated = _tile.Split('#');

        float height = 3f;

        string[] flags = null;

        if (separated.Length >= 4)
        {
            height = float.Parse(separated[3], CultureInfo.InvariantCulture);
        }

        if (separated.Length >= 6)
        {
            flags = separated[5].Split(',');
        }

        return (height, flags);
    }
    
    /// <summary>
    /// Checks the square of side 2 × depth + 1 around the cell, centre included; depth 1 checks a
    /// 3×3 block.
    /// </summary>
    private bool ExistsNextToTile(int x, int y, int depth, params string[] tiles)
    {
        for (int i = x - depth; i <= x + depth; i++)
            for (int j = y - depth; j <= y + depth; j++)
                if (IsTileAt(i, j, tiles))
                    return true;

        return false;
    }

    /// <summary>
    /// Counts the four edge neighbours whose id matches; cells outside the grid never count.
    /// </summary>
    private int GetAmountOfNeighbouringTiles(int x, int y, params string[] tiles)
    {
        var nc = 0;

        if (IsTileAt(x - 1, y, tiles))
            nc++;
        if (IsTileAt(x + 1, y, tiles))
            nc++;
        if (IsTileAt(x, y + 1, tiles))
            nc++;
        if (IsTileAt(x, y - 1, tiles))
            nc++;

        return nc;
    }

    /// <summary>
    /// True only if every cell of the rectangle is in range and has the id. The last row and column
    /// count as out of range, and an empty rectangle gives true.
    /// </summary>
    private bool IsWholeAreaTile(int px, int py, int rx, int ry, string tileID)
    {
        for (int x = px; x < px + rx; x++)
        {
            for (int y = py; y < py + ry; y++)
            {
                if (x < 0 || y < 0)
                    return false;

                if (x >= generationDetails.worldSize.x - 1)
                    return false;

                if (y >= generationDetails.worldSize.y - 1)
                    return false;

                if (_world[x, y].Item1.tileId != tileID)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Cells outside the grid, and those in the last row or column, are skipped rather than failing
    /// the test; only cells owned by a room of the type count.
    /// </summary>
    private bool DoesAreaContainType(int px, int py, int sx, int sy, string type)
    {
        for (int x = px; x < px + sx; x++)
            for (int y = py; y < py + sy; y++)
                if (x >= 0 && y >= 0 && x < generationDetails.worldSize.x - 1 && y < generationDetails.worldSize.y - 1 && _world[x, y].Item2 != null && _world[x, y].Item2.type == type)
                    return true;
        return false;
    }

    private bool DoesAreaContainTile(int px, int py, int sx, int sy, string tileID)
    {
        for (int x = px; x < px + sx; x++)
            for (int y = py; y < py + sy; y++)
                if (x >= 0 && y >= 0 && x < generationDetails.worldSize.x - 1 && y < generationDetails.worldSize.y - 1 && _world[x, y].Item1.tileId == tileID)
                    return true;
        return false;
    }

    /// <summary>
    /// Raises DungeonCompleted with the current floor, so GameHandler.instance must exist.
    /// </summary>
    public void CompleteDungeon()
    {
        DungeonCompleted?.Invoke(GameHandler.instance.currentFloor);
    }

    /// <summary>
    /// Removes overlapping markers, flattens combine candidates, merges meshes per CombineInfo when
    /// combining is enabled, and strips helper components and empty leaf objects.
    /// </summary>
    void CombineAndOptimizeMeshes()
    {
        SamePositionChecker[] samePosActive = transform.GetComponentsInChildren<SamePositionChecker>();

        for (int i = 0; i < samePosActive.Length; i++)
        {
            for (int j = 0; j < samePosActive.Length; j++)
            {
                var itemOne = samePosActive[i];
                var itemTwo = samePosActive[j];

                if (itemOne == null || itemTwo == null || itemOne == itemTwo)
                    continue;

                // Two markers within 0.05 units: if their y rotations differ by more than 10
                // degrees both go, otherwise only the first. Angles 0 and 90 remove both, 0 and 5
                // keep the second. DestroyImmediate makes later checks of a removed marker compare
                // equal to null.
                if (Vector3.Distance(itemOne.transform.position, itemTwo.transform.position) < 0.05f)
                {
                    if (Mathf.Abs(itemOne.transform.eulerAngles.y - itemTwo.transform.eulerAngles.y) > 10f)
                    {
                        DestroyImmediate(itemTwo.gameObject);
                    }

                    DestroyImmediate(itemOne.gameObject);
                }
            }
        }

        {
            // Children are moved to the generator root while keeping world positions, iterating
            // backwards because each move shifts the remaining child indexes.
            foreach (MeshCombineCanditate x in GetComponentsInChildren<MeshCombineCanditate>().Where(x => x.transform.childCount > 0).ToArray())
            {
                for (int i = x.transform.childCount - 1; i >= 0; i--)
                {
                    x.transform.GetChild(i).SetParent(transform, true);
                }
            }

            foreach (var combineInfo in this.combineInfos)
            {
                if (DEBUG_ENABLE_COMBINE)
                {
                    GameObject combOriginal = new GameObject(
                        "Combiners " + Enum.GetName(typeof(MeshCombineCanditate.TYPE), combineInfo.type));
                    combOriginal.transform.SetParent(transform);
                    combOriginal.transform.localPosition = Vector3.zero;

                    // Lays a grid of combiners over the level; a 120-unit side with radius 5 gives
                    // x and z values 0, 10, …, 110, that is 12 × 12 combiners.
                    for (int x = minX; x < maxX; x += (int) (combineInfo.manhattanRadius * 2))
                    {
                        for (int z = minZ; z < maxZ; z += (int) (combineInfo.manhattanRadius * 2))
                        {
                            GameObject comb = new GameObject("combiner " + x + "," + z);
                            comb.transform.SetParent(combOriginal.transform);
                            comb.transform.localPosition = new Vector3(x, 0, z);
                            comb.AddComponent<MeshFilter>();
                            comb.AddComponent<MeshRenderer>().material = combineInfo.material;
                            comb.layer = LayerMask.NameToLayer(combineInfo.layerToSetOn);

                            if (!combineInfo.hasShadow)
                                comb.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                            if (combineInfo.generateCollider)
                            {
                                comb.AddComponent<MeshCollider>().sharedMaterial = combineInfo.physicMaterial;
                            }

                            // Each combiner collects meshes of its type within manhattanRadius of
                            // its position under this transform.
                            comb.AddComponent<MeshCombine>().Combine(transform, combineInfo.manhattanRadius, combineInfo.type);
                        }
                    }
                }
            }

            foreach (Door doorle in GetComponentsInChildren<Door>())
            {
                DestroyImmediate(doorle.gameObject);
            }

            foreach (var grComp in GetComponentsInChildren<RoomComponent>())
            {
                if (grComp == null)
                    continue;

                // Only direct children are lifted to the generator root before the RoomComponent
                // object is destroyed. Nested RoomComponents destroyed with a parent then compare
                // equal to null and are skipped.
                foreach (var child in grComp.GetComponentsInChildren<Transform>().Where(x => x.parent == grComp.transform).ToArray())
                {
                    child.parent = this.transform;
                }
                
                DestroyImmediate(grComp.gameObject);
            }

            foreach (var et in GetComponentsInChildren<EitherOr>())
            {
                if (et != null)
                    DestroyImmediate(et);
            }

            // Removes objects that have only a Transform, no children and no DontOptimizeCombine
            // tag. Parents come before children in the traversal, so a parent emptied in pass one
            // is removed in pass two; deeper empty chains are only partly removed.
            var maxLoops = 2;

            for (int n = 0; n < maxLoops; n++)
            {
                foreach (var child in GetComponentsInChildren<Transform>())
                {
                    if (child != null && child.gameObject.GetComponents<Component>().Length == 1 && child.childCount == 0 && child.tag != "DontOptimizeCombine")
                    {
                        DestroyImmediate(child.gameObject);
                    }
                }
            }
        }
    }

    private void ApplyRoomComponentOptions()
    {
        foreach (var rc in transform.GetComponentsInChildren<RoomComponent>())
        {
            rc.ApplyComponentOptions(1f);
        }
    }

    /// <summary>
    /// Pit walls from two neighbouring cells land on the same edge; the random offset is at most
    /// 0.0004 per axis, far below 0.05. Every pit object that overlaps another is deactivated, not
    /// destroyed.
    /// </summary>
    void RemoveDuplicatePitWalls()
    {
        var pits = transform.GetComponentsInChildren<Transform>().Where(x => x != null && x.name.Contains("pit4")).ToArray();

        for (int j = 0; j < pits.Length; j++)
        {
            for (int k = j + 1; k < pits.Length; k++)
            {
                if (pits[j] != null && pits[k] != null && pits[j] != pits[k] && Vector3.Distance(pits[j].transform.position, pits[k].transform.position) < 0.05f)
                {
                    pits[j].gameObject.SetActive(false);
                    pits[k].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Earlier torches in the array win: each surviving torch destroys later and earlier torches
    /// within range, except those named chandelier or lava, which are never removed but still
    /// remove others. With a range of 7 and torches at 0, 5 and 10 on a line, only the one at 5 is
    /// removed.
    /// </summary>
    void RemoveNearTorches()
    {
        var torches = transform.GetComponentsInChildren<Transform>().Where(x => x.tag == "DungeonTorch").ToArray();

        for (int l = 0; l < torches.Length; l++)
        {
            if (torches[l] == null)
                continue;

            for (int m = 0; m < torches.Length; m++)
            {
                if (l == m || torches[m] == null)
                    continue;

                if (Vector3.Distance(torches[l].transform.position, torches[m].transform.position) < generationDetails.minDistBetweenTorches && !torches[m].name.Contains("chandelier") && !torches[m].name.Contains("lava"))
                {
                    DestroyImmediate(torches[m].gameObject);
                    torches[m] = null;
                }
            }
        }
    }

    /// <summary>
    /// Same as the main overload with no ignored ids.
    /// </summary>
    void CheckAllWallsAndPlace(int x, int y, GameObject wallToSpawn, float expandWalls, string[] flags, params string[] checkAgainst)
    {
        CheckAllWallsAndPlace(x, y, wallToSpawn, expandWalls, flags, new string[0], checkAgainst);
    }

    /// <summary>
    /// Places a wall on each side whose neighbour belongs to a room whose type contains none of
    /// ignoreRooms and is not a door. Offsets are in cells, so PlaceWall multiplies them by 4.
    /// Rotation is 0 for -z, 180 for +z, 90 for -x and 270 for +x.
    /// </summary>
    void CheckIfRoomAndPlaceWall(int x, int y, GameObject wallToSpawn, float expandWalls, string[] flags, params string[] ignoreRooms)
    {
        if (RoomAt(x, y - 1) != null && !ignoreRooms.Any(RoomAt(x, y - 1).type.Contains) && !TileAt(x, y - 1).isDoor)
            PlaceWall(x, y - (0.5f + expandWalls), 0, wallToSpawn, flags);
        if (RoomAt(x, y + 1) != null && !ignoreRooms.Any(RoomAt(x, y + 1).type.Contains) && !TileAt(x, y + 1).isDoor)
            PlaceWall(x, y + (0.5f + expandWalls), 180, wallToSpawn, flags);

        if (RoomAt(x - 1, y) != null && !ignoreRooms.Any(RoomAt(x - 1, y).type.Contains) && !TileAt(x - 1, y).isDoor)
            PlaceWall(x - (0.5f + expandWalls), y, 90, wallToSpawn, flags);
        if (RoomAt(x + 1, y) != null && !ignoreRooms.Any(RoomAt(x + 1, y).type.Contains) && !TileAt(x + 1, y).isDoor)
            PlaceWall(x + (0.5f + expandWalls), y, 270, wallToSpawn, flags);
    }

    /// <summary>
    /// Sides outside the grid count as free, so corridor cells on the border get a wall there.
    /// </summary>
    void CheckIfEmptyAndPlaceWall(int x, int y, GameObject wallToSpawn, float expandWalls, string[] flags)
    {
        var top = TileAt(x, y - 1);

        if (top == null || (top != null && IsEmptyOrBlocked(top.tileId)))
            PlaceWall(x, y - (0.5f + expandWalls), 0, wallToSpawn, flags);

        top = TileAt(x, y + 1);

        if (top == null || (top != null && IsEmptyOrBlocked(top.tileId)))
            PlaceWall(x, y + (0.5f + expandWalls), 180, wallToSpawn, flags);

        top = TileAt(x - 1, y);

        if (top == null || (top != null && IsEmptyOrBlocked(top.tileId)))
            PlaceWall(x - (0.5f + expandWalls), y, 90, wallToSpawn, flags);

        top = TileAt(x + 1, y);

        if (top == null || (top != null && IsEmptyOrBlocked(top.tileId)))
            PlaceWall(x + (0.5f + expandWalls), y, 270, wallToSpawn, flags);
    }

    bool IsEmptyOrBlocked(string s)
    {
        return s == EMPTY || s == BLOCKED;
    }

    void CheckAllWallsAndPlace(int x, int y, GameObject wallToSpawn, float expandWalls, string[] flags, string[] ignore, params string[] checkAgainst)
    {
        // A side outside the grid always gets a wall. Otherwise the neighbour's id must contain
        // some checkAgainst string, none of the ignore strings, and the neighbour must not be a
        // door; with an empty checkAgainst only border sides get walls.
        if (y - 1 < 0 || (checkAgainst.Any(_world[x, y - 1].Item1.tileId.Contains) && !ignore.Any(_world[x, y - 1].Item1.tileId.Contains) && !_world[x, y - 1].Item1.isDoor))
            PlaceWall(x, y - (0.5f + expandWalls), 0, wallToSpawn, flags);

        if (y + 1 >= generationDetails.worldSize.y || (checkAgainst.Any(_world[x, y + 1].Item1.tileId.Contains) && !ignore.Any(_world[x, y + 1].Item1.tileId.Contains) && !_world[x, y + 1].Item1.isDoor))
            PlaceWall(x, y + (0.5f + expandWalls), 180, wallToSpawn, flags);

        if (x - 1 < 0 || (checkAgainst.Any(_world[x - 1, y].Item1.tileId.Contains) && !ignore.Any(_world[x - 1, y].Item1.tileId.Contains) && !_world[x - 1, y].Item1.isDoor))
            PlaceWall(x - (0.5f + expandWalls), y, 90, wallToSpawn, flags);

        if (x + 1 >= generationDetails.worldSize.x || (checkAgainst.Any(_world[x + 1, y].Item1.tileId.Contains) && !ignore.Any(_world[x + 1, y].Item1.tileId.Contains) && !_world[x + 1, y].Item1.isDoor))
            PlaceWall(x + (0.5f + expandWalls), y, 270, wallToSpawn, flags);
    }

    /// <summary>
    /// Places a door on each in-grid side whose neighbour is occupied and has a different owner, so
    /// a door never faces into its own room. The neighbour's ground decides between the door and
    /// the wall fallback.
    /// </summary>
    void CheckDoorPlacing(int x, int y, GameObject doorToPlace, GameObject wallFallback, float expandWalls)
    {
        var top = TileAt(x, y + 1);
        var bot = TileAt(x, y - 1);
        var left = TileAt(x - 1, y);
        var right = TileAt(x + 1, y);

        if (y < generationDetails.worldSize.y - 1 && _world[x, y].Item2 != RoomAt(x, y + 1) && !IsEmptyOrBlocked(top.tileId))
        {
            bool groundSolid = generationDetails.GetGround(top.ground).isSolid;
            PlaceWall(x, y + (0.5f + expandWalls), 180, groundSolid ? doorToPlace : wallFallback, null);
        }

        if (y > 0 && _world[x, y].Item2 != RoomAt(x, y - 1) && !IsEmptyOrBlocked(bot.tileId))
        {
            bool groundSolid = generationDetails.GetGround(bot.ground).isSolid;
            PlaceWall(x, y - (0.5f + expandWalls), 0, groundSolid ? doorToPlace : wallFallback, null);
        }

        if (x > 0 && _world[x, y].Item2 != RoomAt(x - 1, y) && !IsEmptyOrBlocked(left.tileId))
        {
            bool groundSolid = generationDetails.GetGround(left.ground).isSolid;
            PlaceWall(x - (0.5f + expandWalls), y, 90, groundSolid ? doorToPlace : wallFallback, null);
        }

        if (x < generationDetails.worldSize.x - 1 && _world[x, y].Item2 != RoomAt(x + 1, y) && !IsEmptyOrBlocked(right.tileId))
        {
            bool groundSolid = generationDetails.GetGround(right.ground).isSolid;
            PlaceWall(x + (0.5f + expandWalls), y, 270, groundSolid ? doorToPlace : wallFallback, null);
        }
    }

    /// <summary>
    /// Like CheckAllWallsAndPlace, except that sides outside the grid get no wall and door
    /// neighbours are not excluded.
    /// </summary>
    void CheckAllWallsAndPlaceIgnoreWorldBorder(int x, int y, GameObject wallToSpawn, float expandWalls, string[] flags, string[] ignore, params string[] checkAgainst)
    {
        if (y - 1 >= 0 && checkAgainst.Any(_world[x, y - 1].Item1.tileId.Contains) && !ignore.Any(_world[x, y - 1].Item1.tileId.Contains))
            PlaceWall(x, y - (0.5f + expandWalls), 0, wallToSpawn, flags);

        if (y + 1 < generationDetails.worldSize.y && checkAgainst.Any(_world[x, y + 1].Item1.tileId.Contains) && !ignore.Any(_world[x, y + 1].Item1.tileId.Contains))
            PlaceWall(x, y + (0.5f + expandWalls), 180, wallToSpawn, flags);

        if (x - 1 >= 0 && checkAgainst.Any(_world[x - 1, y].Item1.tileId.Contains) && !ignore.Any(_world[x - 1, y].Item1.tileId.Contains))
            PlaceWall(x - (0.5f + expandWalls), y, 90, wallToSpawn, flags);

        if (x + 1 < generationDetails.worldSize.x && checkAgainst.Any(_world[x + 1, y].Item1.tileId.Contains) && !ignore.Any(_world[x + 1, y].Item1.tileId.Contains))
            PlaceWall(x + (0.5f + expandWalls), y, 270, wallToSpawn, flags);
    }

    /// <summary>
    /// Returns the live grid array, so callers share and can change the generator's state.
    /// </summary>
    public (RoomFile.TileInRoom, RoomFile)[,] GetWorld()
    {
        return _world;
    }

    #region Instantiate Methods

    /// <summary>
    /// Turns cell coordinates into world positions (× 4) with a tiny random offset on each axis,
    /// and does nothing for a null prefab. A wall at cell (3, 2.5) lands near (12, height, 10).
    /// </summary>
    void PlaceWall(float x, float y, float yRot, GameObject wallToPlace, string[] flags, float height = 0f, string customName = "wall ")
    {
        if ((wallToPlace == null))
            return;

        GameObject wall = Instantiate(wallToPlace, transform);
        wall.transform.position = new Vector3(x * 4 + GetRandEpsilon(), height + GetRandEpsilon(), y * 4 + GetRandEpsilon());
        wall.transform.rotation = Quaternion.Euler(0, yRot, 0);
        wall.name = customName + "(" + wallToPlace.name + ")";


        // When nothing on the Ground layer lies within 1.5 units below a point one unit in front
        // of and one unit above the wall, the wall's first child is disabled and the name is
        // marked.
        if (!Physics.Raycast(wall.transform.position + wall.transform.forward + Vector3.up, Vector3.down, 1.5f, LayerMask.GetMask("Ground")))
        {
            wall.name += "NoBottomMarker";
            if (wall.transform.childCount > 0)
            {
                wall.transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        if (flags != null)
            wall.name += "#" + string.Join("#", flags);
    }

    float GetRandEpsilon()
    {
        // Up to 0.0004 units per axis, which stays well inside the 0.05 tolerance of the duplicate
        // checks; each call consumes a Unity Random value.
        return UnityEngine.Random.Range(0f, 0.0004f);
    }

    #endregion

    /// <summary>
    /// DestroyImmediate removes children at once, so childCount shrinks on every pass; the counter
    /// only bounds the loop. The NavMeshSurface on this GameObject has its baked data removed.
    /// </summary>
    public void ResetValues()
    {
        var safety = 0;

        while (transform.childCount > 0)
        {
            safety++;
            
            if (safety > 100000)
            {
                print("COULD NOT RESET VALUES CORRECTLY BECAUSE I DONT KNOW...");
                break;
            }

            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        NavMeshSurface ns = GetComponent<NavMeshSurface>();

        ns.RemoveData();
        ns.navMeshData = null;

        roomsAdded.Clear();
    }

    /// <summary>
    /// Flattens the grid row by row with index x + width × y; with width 40, cell (3,2) lands at
    /// 83. Entries are the grid's own tile objects.
    /// </summary>
    private void CopyWorldToDebugArray()
    {
        debugWorld = new RoomFile.TileInRoom[generationDetails.worldSize.x * generationDetails.worldSize.y];

        for (int x = 0; x < generationDetails.worldSize.x; x++)
        {
            for (int y = 0; y < generationDetails.worldSize.y; y++)
            {
                debugWorld[x + generationDetails.worldSize.x * y] = _world[x, y].Item1;
            }
        }
    }

    /// <summary>
    /// Filled only when printDebugMessages is set at the end of GenerateWorld.
    /// </summary>
    public RoomFile.TileInRoom[] debugWorld;

    /// <summary>
    /// Registers the room with its world offset once, then writes each non-free tile object and its
    /// room into the grid at the offset. Bounds are not checked, so callers must place rooms inside
    /// the grid, and the file name is marked as used.
    /// </summary>
    private void InsertRoomIntoWorld(RoomFile _room, int px, int py, string customData = "")
    {
        if (!this._spawnedRooms.Contains((_room, new Vector3(px * 4, 0, py * 4))))
            this._spawnedRooms.Add((_room, new Vector3(px * 4, 0, py * 4)));

        foreach (var tile in _room.tiles)
        {
            if (tile.tileId == EMPTY)
                continue;

            _world[px + tile.pos.x, py + tile.pos.y].Item1 = tile;
            _world[px + tile.pos.x, py + tile.pos.y].Item2 = _room;
        }

        roomsAdded.Add(_room.fileName);
    }

    /// <summary>
    /// Every cell of the padded rectangle must lie inside the grid. Padding-ring cells and cells
    /// where the room has a tile must be free in the world, while free cells inside the room's own
    /// rectangle are not checked. With padding 1, a room at x = 0 fails because x = -1 lies
    /// outside.
    /// </summary>
    private bool DoesRoomFitAtPosition(RoomFile _room, int px, int py, int padding)
    {
        var dims = _room.GetRoomDims();

        for (int x = -padding; x < dims.x + padding; x++)
        {
            for (int y = -padding; y < dims.y + padding; y++)
            {
                if (x + px < 0 || y + py < 0 || x + px >= generationDetails.worldSize.x || y + py >= generationDetails.worldSize.y)
                    return false;
                if (x < 0 || y < 0 || x >= dims.x || y >= dims.y || _room.GetTileAt(x, y).tileId != EMPTY)
                    if (_world[x + px, y + py].Item1.tileId != EMPTY)
                        return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Replaces roomFiles with every room file in the configured folder, after logging both
    /// references.
    /// </summary>
    public void ReadRoomsFromDisk()
    {
        print(this.roomCreator);
        print(this.generationDetails);

        roomFiles = roomCreator.ReadAllRoomFilesFromDisk(generationDetails.folderName).ToList();
    }

    #region editor stuff

    /// <summary>
    /// When enabled, draws the triangulation in red at height 1 and the tree with its re-added
    /// edges in green at 1.5. Vertex X and Y map to world X and Z.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (!showGenerationGraphInfos)
            return;

        if (_triangleNetMesh != null)
        {
            Gizmos.color = Color.red;

            foreach (TriangleNet.Geometry.Edge edge in _triangleNetMesh.Edges)
            {
                TriangleNet.Geometry.Vertex v1 = _triangleNetMesh.vertices[edge.P0];
                TriangleNet.Geometry.Vertex v2 = _triangleNetMesh.vertices[edge.P1];

                Vector3 gizmosV1 = new Vector3((float) v1.x, 1, (float) v1.y);
                Vector3 gizmosV2 = new Vector3((float) v2.x, 1, (float) v2.y);

                Gizmos.DrawLine(gizmosV1, gizmosV2);
            }
        }

        if (_minSpanTree != null)
        {
            Gizmos.color = Color.green;

            foreach (int[] edge in _minSpanTree)
            {
                TriangleNet.Geometry.Vertex v1 = _triangleNetMesh.vertices[edge[0]];
                TriangleNet.Geometry.Vertex v2 = _triangleNetMesh.vertices[edge[1]];

                Vector3 gizmosV1 = new Vector3((float) v1.x, 1.5f, (float) v1.y);
                Vector3 gizmosV2 = new Vector3((float) v2.x, 1.5f, (float) v2.y);

                Gizmos.DrawLine(gizmosV1, gizmosV2);
            }
        }
    }

    #endregion

    /// <summary>
    /// Categories for relating a tile to what surrounds it; the generation code here matches tile
    /// ids by string instead.
    /// </summary>
    public enum TILE_CORRESPONDENCE
    {
        EMPTY,
        GROUND,
        DOOR,
        BLOCKED,
        DONTCHANGE,
        CORRIDOR,
        NOGROUND,
        PARTOFBIGGER,
        DIRECTIONAL_CORRV
    };
}
