/*
 * Runs an in-scene room editor. It picks a world generator for the starting floor, fills the tile,
 * wall, door and room-type dropdowns and the tile, building block and enemy button lists, and
 * rebuilds the room whenever a setting changes. The shared state is the room file held by the
 * generator's room creator: UI callbacks edit it, SetupMap respawns the scene from it, and
 * OpenFile and SaveFile read and write it as JSON. Controller handlers only set flags. Update
 * consumes those flags each frame, together with mouse and key input, to select floor tiles or to
 * pick up, move, snap, rotate, duplicate and drop extra objects.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SFB;
using static RoomCreator;
using static TileCreator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VRTK;
using Random = UnityEngine.Random;
using System.Security.Cryptography;
using static WorldGeneratorEvolved;

public class ModdingHandlerRooms : MonoBehaviour
{
    /// <summary>
    /// When false, Awake removes the VRTK canvas component, and Update takes its ray and click from
    /// the mouse and camera instead of the right hand and trigger.
    /// </summary>
    public bool VR_MODE = true;
    public static Vector2Int initSize = new Vector2Int(1, 1);
    
    [Header("Configuration")]
    public WorldGeneratorEvolved[] worldGeneratorList;
    
    /// <summary>
    /// Chosen in InitModder from worldGeneratorList by starting floor; its roomCreator.roomFile is
    /// the room being edited, and every rebuild goes through it.
    /// </summary>
    public WorldGeneratorEvolved currentWorldGenerator;
    /// <summary>
    /// When set, Update copies this target's position and euler angles onto this object every
    /// frame, each plus its offset field.
    /// </summary>
    public Transform objToFollow;
    public Vector3 objToFollowRotOffset;
    public Vector3 objToFollowPosOffset;
    public GameObject loadingScreen;

    [Header("Material Settings")]
    public Material baseReplaceMat;

    /// <summary>
    /// Used by ApplyMaterial in place of baseReplaceMat when the floor is the withered dungeon.
    /// </summary>
    public Material witheredMaterial;

    public GameObject prefabButtonTileID;
    public PrefabShowcase prefabShowcase;

    [Header("UI Stuff")]
    public GameObject hintsObject;

    public Transform tileIDButtonParent;

    [Header("UI Tile Settings")]
    
    public TMP_Dropdown extraFlagsDropdown;
    public TextMeshProUGUI extraFlagsText;

    public TMP_Dropdown groundType;
    public TMP_Dropdown ceilingType;
    public TMP_Dropdown wallType;
    public Toggle isDoorToggle;
    public TMP_Dropdown doorTypeDropdown;

    public TextMeshProUGUI selectedObjectText;

    [Header("UI Room Settings")]
    public TMP_Dropdown roomFlagsDropdown;
    public TextMeshProUGUI flagsText;
    public TMP_Dropdown ceilingHeightDropdown;
    public Slider slideProbability;
    public TextMeshProUGUI sliderProbabilityValue;
    public Toggle allowDuplicatesToggle;
    public TMP_Dropdown roomTypeDropdown;
    public TMP_Dropdown roomThemeDropdown;

    public GameObject tileSettingsPanel;

    public GameObject enemySettingsPanel;

    public GameObject pointerModel;

    public GameObject enemyButtonPrefab;
    
    [Header("Room Creator stuff")]
    public Camera camToRaycastFrom;
    public Canvas c;
    public Transform selectionCube;
    public Light envLight;
    
    [Header("Tile Stuff")]
    
    public GameObject buttonBuildingBlockPrefab;
    public Transform buildingBlockChoices;
    public Transform extraObjectsParent;
    public Toggle extraObjectsMode;
    public Toggle canSpawnSecretToggle;
    public GameObject noMeshfilterObj;
    public GameObject hierarchyEntry;
    public Transform hierarchyParent;
    
    [Header("Runtime Stuff")]
    public GameObject currentActiveObject;
    public GameObject currentActiveEnemy;
    /// <summary>
    /// Tile buttons created by LoadRoutine; UpdateTileSettings tints them green when their
    /// identifier is among the selected tile's possible tiles.
    /// </summary>
    public List<ModTileButton> spawnedBuildingTiles;
    public List<GameObject> spawnedWorldTiles;
    /// <summary>
    /// Filled with a random int by UpdateSeed.
    /// </summary>
    public int seed;
    public MD5 md5;
    private string _openedFileName;
    /// <summary>
    /// Links each enemy spawn marker in the scene to its room file entry. UpdateExtraObjects copies
    /// the marker's position into the entry, and SetupMap clears the map before respawning.
    /// </summary>
    public Dictionary<EnemySpawnPosition, RoomFile.EnemiesInRoom> enemyInfos = new Dictionary<EnemySpawnPosition, RoomFile.EnemiesInRoom>();
    /// <summary>
    /// The tile picked by the last building-mode click. The tile dropdown and toggle callbacks
    /// write straight into it.
    /// </summary>
    public RoomFile.TileInRoom currentSelectedTile;
    public static ModdingHandlerRooms instance;

    /// <summary>
    /// Grid step for held objects, set by DropdownSnapChanged; 0 turns snapping off in both
    /// snapping paths of Update.
    /// </summary>
    private float snapValue = 0.25f;

    /// <summary>
    /// When false, Update returns right after refreshing the selection text, so no editing input is
    /// read.
    /// </summary>
    private bool placing = true;
    
    
    /// <summary>
    /// Flags set by the controller handlers and cleared by Update when it consumes them, so each
    /// press acts once.
    /// </summary>
    private bool _duplicatePressed;
    private bool _handMoveMode;
    private bool _triggerPressed;
    private bool _rotatePressed;
    private bool _deletePressed;
    private bool extraObjectsToggled;
    private bool _enemyModeToggled;
    private bool _controllerEventsAdded;
    /// <summary>
    /// Added to the hit point while an object is held. The scroll wheel and the left touchpad move
    /// it on y, and the arrow keys move it by 1/16 on x or z. Update zeroes it whenever nothing is
    /// held.
    /// </summary>
    private Vector3 objMouseOffset;
    public VRTK_UIPointer uiPointerVrtk;
    /// <summary>
    /// Holds whether a restore point exists, plus the position and euler angles to restore. It is
    /// filled when an object is picked up or duplicated, and Escape uses it to put the held object
    /// back.
    /// </summary>
    public (bool, Vector3, Vector3) lastSavedStateOfBuildingBlock;
    /// <summary>
    /// SortBuildingBlockChoices keeps only the buttons of this category active.
    /// </summary>
    private BuildingBlockCategory buildingBlockCategory;

    #region general

    /// <summary>
    /// Only renderers whose shared material is exactly baseReplaceMat are changed. On the overgrown
    /// floor the replacement is that same material, so nothing changes. Once swapped, a renderer no
    /// longer matches, so repeated calls leave it alone. Because the shared material is assigned,
    /// no per-renderer material copy is made.
    /// </summary>
    public void ApplyMaterial(GameObject g, CURRENT_FLOOR floor)
    {
        Material matReplace = baseReplaceMat;
        if (floor == CURRENT_FLOOR.WITHERED_DUNGEON_I) matReplace = witheredMaterial;

        foreach (var mr in g.GetComponentsInChildren<MeshRenderer>())
        {
            if (mr.sharedMaterial == baseReplaceMat)
            {
                mr.sharedMaterial = matReplace;
            }
        }
    }


    private void Awake()
    {
        if (!VR_MODE)
        {
            // Without VR the VRTK canvas component is removed, so the canvas is left to the normal
            // mouse UI.
            Destroy(GetComponent<VRTK_UICanvas>());
        }

        Application.targetFrameRate = 60;
        // A global flag telling shared game code that the modder scene is running.
        GameHandler.IN_MODDER = true;
        // Keeps the first instance as the static singleton that other scripts reach, and destroys
        // the game object of any later copy.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        InitModder();
        // Forces a 4 by 4 world size after InitModder has reset the generators, before Start
        // builds the first map.
        currentWorldGenerator.generationDetails.worldSize = new Vector2Int(4, 4);
    }

    /// <summary>
    /// InitModder shows the loading screen, resets every generator and picks one by floor. It then
    /// loads building tiles from disk and refills the dropdowns. LoadRoutine finishes the button
    /// lists over later frames and hides the screen. OpenFile calls it again after switching theme.
    /// </summary>
    public void InitModder()
    {
        loadingScreen.SetActive(true);
        
        foreach (var di in worldGeneratorList)
        {
            di.ResetValues();
        }
        
        // Index 0 is the overgrown floor and index 1 the withered floor, so worldGeneratorList
        // must be ordered to match. Any other floor keeps the generator chosen before.
        switch (ModdingHandlerStart.initFloor)
        {
            case CURRENT_FLOOR.OVERGROWN_DUNGEON_I:
                currentWorldGenerator = worldGeneratorList[0];
                break;
            case CURRENT_FLOOR.WITHERED_DUNGEON_I:
                currentWorldGenerator = worldGeneratorList[1];
                break;
            default:
                break;
        }

        md5 = MD5.Create();
        spawnedBuildingTiles = new List<ModTileButton>();
        spawnedWorldTiles = new List<GameObject>();

        // Must run before LoadRoutine, which builds one button per entry in buildingTiles.
        currentWorldGenerator.ReadBuildingTilesFromDisk();

        RenderSettings.fog = false;

        // Options are identifier strings. The tile callbacks write the chosen text back into the
        // tile, and UpdateTileSettings finds the index again by text, giving -1 for a value not in
        // the list.
        groundType.ClearOptions();
        groundType.AddOptions(currentWorldGenerator.generationDetails.groundMappings.Select(x => x.identifier)
            .ToList());

        ceilingType.ClearOptions();
        ceilingType.AddOptions(currentWorldGenerator.generationDetails.ceilingMappings.Select(x => x.identifier)
            .ToList());

        wallType.ClearOptions();
        wallType.AddOptions(currentWorldGenerator.generationDetails.wallMappings.Select(x => x.wallType).ToList());

        roomTypeDropdown.ClearOptions();
        roomTypeDropdown.AddOptions(currentWorldGenerator.generationDetails.roomTypes.Select(x => x.identifier)
            .ToList());
        
        doorTypeDropdown.ClearOptions();
        doorTypeDropdown.AddOptions(currentWorldGenerator.generationDetails.doorMappings.Select(x => x.doorType).ToList());
        // Runs as a coroutine, so InitModder returns at once and Start's first SetupMap can run
        // while the buttons are still being built.
        StartCoroutine(LoadRoutine());
    }

    /// <summary>
    /// separate coroutine
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadRoutine()
    {
        // DestroyImmediate drops childCount at once. Destroy only removes children at the end of
        // the frame, so this loop would never end.
        while (tileIDButtonParent.childCount > 0)
        {
            DestroyImmediate(tileIDButtonParent.GetChild(0).gameObject);
        }

        while (enemySettingsPanel.GetComponentInChildren<GridLayoutGroup>().transform.childCount > 0)
        {
            DestroyImmediate(enemySettingsPanel.GetComponentInChildren<GridLayoutGroup>().transform.GetChild(0)
                .gameObject);
        }

        // Waits a frame before the heavier work so the loading screen can show.
        yield return null;

        // Each tile gets a button, then a frame, then its preview object, then a frame, then the
        // preview is displayed and hidden. Spreading this over frames keeps the loading screen
        // drawing.
        foreach (var x in currentWorldGenerator.buildingTiles)
        {
            var _button = Instantiate(prefabButtonTileID, tileIDButtonParent, false).GetComponent<ModTileButton>();
            _button.txtName.text = x.identifier;
            yield return null;
            var _finalTile = _button.GenerateObjToDisplay(x, currentWorldGenerator);
            yield return null;
            _button.DisplayObject();
            _finalTile.SetActive(false);
            spawnedBuildingTiles.Add(_button);
        }

        tileSettingsPanel.SetActive(false);


        //immediate destroy
        while (buildingBlockChoices.childCount > 0)
            DestroyImmediate(buildingBlockChoices.GetChild(0).gameObject);

        yield return null;

        // One building block button per block, each given a frame to finish its preview.
        foreach (var bb in currentWorldGenerator.buildingBlocks)
        {
            var obj = Instantiate(buttonBuildingBlockPrefab, buildingBlockChoices, false).GetComponent<ButtonBuildingBlock>();
            obj.GenerateObjToDisplay(bb, prefabShowcase);
            yield return new WaitForEndOfFrame();
        }

        // Applies the current category filter and alphabetical order to the new buttons.
        SortBuildingBlockChoices();
        extraObjectsParent.gameObject.SetActive(false);

        if (GameHandler.instance.playerLiving != null)
        {
            // Noclip lets the editor player move freely through the room geometry.
            GameHandler.instance.playerLiving.Noclip = true;
        }

        if (enemySettingsPanel != null)
        {
            enemySettingsPanel.SetActive(false);
            // The panel is hidden first, then one enemy button per enemy mapping is added under
            // its grid layout.
            foreach (var en in currentWorldGenerator.generationDetails.enemyMappings)
            {
                Instantiate(enemyButtonPrefab, enemySettingsPanel.GetComponentInChildren<GridLayoutGroup>().transform, false).GetComponent<ButtonSetEnemy>().SetupButton(en);
            }
        }

        // Opening a file reruns this routine, so the controller handlers are added only once.
        if (VR_MODE && !_controllerEventsAdded)
        {
            _controllerEventsAdded = true;
            GameHandler.instance.rightControllerEvents.TriggerPressed += RightTriggerPressed;
            GameHandler.instance.rightControllerEvents.TriggerReleased += RightTriggerReleased;
            GameHandler.instance.leftControllerEvents.ButtonTwoPressed += LeftControllerEvents_StartMenuPressed;
            GameHandler.instance.rightControllerEvents.ButtonTwoPressed +=
                RightControllerEvents_ButtonTwoPressed;
            GameHandler.instance.leftControllerEvents.TriggerPressed += LeftControllerEvents_TriggerPressed;
            GameHandler.instance.leftControllerEvents.TriggerReleased += LeftControllerEvents_TriggerReleased;
            GameHandler.instance.leftControllerEvents.TouchpadPressed += LeftControllerEvents_TouchpadPressed;
        }
        // Hidden only after every button list is rebuilt.
        loadingScreen.SetActive(false);
    }

    /// <summary>
    /// Touchpad click drops the accumulated offset so the held object snaps back onto the pointer
    /// hit.
    /// </summary>
    private void LeftControllerEvents_TouchpadPressed(object sender, ControllerInteractionEventArgs e)
    {
        objMouseOffset = Vector3.zero;
    }

    private void LeftControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        _duplicatePressed = false;
    }

    /// <summary>
    /// The left trigger requests a duplicate of the pointed-at clickable object; Update clears the
    /// flag once a copy is made.
    /// </summary>
    private void LeftControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        _duplicatePressed = true;
    }

    /// <summary>
    /// Toggles hand move mode, where Update makes the held extra object follow the right
    /// controller.
    /// </summary>
    private void RightControllerEvents_ButtonTwoPressed(object sender, ControllerInteractionEventArgs e)
    {
        _handMoveMode = !_handMoveMode;
    }

    /// <summary>
    /// Does the same as the R key: rotates the selected tile or the held object.
    /// </summary>
    private void LeftControllerEvents_StartMenuPressed(object sender, ControllerInteractionEventArgs e)
    {
        _rotatePressed = true;
    }

    /// <summary>
    /// Only flags the request when something is held; Update does the deletion.
    /// </summary>
    public void PressDelete()
    {
        if (currentActiveObject != null)
        {
            _deletePressed = true;
        }
    }
    /// <summary>
    /// Writes straight into the selected tile and does not rebuild the map.
    /// </summary>
    public void CanSpawnSecretToggled(bool b)
    {
        currentSelectedTile.canSpawnSecret = b;
    }

    private void RightTriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        _triggerPressed = false;
    }

    private void RightTriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        _triggerPressed = true;
    }

    #endregion
    
    #region setup

    /// <summary>
    /// The room file is set up first, then the room is built with seed 1. Scene objects are not
    /// read back because none exist yet. With automatic physics simulation off, physics never steps
    /// on its own; this code only raycasts.
    /// </summary>
    private void Start()
    {
        currentWorldGenerator.roomCreator.SetupRoomFile();
        SetupMap(1, false);
        Physics.autoSimulation = false;
    }


    /// <summary>
    /// Builds the same room file with a random seed. int.MaxValue is excluded by the int overload
    /// of Random.Range.
    /// </summary>
    public void Regenerate()
    {
        SetupMap(Random.Range(int.MinValue, int.MaxValue));
    }

    /// <summary>
    /// Rebuilds both room file lists from the scene. Every ExtraObject that is not an enemy spawn
    /// marker becomes an entry with its current transform. Every enemyInfos pair becomes an enemy
    /// entry moved to its marker's current position.
    /// </summary>
    public void UpdateExtraObjects()
    {
        var _a = FindObjectsOfType<ExtraObject>().Where(x => x.GetComponent<EnemySpawnPosition>() == null).ToArray();
        currentWorldGenerator.roomCreator.roomFile.extraObjects.Clear();
        foreach (var a in _a)
        {
            var _final = new RoomFile.ExtraObjectsInRoom
            {
                identifier = a.extraObjects.identifier,
                pos = a.transform.position,
                rot = a.transform.eulerAngles
            };
            currentWorldGenerator.roomCreator.roomFile.extraObjects.Add(_final);
        }
        
        currentWorldGenerator.roomCreator.roomFile.enemies.Clear();
        foreach (var b in enemyInfos)
        {
            // Unity's null check is also true for destroyed markers, so their entries are dropped.
            if(b.Key == null || b.Value == null) continue;
            b.Value.pos = b.Key.transform.position;
            currentWorldGenerator.roomCreator.roomFile.enemies.Add(b.Value);
        }
    }

    /// <summary>
    /// Destroy is deferred, so old entries vanish at the end of the frame. Each ExtraObject in the
    /// scene then gets one new entry watching it.
    /// </summary>
    private void UpdateHierarchy()
    {
        foreach (var i in FindObjectsOfType<ModHierarchyEntry>())
        {
            Destroy(i.gameObject);
        }

        foreach (var x in FindObjectsOfType<ExtraObject>())
        {
            Instantiate(hierarchyEntry, hierarchyParent, false).GetComponent<ModHierarchyEntry>().objectToWatch = x.gameObject;
        }
    }

    /// <summary>
    /// SetupMap saves the scene into the room file when asked, remembers each extra object's lock
    /// state, destroys the objects and respawns the room. It then recolours materials and restores
    /// the locks. The lock key is the identifier followed by the recorded position: identifier
    /// crate at (1, 0.5, 2) gives crate1,0.5,2.
    /// </summary>
    public void SetupMap(int forceSeed = 1, bool updateExtraObjects = true)
    {
        Dictionary<string, bool> lockPairs = new Dictionary<string, bool>();
        // Callers pass false when the room file was just replaced or rotated, so stale scene
        // objects do not overwrite it.
        if (updateExtraObjects)
            UpdateExtraObjects();
        // Destroyed immediately so the respawn finds none of the old objects. For two objects with
        // the same key, only the first lock state is kept.
        foreach (var ex in FindObjectsOfType<ExtraObject>())
        {
            string _Hash = ex.extraObjects.identifier + ex.extraObjects.pos.x + "," + ex.extraObjects.pos.y + "," + ex.extraObjects.pos.z;
            if (!lockPairs.ContainsKey(_Hash))
                lockPairs.Add(_Hash, ex.locked);
            DestroyImmediate(ex.gameObject);
            print("HASH BEFORE: " + _Hash);
        }
        enemyInfos.Clear();
        // The room is respawned from the room file with the given seed, so the same file and seed
        // give the same layout.
        currentWorldGenerator.ForceSpawnRoom(currentWorldGenerator.roomCreator.roomFile, forceSeed);

        // Visits every transform under the generator. Nested renderers are reached more than once,
        // but after the first swap they no longer match baseReplaceMat.
        foreach (var t in currentWorldGenerator.GetComponentsInChildren<Transform>())
        {
            ApplyMaterial(t.gameObject, ModdingHandlerStart.initFloor);
        }

        // Objects respawned from an unchanged record get back the lock state they had.
        foreach (var ex in FindObjectsOfType<ExtraObject>())
        {
            string _Hash = ex.extraObjects.identifier + ex.extraObjects.pos.x + "," + ex.extraObjects.pos.y + "," + ex.extraObjects.pos.z;
            if (lockPairs.ContainsKey(_Hash))
                ex.locked = lockPairs[_Hash];
        }

        UpdateHierarchy();
    }

    public void ToggleEnvironmentLight(bool v)
    {
        envLight.gameObject.SetActive(v);
    }

    /// <summary>
    /// Rotates the stored room a quarter turn, then rebuilds without reading the scene, so the
    /// extra objects come back from the rotated file.
    /// </summary>
    public void ButtonRotate90()
    {
        currentWorldGenerator.roomCreator.roomFile.RotateRoom(1);
        SetupMap(1, false);
    }
    #endregion

    #region buttons

    /// <summary>
    /// The file is read, then parsed, and only then is the scene cleared. The editor is then
    /// re-initialised for the file's theme, and the UI controls are set without firing their
    /// callbacks.
    /// </summary>
    public void OpenFile()
    {
        var path = StandaloneFileBrowser.OpenFilePanel("Open Room File", "", "",  false);

        // A cancelled dialog returns an empty array.
        if (path.Length == 0) {
            return;
        }

        string r = "";
        try
        {
            using (StreamReader sr = new StreamReader(path[0]))
            {
                r = sr.ReadToEnd();
                // Remembered as the default name for the next save dialog.
                _openedFileName = path[0];
            }
        }
        catch (IOException ex)
        {
            Debug.LogError("The file could not be read: " + ex.Message);
            return;
        }

        // A failed read or an empty file returns and a malformed one throws before this point, so
        // the scene is cleared only after the file was read and parsed.
        var _obj = JsonUtility.FromJson(r, typeof(RoomFile)) as RoomFile;
        if (_obj == null) {
            return;
        }

        foreach (var ex in FindObjectsOfType<ExtraObject>())
        {
            DestroyImmediate(ex.gameObject);
        }

        // An unknown theme keeps the current floor and generator.
        switch (_obj.theme)
        {
            case "overgrown":
                ModdingHandlerStart.initFloor = CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
                break;
            case "withered":
                ModdingHandlerStart.initFloor = CURRENT_FLOOR.WITHERED_DUNGEON_I;
                break;
            default:
                break;
        }

        // InitModder must come first because it resets the generators. The parsed file is assigned
        // afterwards, and SetupMap(1, false) builds from it without reading the scene back.
        InitModder();
        currentWorldGenerator.roomCreator.roomFile = _obj;
        SetupMap(1, false);

        flagsText.text = string.Join(", ", _obj.roomFlags);
        
        // Heights above 3 select index 0 (6) and the rest index 1 (3), the inverse of
        // CeilingHeightDropdownChanged.
        ceilingHeightDropdown.SetValueWithoutNotify(_obj.ceilingHeight>3 ? 0 : 1);
        slideProbability.SetValueWithoutNotify(_obj.probability);
        sliderProbabilityValue.SetText(Mathf.RoundToInt(_obj.probability * 100) + "%");
        allowDuplicatesToggle.SetIsOnWithoutNotify(_obj.allowDuplicates);
        // A type missing from the dropdown gives index -1.
        roomTypeDropdown.SetValueWithoutNotify(roomTypeDropdown.options.FindIndex(x => x.text == _obj.type));
    }

    /// <summary>
    /// used by dropdown
    /// </summary>
    /// <param name="v"></param>
    public void DropdownGroundTypeChanged(int v)
    {
        // SetupMap with defaults first saves the scene's extra objects, so moved objects survive
        // the rebuild.
        currentSelectedTile.ground = groundType.options[v].text;
        SetupMap();
    }

    public void DropdownCeilingTypeChanged(int v)
    {
        currentSelectedTile.ceiling = ceilingType.options[v].text;
        SetupMap();
    }

    public void DropdownWallTypeChanged(int v)
    {
        currentSelectedTile.wall = wallType.options[v].text;
        SetupMap();
    }
    
    /// <summary>
    /// Only records the door type; unlike the other tile dropdowns it does not rebuild the map.
    /// </summary>
    public void DropdownDoorTypeChanged(int v)
    {
        currentSelectedTile.doorType = doorTypeDropdown.options[v].text;
    }
    /// <summary>
    /// Turning the mode on hides the tile panel. Turning it off destroys whatever object is held.
    /// </summary>
    public void ExtraObjectsToggled(bool v)
    {
        if (v)
        {
            tileSettingsPanel.SetActive(false);
        }

        extraObjectsParent.gameObject.SetActive(v);
        extraObjectsToggled = v;
        if (!v && currentActiveObject != null)
        {
            Destroy(currentActiveObject);
        }
    }

    /// <summary>
    /// Opening enemy mode hides the tile panel and refreshes each enemy button's colour before the
    /// panel is shown.
    /// </summary>
    public void ToggleEnemyMode(bool v)
    {
        _enemyModeToggled = v;
        if (v)
        {
            tileSettingsPanel.SetActive(false);
            foreach (var _item in enemySettingsPanel.GetComponentInChildren<GridLayoutGroup>().GetComponentsInChildren<ButtonSetEnemy>())
            {
                _item.UpdateColor();
            }
        }

        enemySettingsPanel.SetActive(v);
    }

    public void ToggleIsDoorChanged(bool s)
    {
        // Door state changes the room's shape, so the map is rebuilt.
        currentSelectedTile.isDoor = s;
        SetupMap();
    }
    /// <summary>
    /// The save dialog opens first. The room file is then updated from the scene and the theme is
    /// set from the current floor. If the dialog was cancelled, only the in-memory file changes.
    /// The enemy_spawn filter and enemy copy are followed by UpdateExtraObjects, which clears and
    /// refills both lists from the scene again.
    /// </summary>
    public void SaveFile()
    {
        if (_openedFileName == null) { _openedFileName = ""; }
        string path = StandaloneFileBrowser.SaveFilePanel("Save Room File", "", _openedFileName, "room");
        currentWorldGenerator.roomCreator.roomFile.extraObjects = currentWorldGenerator.roomCreator.roomFile.extraObjects.Where(x => x.identifier != "enemy_spawn").ToList();
        currentWorldGenerator.roomCreator.roomFile.enemies = new List<RoomFile.EnemiesInRoom>();
        foreach (var a in enemyInfos.Values)
        {
            currentWorldGenerator.roomCreator.roomFile.enemies.Add(a);
        }
        UpdateExtraObjects();
        var theme = "overgrown";
        
        if(ModdingHandlerStart.initFloor == CURRENT_FLOOR.WITHERED_DUNGEON_I)
            theme = "withered";
        
        // Any theme chosen in the room theme dropdown is replaced here by the current floor's
        // theme.
        currentWorldGenerator.roomCreator.roomFile.theme = theme;

        if (string.IsNullOrEmpty(path))
            return;
            
        using (StreamWriter writer = new StreamWriter(path))
        {
            // JsonUtility writes the room file's serialisable fields as one JSON string, the
            // format OpenFile reads.
            writer.Write(JsonUtility.ToJson(currentWorldGenerator.roomCreator.roomFile));
            writer.Close();
        }
    }

    /// <summary>
    /// Index 0 acts as a placeholder. Choosing any other entry toggles that flag and resets the
    /// dropdown to 0, so the same flag can be chosen again. Flags [a] and choosing a give [];
    /// choosing b then gives [b].
    /// </summary>
    public void FlagsDropdownChanged(int v)
    {
        if (v > 0)
        {
            string _Entry = roomFlagsDropdown.options[v].text;
            RoomFile _f = currentWorldGenerator.roomCreator.roomFile;
            if (_f.roomFlags.Contains(_Entry))
            {
                var _l = _f.roomFlags.ToList();
                _l.Remove(_Entry);
                _f.roomFlags = _l.ToArray();
            }
            else
            {
                var _l = _f.roomFlags.ToList();
                _l.Add(_Entry);
                _f.roomFlags = _l.ToArray();
            }
            roomFlagsDropdown.SetValueWithoutNotify(0);
        }
        flagsText.text = string.Join(", ", currentWorldGenerator.roomCreator.roomFile.roomFlags);
    }

    /// <summary>
    /// Index 0 sets a ceiling height of 6 and every other index sets 3.
    /// </summary>
    public void CeilingHeightDropdownChanged(int v)
    {
        switch (v)
        {
            case 0:
                currentWorldGenerator.roomCreator.roomFile.ceilingHeight = 6;
                break;
            default:
                currentWorldGenerator.roomCreator.roomFile.ceilingHeight = 3;
                break;
        }   
    }

    public void ProbabilitySliderChanged(float v)
    {
        // Shown as a whole percentage: 0.5 shows 50%.
        sliderProbabilityValue.text = Mathf.RoundToInt(v * 100) + "%";
        currentWorldGenerator.roomCreator.roomFile.probability = v;
    }

    public void AllowDuplicatesChanged(bool s)
    {
        currentWorldGenerator.roomCreator.roomFile.allowDuplicates = s;
    }

    public void DropdownRoomtypeChanged(int v)
    {
        currentWorldGenerator.roomCreator.roomFile.type = roomTypeDropdown.options[v].text;
    }
    
    public void DropdownRoomThemeChanged(int v)
    {
        currentWorldGenerator.roomCreator.roomFile.theme = roomThemeDropdown.options[v].text;
    }

    public void UpdateSeed()
    {
        seed = Random.Range(int.MinValue, int.MaxValue);
    }
    #endregion

    #region other

    /// <summary>
    /// Tints the tile buttons and then fills the controls from the selected tile. The values are
    /// set without notify, so no change callback or rebuild fires. Extra flags are shown joined by
    /// #.
    /// </summary>
    public void UpdateTileSettings()
    {
        foreach (var x in spawnedBuildingTiles)
        {
            x.GetComponent<Button>().GetComponent<Image>().color = currentSelectedTile.possibleTiles.Contains(x.tileRepresentation.identifier) ? Color.green : Color.white;
        }

        var _ct = currentSelectedTile;


        extraFlagsText.text = _ct.extraFlags != null ? string.Join("#", _ct.extraFlags) : "";
        groundType.SetValueWithoutNotify(groundType.options.FindIndex(x => x.text == _ct.ground));
        ceilingType.SetValueWithoutNotify(ceilingType.options.FindIndex(x => x.text == _ct.ceiling));
        wallType.SetValueWithoutNotify(wallType.options.FindIndex(x => x.text == _ct.wall));
        doorTypeDropdown.SetValueWithoutNotify(doorTypeDropdown.options.FindIndex(x => x.text == _ct.doorType));
        
        canSpawnSecretToggle.SetIsOnWithoutNotify(_ct.canSpawnSecret);
        isDoorToggle.SetIsOnWithoutNotify(_ct.isDoor);
    }

    /// <summary>
    /// Maps the dropdown index to a grid step: 0 turns snapping off, 1 to 5 give 1/16 up to 1 unit.
    /// Other indexes keep the current step.
    /// </summary>
    public void DropdownSnapChanged(int v)
    {
        switch (v)
        {
            case 0:
                snapValue = 0;
                break;
            case 1:
                snapValue = 0.0625f;
                break;
            case 2:
                snapValue = 0.125f;
                break;
            case 3:
                snapValue = 0.25f;
                break;
            case 4:
                snapValue = 0.5f;
                break;
            case 5:
                snapValue = 1f;
                break;
        }
    }

    public void SetPlacing(bool s)
    {
        placing = s;
    }
    
    /// <summary>
    /// Update refreshes the selection text, returns unless placing, reads input and handles cancel
    /// and delete. Hand move mode returns early. Otherwise it casts a ray and runs either
    /// extra-objects mode or tile selection.
    /// </summary>
    private void Update()
    {
        if (selectedObjectText != null)
        {
            selectedObjectText.text = currentActiveObject != null ? currentActiveObject.name : "None";
        }
            

        if (!placing) return;
        
        // In VR this is the trigger held while the UI pointer is off. Because the trigger is a
        // held state, each consumer clears _triggerPressed to act once. On desktop it is a left
        // click this frame.
        bool _input = VR_MODE ? _triggerPressed && !uiPointerVrtk.PointerActive() : Input.GetMouseButtonDown(0);

        if (pointerModel != null)
        {
            pointerModel.SetActive(uiPointerVrtk.PointerActive());
        }

        if (GameHandler.instance.playerLiving != null)
        {
            // The player cannot move while the UI pointer is active, and moves at speed 4
            // otherwise.
            GameHandler.instance.playerLiving.MoveSpeed = uiPointerVrtk.PointerActive() ? 0 : 4;
        }
        
        #region cancel inputs

        // A right click closes the enemy settings and drops the enemy selection.
        if (Input.GetMouseButtonDown(1) && _enemyModeToggled)
        {
            currentActiveEnemy = null;
            ToggleEnemyMode(false);
        }

        if (objToFollow != null)
        {
            transform.position = objToFollow.transform.position + objToFollowPosOffset;
            transform.eulerAngles = objToFollow.eulerAngles + objToFollowRotOffset;
        }

        if (GameHandler.instance.leftControllerEvents != null)
        {
            // Touchpad y, scaled by frame time, raises or lowers the held object.
            objMouseOffset.y += GameHandler.instance.leftControllerEvents.GetAxis(VRTK_ControllerEvents.Vector2AxisAlias.Touchpad).y * Time.deltaTime;
        }
        
        if (Input.GetKeyDown(KeyCode.F))
        {
            RenderSettings.fog = !RenderSettings.fog;
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            hintsObject.SetActive(!hintsObject.activeSelf);
        }
        

        // The rotate flag is cleared when a tile is rotated or nothing can be rotated. With an
        // object held in extra-objects mode it stays set and is consumed by the object rotation
        // further down.
        if (Input.GetKeyDown(KeyCode.R) || _rotatePressed)
        {
            if (currentSelectedTile != null && !extraObjectsToggled)
            {
                _rotatePressed = false;
                // Turns the tile a quarter step and wraps: 270 becomes 360, then 0.
                currentSelectedTile.rot += 90;
                currentSelectedTile.rot %= 360;
                SetupMap();
            }
            else if (!extraObjectsToggled || currentActiveObject == null)
            {
                _rotatePressed = false;
            }
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            objMouseOffset.y +=  Input.GetAxis("Mouse ScrollWheel");
        }
        
        // Nothing is held, so the next pick-up starts with no offset.
        if (currentActiveObject == null)
        {
            objMouseOffset = Vector3.zero;
        }
        
        //cancel
        if (Input.GetKeyDown(KeyCode.Escape) && currentActiveObject != null)
        {
            // A picked-up or duplicated object returns to its saved transform as static scenery.
            // The collider is added back because pick-up removed it. An object with no saved state
            // is destroyed.
            if (lastSavedStateOfBuildingBlock.Item1)
            {
                currentActiveObject.transform.position = lastSavedStateOfBuildingBlock.Item2;
                currentActiveObject.transform.eulerAngles = lastSavedStateOfBuildingBlock.Item3;
                currentActiveObject.layer = LayerMask.NameToLayer("Static");
                // Accessing material makes a per-renderer material copy, so the highlight never
                // changes the shared asset.
                currentActiveObject.GetComponentInChildren<Renderer>().material.DisableKeyword("_EMISSION");
                AddColliderIfNone(currentActiveObject);
            }
            else
            {
                Destroy(currentActiveObject);
                UpdateHierarchy();
            }

            currentActiveObject = null;
            UnselectAllHierarchyButtons();
        }
        else if (_deletePressed || Input.GetKeyDown(KeyCode.Delete))
        {
            if (currentActiveObject != null)
            {
                _deletePressed = false;
                // Destroyed at once, so UpdateExtraObjects no longer finds it and writes it back.
                DestroyImmediate(currentActiveObject);
                UpdateExtraObjects();
                currentActiveObject = null;
                UpdateHierarchy();
            }
        }

        #endregion
        
        // Hand move mode puts the held object at the right controller. Each axis is truncated
        // toward zero to the snap step: x 1.3 with step 0.25 gives 1.25, and x -1.3 gives -1.25.
        // The early return skips the raycast modes.
        if (currentActiveObject != null && _handMoveMode && extraObjectsToggled)
        {
            Transform hand = GameHandler.instance.rightControllerEvents.transform;
            GameObject c = currentActiveObject;
            currentActiveObject.transform.position = hand.position;
            if (snapValue > 0)
            {
                currentActiveObject.transform.position = new Vector3(
                    currentActiveObject.transform.position.x - (currentActiveObject.transform.position.x % snapValue),
                    currentActiveObject.transform.position.y - (currentActiveObject.transform.position.y % snapValue),
                    currentActiveObject.transform.position.z - (currentActiveObject.transform.position.z % snapValue));
            }

            var _rot = hand.eulerAngles;

            // Each rotation axis is rounded to the nearest 45 degrees: 100 gives 122 - 32 = 90,
            // and 23 gives 45.
            var _newRot = new Vector3(_rot.x + 22 - ((_rot.x + 22) % 45),
                _rot.y + 22 - ((_rot.y + 22) % 45),
                _rot.z + 22 - ((_rot.z + 22) % 45));
            currentActiveObject.transform.eulerAngles = _newRot;

            // On drop, a new object gets a room file record and an ExtraObject linking to it.
            // Every object becomes clickable static scenery with a collider.
            if (_input)
            {
                _triggerPressed = false;
                _handMoveMode = false;
                if (c.GetComponent<ExtraObject>() == null)
                {
                    // add extra object and add to list
                    var _final = new RoomFile.ExtraObjectsInRoom
                    {
                        identifier = currentActiveObject.name,
                        pos = currentActiveObject.transform.position,
                        rot = currentActiveObject.transform.eulerAngles
                    };
                    currentWorldGenerator.roomCreator.roomFile.extraObjects.Add(_final);
                    c.AddComponent<ExtraObject>().extraObjects = _final;
                }

                c.layer = LayerMask.NameToLayer("Static");
                c.GetComponentInChildren<Renderer>().material.DisableKeyword("_EMISSION");
                currentActiveObject.tag = "ModdingClickable";
                currentActiveObject = null;
                AddColliderIfNone(c);
            }

            return;
        }

        Ray ray;
        RaycastHit hit;
        if (VR_MODE)
        {
            ray = new Ray(GameHandler.instance.rightHandObject.transform.position,
                GameHandler.instance.rightHandObject.transform.forward);
        }
        else
        {
            // Mouse position is divided by the canvas scale factor before the camera turns it into
            // a ray.
            ray = camToRaycastFrom.ScreenPointToRay(Input.mousePosition / c.scaleFactor);
        }
       
        
        //extra objects mode
        if (extraObjectsToggled)
        {
            // Holding left Control tints every clickable object red until the key is released.
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                foreach (var x in GameObject.FindGameObjectsWithTag("ModdingClickable"))
                {
                    x.GetComponentInChildren<Renderer>().material.EnableKeyword("_EMISSION");
                    x.GetComponentInChildren<Renderer>().material.SetColor("_EmissionColor", new Color(.8f, 0, 0));
                }
            }
            else if(Input.GetKeyUp(KeyCode.LeftControl))
            {
                foreach (var x in GameObject.FindGameObjectsWithTag("ModdingClickable"))
                {
                    x.GetComponentInChildren<Renderer>().material.DisableKeyword("_EMISSION");
                }
            }
            
            // With Space held only the ground is hit, so objects can be placed through static
            // scenery.
            var _layers = Input.GetKey(KeyCode.Space) ? LayerMask.GetMask("Ground") : LayerMask.GetMask("Ground") | LayerMask.GetMask("Static");
            if (Physics.Raycast(ray, out hit, 50, _layers))
            {
                GameObject _obj = currentActiveObject;
                if (_obj != null)
                {
                    _obj.GetComponentInChildren<Renderer>().material.EnableKeyword("_EMISSION");
                    _obj.GetComponentInChildren<Renderer>().material.SetColor("_EmissionColor", new Color(0, .075f, 0));
                    // Keeps the ray from hitting the held object itself. Placement sets the layer
                    // back to Static.
                    if (_obj.layer == LayerMask.NameToLayer("Ground") || _obj.layer == LayerMask.NameToLayer("Static"))
                    {
                        //will reset when the player enters placing mode
                        _obj.layer = LayerMask.NameToLayer("Ignore Raycast");
                    }

                    // Rounds each axis to the nearest snap step by adding half a step before
                    // truncating: 1.3 + 0.125 = 1.425 gives 1.25, and 1.4 + 0.125 = 1.525 gives
                    // 1.5.
                    _obj.transform.position = hit.point + objMouseOffset;
                    if (snapValue > 0)
                    {
                        var _p = _obj.transform.position;
                        _p += new Vector3(snapValue, snapValue, snapValue) * .5f;
                        _obj.transform.position = new Vector3(_p.x - (_p.x % snapValue),
                            _p.y - (_p.y % snapValue),
                            _p.z - (_p.z % snapValue));
                    }

                    if (Input.GetKeyDown(KeyCode.R) || _rotatePressed)
                    {
                        _rotatePressed = false;
                        _obj.transform.eulerAngles += new Vector3(0, 90, 0);
                    }

                    if (Input.GetKeyDown(KeyCode.T))
                    {
                        _obj.transform.eulerAngles += new Vector3(90, 0, 0);
                    }

                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        _obj.transform.eulerAngles += new Vector3(0, 0, 90);
                    }

                    if (Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        objMouseOffset += Vector3.left * 0.0625f;
                    }

                    if (Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        objMouseOffset += Vector3.right * 0.0625f;
                    }

                    if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        objMouseOffset += Vector3.forward * 0.0625f;
                    }

                    if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        objMouseOffset += Vector3.back * 0.0625f;
                    }

                    // Placing works as in hand move mode, and also refreshes the hierarchy and
                    // clears its highlights.
                    if (_input)
                    {
                        _triggerPressed = false;
                        if (_obj.GetComponent<ExtraObject>() == null)
                        {
                            // add extra object and add to list
                            var _final = new RoomFile.ExtraObjectsInRoom
                            {
                                identifier = currentActiveObject.name,
                                pos = currentActiveObject.transform.position,
                                rot = currentActiveObject.transform.eulerAngles
                            };
                            currentWorldGenerator.roomCreator.roomFile.extraObjects.Add(_final);
                            _obj.AddComponent<ExtraObject>().extraObjects = _final;
                        }

                        _obj.layer = LayerMask.NameToLayer("Static");
                        _obj.GetComponentInChildren<Renderer>().material.DisableKeyword("_EMISSION");
                        currentActiveObject.tag = "ModdingClickable";
                        currentActiveObject = null;
                        UpdateHierarchy();
                        AddColliderIfNone(_obj);
                        UnselectAllHierarchyButtons();
                    }
                }
                else 
                {
                    // Middle click or left trigger on a clickable object makes a copy under the
                    // name of the source. Escape would drop the copy one unit above the source.
                    if (_duplicatePressed || Input.GetMouseButtonDown(2))
                    {
                        if (hit.collider.gameObject != null && hit.collider.tag == "ModdingClickable")
                        {
                            _duplicatePressed = false;
                            currentActiveObject = Instantiate(hit.collider.gameObject);
                            currentActiveObject.name = hit.collider.gameObject.name;
                            lastSavedStateOfBuildingBlock.Item1 = true;
                            lastSavedStateOfBuildingBlock.Item2 = hit.collider.transform.position + Vector3.up;
                            lastSavedStateOfBuildingBlock.Item3 =
                                hit.collider.transform.eulerAngles;
                        }
                    }

                    // A right click on an enemy spawn marker opens enemy settings for it; a right
                    // click anywhere else closes them.
                    if (Input.GetMouseButtonDown(1))
                    {
                        if (hit.collider.gameObject != null &&
                            hit.collider.tag == "ModdingClickable" &&
                            hit.collider.gameObject.GetComponent<EnemySpawnPosition>() != null)
                        {
                            currentActiveEnemy = hit.collider.gameObject;
                            ToggleEnemyMode(true);
                        }
                        else
                        {
                            currentActiveEnemy = null;
                            ToggleEnemyMode(false);
                        }
                    }

                    // Clicking an unlocked clickable object picks it up and saves its transform
                    // for Escape. A locked one ends Update for this frame. The object's colliders
                    // are destroyed so the ray passes through it, and its hierarchy entry turns
                    // green.
                    if (_input)
                    {
                        if (hit.collider.gameObject != null && hit.collider.tag == "ModdingClickable")
                        {
                            ExtraObject _ex = hit.collider.gameObject.GetComponent<ExtraObject>();
                            if (_ex != null && _ex.locked)
                                return;
                            _triggerPressed = false;
                            currentActiveObject = hit.collider.gameObject;
                            lastSavedStateOfBuildingBlock.Item1 = true;
                            lastSavedStateOfBuildingBlock.Item2 = hit.collider.transform.position;
                            lastSavedStateOfBuildingBlock.Item3 = hit.collider.transform.eulerAngles;
                            foreach (var item in hit.transform.GetComponentsInChildren<Collider>())
                            {
                                Destroy(item);
                            }

                            foreach (var x in FindObjectsOfType<ModHierarchyEntry>())
                            {
                                if (x.objectToWatch == currentActiveObject)
                                {
                                    x.buttonImageName.color = Color.green;
                                }
                            }
                        }
                    }
                }
            }
        }
        //building mode
        else if (Physics.Raycast(ray, out hit, 50, LayerMask.GetMask("Ground")))
        {
            // Tiles are 4 units apart, and the hit is rounded to the nearest tile: hit (9.9, -2.1)
            // gives tile (2, -1) and cube (8, 0, -4). With no tile there, the panel hides and the
            // cube moves far away.
            if (_input && placing)
            {
                int _x = Mathf.RoundToInt(hit.point.x / 4);
                int _z = Mathf.RoundToInt(hit.point.z / 4);
                currentSelectedTile = currentWorldGenerator.roomCreator.roomFile.GetTileAt(_x, _z);
                if (currentSelectedTile != null)
                {
                    tileSettingsPanel.SetActive(true);
                    selectionCube.position = new Vector3(_x * 4, 0, _z * 4);
                    UpdateTileSettings();
                }
                else
                {
                    tileSettingsPanel.SetActive(false);
                    selectionCube.transform.position = Vector3.one * 1000;
                }
            }
        }
    }

    private void UnselectAllHierarchyButtons()
    {
        foreach (var i in FindObjectsOfType<ModHierarchyEntry>())
        {
            i.buttonImageName.color = Color.white;
        }
    }

    /// <summary>
    /// Only the root is checked for an existing collider. With no mesh filter in its children, a
    /// box collider is added. Otherwise a mesh collider is added using the first mesh filter's
    /// mesh.
    /// </summary>
    private void AddColliderIfNone(GameObject _obj)
    {
        if (_obj.GetComponentInChildren<MeshFilter>() == null)
        {
            if (_obj.GetComponent<Collider>() == null)
            {
                _obj.AddComponent<BoxCollider>();
            }
        }
        else if (_obj.GetComponent<Collider>() == null)
        {
            var _o = _obj.AddComponent<MeshCollider>();
            _o.sharedMesh = _obj.GetComponentInChildren<MeshFilter>().sharedMesh;
        }
    }

    /// <summary>
    /// The int comes from UI, so its values must follow BuildingBlockCategory's order.
    /// </summary>
    public void SetSortFilter(int category)
    {
        buildingBlockCategory = (BuildingBlockCategory) category;
        SortBuildingBlockChoices();
    }

    
    /// <summary>
    /// Inactive buttons are included. All buttons are ordered by name through their sibling index,
    /// and only those in the chosen category stay active.
    /// </summary>
    [ContextMenu("SORTING")]
    public void SortBuildingBlockChoices()
    {
        var _sortedObjects = buildingBlockChoices.GetComponentsInChildren<ButtonBuildingBlock>(true).OrderBy(x => x.txtName.text).ToArray();
        for (int i = 0; i < _sortedObjects.Length; i++)
        {
            _sortedObjects[i].transform.SetSiblingIndex(i);
            _sortedObjects[i].gameObject.SetActive(buildingBlockCategory == _sortedObjects[i].buildingBlockCategory);
        }
    }
    #endregion
}
