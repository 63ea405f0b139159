/*
 * Defines the room file format and creates, saves and loads room files for the room editor. A
 * RoomFile holds a tile grid plus extra objects and enemies, and is stored as JSON through
 * JsonUtility, so fields marked NonSerialized are not written. RoomFile can deep-copy itself, roll
 * concrete tiles from each tile's options, and rotate all of its contents by quarter turns.
 * SetupRoomFile creates a blank grid, SaveRoomFile writes roomFile through a save dialog, and
 * ReadAllRoomFilesFromDisk parses every .room file in a folder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using SFB;
using System.Linq;

public class RoomCreator : MonoBehaviour {

    [Header("Room")]
    public string idenfitierForStart = "empty";
    public RoomFile roomFile;

    [System.Serializable]
    public class RoomFile {
        [System.NonSerialized]
        public string fileName = "";
        public string type = "default";
        public string theme = "overgrown";
        public float probability = 1;
        public bool allowDuplicates = true;
        public string[] roomFlags = new string[0];
        public int ceilingHeight = 6;

        [System.NonSerialized]
        public int rotation = 0;

        public RoomFile DeepCopy() {
            // MemberwiseClone shares references, so tiles, extra objects and enemies are rebuilt
            // with per-element copies; roomFlags and each tile's possibleTiles and extraFlags
            // still point to the source instances.
            RoomFile o = (RoomFile)this.MemberwiseClone();
            o.tiles = new TileInRoom[this.tiles.Length];
            for (int i = 0; i < tiles.Length; i++) {
                o.tiles[i] = tiles[i].ShallowCopy();
            }
            o.extraObjects = new List<ExtraObjectsInRoom>();
            foreach (ExtraObjectsInRoom e in this.extraObjects)
            {
                o.extraObjects.Add(e.ShallowCopy());
            }
            o.enemies = new List<EnemiesInRoom>();
            foreach (EnemiesInRoom e in this.enemies)
            {
                o.enemies.Add(e.ShallowCopy());
            }
            return o;
        }

        [System.Serializable]
        public class TileInRoom {
            public List<string> possibleTiles = new List<string>() { "ground" };
            [System.NonSerialized]
            public string tileId = "empty";
            public Vector2Int pos;
            public int rot;

            public bool canSpawnSecret = true;
            public string[] extraFlags;

            public bool isDoor;
            public string doorType = "default";

            public string ground = "stone";
            public string ceiling = "stone";
            public string wall = "default";

            public TileInRoom ShallowCopy() {
                return (TileInRoom)this.MemberwiseClone();
            }

            public void RollTile() {
                // With no options the current tileId is kept; otherwise one option is picked
                // uniformly.
                if (possibleTiles.Count > 0)
                    tileId = possibleTiles[Random.Range(0, possibleTiles.Count)];
            }

        }


        [System.Serializable]
        public class ExtraObjectsInRoom {
            public string identifier;
            public Vector3 pos;
            public Vector3 rot;

            public ExtraObjectsInRoom ShallowCopy()
            {
                return (ExtraObjectsInRoom)this.MemberwiseClone();
            }

            public bool Equals(ExtraObjectsInRoom _e) {
                return _e.identifier == identifier && pos == _e.pos && rot == _e.rot;
            }
        }


        [System.Serializable]
        public class EnemiesInRoom
        {
            public List<string> possibleEnemies = new List<string>();
            public Vector3 pos;
            public int amount = 1;

            public EnemiesInRoom ShallowCopy()
            {
                EnemiesInRoom e = (EnemiesInRoom)MemberwiseClone();
                // Gives the copy its own list so adding or removing candidates does not affect the
                // source.
                e.possibleEnemies = e.possibleEnemies.Select(x => (string)x.Clone()).ToList();
                
                return e;
            }

            public string GetRandEnemy() {
                // Picks uniformly and expects at least one candidate in the list.
                return possibleEnemies[Random.Range(0, possibleEnemies.Count)];
            }
        }
        
        public List<EnemiesInRoom> enemies = new List<EnemiesInRoom>();
        public List<ExtraObjectsInRoom> extraObjects = new List<ExtraObjectsInRoom>();

        public TileInRoom[] tiles;

        public void RollTiles() {
            foreach (TileInRoom tileInRoom in tiles) {
                tileInRoom.RollTile();
            }
        }

        /// <summary>
        /// Each step turns the room a quarter turn. Tiles, objects and enemies swap their two
        /// horizontal axes and mirror the new x against the old depth; dimensions are measured
        /// again every step because they swap too.
        /// </summary>
        public void RotateRoom(int amount = 1) {
            for (int i = 0; i < amount; i++) {
                Vector2Int _dims = GetRoomDims();
                foreach (TileInRoom tileInRoom in tiles) {
                    int _rot = tileInRoom.pos.y;
                    tileInRoom.pos.y = tileInRoom.pos.x;
                    tileInRoom.pos.x = _rot;

                    // Example in a 3x2 room: tile (2,0) swaps to (0,2) and then becomes x = 1 - 0,
                    // giving (1,2) in the new 2x3 room.
                    tileInRoom.pos.x = (_dims.y - 1) - tileInRoom.pos.x;

                    tileInRoom.rot -= 90;
                }
            


                foreach (ExtraObjectsInRoom extraObjectsIn in extraObjects) {
                    float _rot = extraObjectsIn.pos.z;
                    extraObjectsIn.pos.z = extraObjectsIn.pos.x;
                    extraObjectsIn.pos.x = _rot;


                    // Objects use world units of 4 per tile, so the mirror spans (depth - 1) * 4.
                    extraObjectsIn.pos.x = (_dims.y - 1) * 4 - extraObjectsIn.pos.x;

                    extraObjectsIn.rot.y -= 90;

                }

                foreach (EnemiesInRoom e in enemies) {
                    float _rot = e.pos.z;
                    e.pos.z = e.pos.x;
                    e.pos.x = _rot;

                    // Enemies move like objects but carry no rotation.
                    e.pos.x = (_dims.y - 1) * 4 - e.pos.x;
                }

                rotation += 90;
            }

             
        }


        /// <summary>
        /// Size is the largest x and y index plus one; with no tiles it returns (1,1).
        /// </summary>
        public Vector2Int GetRoomDims() {
            Vector2Int _dims = Vector2Int.zero;
            foreach (TileInRoom tileInRoom in tiles) {
                _dims.x = Mathf.Max(_dims.x, tileInRoom.pos.x);
                _dims.y = Mathf.Max(_dims.y, tileInRoom.pos.y);
            }
            _dims.x +=  1;
            _dims.y +=  1;
            return _dims;
        }

        public TileInRoom GetTileAt(int x, int y) {
            // Linear search; returns null when no tile is at that position.
            foreach (TileInRoom tileInRoom in tiles)
                if (tileInRoom.pos.x == x && tileInRoom.pos.y == y)
                    return tileInRoom;
            return null;
        }
    }

    public void SetupRoomFile() {
        roomFile = new RoomFile();



        Vector2Int initSize = ModdingHandlerRooms.initSize;
        roomFile.tiles = new RoomFile.TileInRoom[initSize.x * initSize.y];
        for (int i = 0; i < initSize.x; i++)
            for (int j = 0; j < initSize.y; j++) {

                // Tiles are stored with x varying fastest, so the index is i + width * j.
                roomFile.tiles[i + initSize.x * j] = new RoomFile.TileInRoom() {
                    tileId = idenfitierForStart,
                    pos = new Vector2Int(i,j)
                };
            }
    }

    

    public void SaveRoomFile(RoomFile f) {

        string path = StandaloneFileBrowser.SaveFilePanel("Save Room File",
                        "",
                        "",
                        "room");
        // An empty path means the dialog was cancelled and nothing is written.
        if (string.IsNullOrEmpty(path))
            return;
        using (StreamWriter outputFile = new StreamWriter(path)) {
            // Writes the roomFile field as JSON, which leaves out the NonSerialized fields.
            outputFile.Write(JsonUtility.ToJson(roomFile)); 
            outputFile.Close();
        }
    }


    public RoomFile[] ReadAllRoomFilesFromDisk(string folderName) {
        // Looks under the application data folder at gamedata/<folderName>/rooms.
        DirectoryInfo directory = new DirectoryInfo(Application.dataPath + "/gamedata/" + folderName + "/rooms");
        FileInfo[] roomFiles = directory.GetFiles("*.room");
        RoomFile[] returnFiles = new RoomFile[roomFiles.Length];
        int _ctr = 0;
        foreach (FileInfo roomFile in roomFiles) {
            string str = "";
            try
            {

                // Create an instance of StreamReader to read from a file.
                // The using statement also closes the StreamReader.
                using (StreamReader sr = new StreamReader(roomFile.FullName))
                {
                    str = sr.ReadToEnd();
                }
            }
            catch (IOException e)
            {
                System.Console.WriteLine("The file could not be read:");
                System.Console.WriteLine(e.Message);
                // An unreadable file is logged and skipped, so slots at the end of the array stay
                // null.
                continue;
            }
            RoomFile _roomFile = JsonUtility.FromJson(str, typeof(RoomFile)) as RoomFile;

            returnFiles[_ctr] = _roomFile;
            // The name is set after parsing because it is not stored in the JSON.
            returnFiles[_ctr].fileName = roomFile.Name;

            _ctr++;
        }
        return returnFiles;
    }
}
