// The start: the room editor's scene ("modder"): ModdingHandlerRooms with its panels, camera and a generator in force-spawn mode.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Kit;
using static HomeBase;

/// <summary>
/// Sets up the room editor scene. It turns on the modder flag and picks the start floor, builds the
/// shared core, and parks the VR rig far from the room. It then adds a straight-down orthographic
/// camera and a screen canvas with panels for room settings, tile settings, extra objects and
/// enemies. A ModdingHandlerRooms receives references to every one of these pieces in one setup
/// callback. Only after that are each control's change event and each button click bound to a
/// handler method, because the listeners need the handler instance. Prefabs.ModderPieces builds the
/// button and marker templates whose names Build looks up through Prefabs.Get.
/// </summary>
public static class RoomEditor
{
    /// <summary>Where the editor's top-down camera looks from (the room is built from the origin).</summary>
    public static readonly Vector3 CameraPos = new Vector3(0, 20, 0);

    public static void Build()
    {
        // Both values are set before BuildCore runs, so they are already in place for anything it
        // builds.
        GameHandler.IN_MODDER = true;
        ModdingHandlerStart.initFloor = CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
        // The returned GameHandler supplies the generator list, camera rig, stats UI and right
        // controller that are used below.
        var gh = BuildCore();
        // The rig stays out of the room and its wrist HUD is off while editing.
        gh.cameraRig.position = new Vector3(0, 0, -1000);
        // The stats UI's parent is switched off, not the UI itself, so its whole container is
        // hidden.
        gh.playerStatsUI.transform.parent.gameObject.SetActive(false);
        // A 4 by 4 floor at the rig's parked position gives the rig ground to stand on while it is
        // out of the way.
        Ground(Obj("RigFloor", (Transform)null, new Vector3(0, 0, -1000)), "Floor", Vector3.zero, new Vector3(4, 1, 4));

        // The camera the mouse rays come from: straight down over the room.
        var camGo = Obj("ModderCamera", (Transform)null, CameraPos);
        // A 90 degree pitch turns the camera's forward axis straight down from CameraPos, 20 units
        // above the room's origin.
        camGo.transform.rotation = Quaternion.Euler(90, 0, 0);
        // With orthographic size 12 the view spans 24 units vertically, whatever the camera's
        // height. fieldOfView has no effect while orthographic is true.
        var cam = Add<Camera>(camGo, c => { c.orthographic = true; c.orthographicSize = 12; c.fieldOfView = 60; });
        var light = Obj("EnvLight", (Transform)null, new Vector3(0, 10, 0));
        Add<Light>(light);
        // The handler receives this transform as selectionCube. It starts at 1000 on every axis,
        // far from the room.
        var selection = Obj("SelectionCube", (Transform)null, Vector3.one * 1000);
        Art(selection, Mesh("selection_cube"));

        var canvasGo = Canvas("ModderScreenCanvas", (GameObject)null);
        var canvas = canvasGo.GetComponent<Canvas>();
        // The camera's view fills the screen, so mouse positions map straight onto it.
        var view = UIObj("View", canvasGo);
        // The size is read from Screen once, at build time. A later window resize does not update
        // it here.
        view.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        var viewImg = Add<RawImage>(view);
        // ModCamRenderTexture sits on the view object with the modder camera as its goalCam.
        Add<ModCamRenderTexture>(view, m => m.goalCam = cam);

        // The loading screen and the hints object go to the handler as loadingScreen and
        // hintsObject.
        var loading = UIObj("LoadingScreen", canvasGo);
        TMP("Text", loading, "LOADING...");
        var hints = UIObj("Hints", canvasGo);
        TMP("Text", hints, "CLICK A TILE TO SELECT IT, R ROTATES, F1 HIDES THE HINTS");

        // Room settings (always shown).
        var room = UIObj("RoomPanel", canvasGo);
        // TMP_Dropdown reports the selected index. Index 0 is the "FLAGS" label, so the real flags
        // begin at index 1.
        var roomFlags = Dropdown("RoomFlags", room, new[] { "FLAGS", "novegetate", "dark", "water", "NOWALLDECO" });
        var flagsText = TMP("FlagsText", room, "");
        // CeilingHeightDropdownChanged receives 0 for the high ceiling and 1 for the low one.
        var ceilingHeight = Dropdown("CeilingHeight", room, new[] { "HIGH (6)", "LOW (3)" });
        var probGo = UIObj("Probability", room);
        // The slider runs from 0 to 1 and starts at 1, which matches the "100%" text beside it.
        // ProbabilitySliderChanged receives the float value.
        var prob = Add<Slider>(probGo, s => { s.minValue = 0; s.maxValue = 1; s.value = 1; });
        var probText = TMP("ProbabilityValue", room, "100%");
        var dupGo = UIObj("AllowDuplicates", room);
        var dup = Add<Toggle>(dupGo, t => t.isOn = true);
        TMP("Label", dupGo, "ALLOW DUPLICATES");
        // Build adds no room types, so any options this dropdown shows must come through the
        // handler, which receives it as roomTypeDropdown.
        var roomType = Dropdown("RoomType", room, new string[0]);
        var roomTheme = Dropdown("RoomTheme", room, new[] { "overgrown", "withered", "infernal" });

        // Tile settings (shown while a tile is selected).
        var tile = UIObj("TileSettings", canvasGo);
        // The ground, ceiling, wall and door dropdowns also start with no options. They are handed
        // to the handler empty.
        var ground = Dropdown("GroundType", tile, new string[0]);
        var ceiling = Dropdown("CeilingType", tile, new string[0]);
        var wall = Dropdown("WallType", tile, new string[0]);
        var doorType = Dropdown("DoorType", tile, new string[0]);
        var isDoorGo = UIObj("IsDoor", tile);
        var isDoor = Add<Toggle>(isDoorGo);
        TMP("Label", isDoorGo, "IS DOOR");
        var secretGo = UIObj("CanSpawnSecret", tile);
        var secret = Add<Toggle>(secretGo, t => t.isOn = true);
        TMP("Label", secretGo, "CAN SPAWN SECRET");
        var extraFlags = Dropdown("ExtraFlags", tile, new[] { "FLAGS", "novegetate", "NOWALLDECO" });
        var extraFlagsText = TMP("ExtraFlagsText", tile, "");
        var tileButtons = UIObj("TileIds", tile);
        // The grid lays out whatever tile-id buttons end up under this object, which the handler
        // receives as tileIDButtonParent.
        Add<GridLayoutGroup>(tileButtons);

        // Extra objects (building blocks) and enemies.
        var extra = UIObj("ExtraObjects", canvasGo);
        var choices = UIObj("BuildingBlocks", extra);
        Add<GridLayoutGroup>(choices);
        var enemyPanel = UIObj("EnemySettings", canvasGo);
        var enemyGrid = UIObj("Enemies", enemyPanel);
        Add<GridLayoutGroup>(enemyGrid);
        // The hierarchy object becomes hierarchyParent, the parent for hierarchy entries built
        // from the "modder_hierarchy_entry" template.
        var hierarchy = UIObj("Hierarchy", canvasGo);
        var selectedText = TMP("SelectedObject", canvasGo, "None");
        var extraModeGo = UIObj("ExtraObjectsMode", canvasGo);
        var extraMode = Add<Toggle>(extraModeGo);
        TMP("Label", extraModeGo, "EXTRA OBJECTS");
        var enemyModeGo = UIObj("EnemyMode", canvasGo);
        var enemyMode = Add<Toggle>(enemyModeGo);
        TMP("Label", enemyModeGo, "ENEMIES");
        var snap = Dropdown("Snap", canvasGo, new[] { "NO SNAP", "1/16", "1/8", "1/4", "1/2", "1" });
        // Counting from 0, index 3 is "1/4" (NO SNAP 0, 1/16 1, 1/8 2, 1/4 3). The value is set
        // before any listener is added, so DropdownSnapChanged is not called for it.
        snap.value = 3; // 1/4, the snapValue the handler starts with
        // Enum.GetNames lists names in the enum's value order, so the index passed to
        // SetSortFilter follows the order of BuildingBlockCategory.
        var category = Dropdown("Category", canvasGo, Enum.GetNames(typeof(WorldGeneratorEvolved.BuildingBlockCategory)));

        var handlerGo = Obj("ModdingHandler");
        var showcase = Add<PrefabShowcase>(Obj("PrefabShowcase", handlerGo));
        var baseMat = new Material(Shader.Find("Standard")) { name = "base" };
        // Every reference the handler uses is assigned inside this one setup callback. The two
        // spawned lists start empty.
        var handler = Add<ModdingHandlerRooms>(handlerGo, m =>
        {
            // VR mode is off and there is no pointer model; mouse rays come from camToRaycastFrom,
            // the modder camera.
            m.VR_MODE = false;
            m.worldGeneratorList = gh.worldGeneratorList;
            // The first generator becomes the current one, so an empty worldGeneratorList makes
            // this line throw.
            m.currentWorldGenerator = gh.worldGeneratorList[0];
            m.loadingScreen = loading;
            m.baseReplaceMat = baseMat;
            m.witheredMaterial = new Material(Shader.Find("Standard")) { name = "withered" };
            m.prefabButtonTileID = Prefabs.Get("modder_tile_button");
            m.prefabShowcase = showcase;
            m.hintsObject = hints;
            m.tileIDButtonParent = tileButtons.transform;
            m.extraFlagsDropdown = extraFlags;
            m.extraFlagsText = extraFlagsText;
            m.groundType = ground;
            m.ceilingType = ceiling;
            m.wallType = wall;
            m.isDoorToggle = isDoor;
            m.doorTypeDropdown = doorType;
            m.selectedObjectText = selectedText;
            m.roomFlagsDropdown = roomFlags;
            m.flagsText = flagsText;
            m.ceilingHeightDropdown = ceilingHeight;
            m.slideProbability = prob;
            m.sliderProbabilityValue = probText;
            m.allowDuplicatesToggle = dup;
            m.roomTypeDropdown = roomType;
            m.roomThemeDropdown = roomTheme;
            m.tileSettingsPanel = tile;
            m.enemySettingsPanel = enemyPanel;
            m.pointerModel = null;
            m.enemyButtonPrefab = Prefabs.Get("modder_enemy_button");
            m.camToRaycastFrom = cam;
            m.c = canvas;
            m.selectionCube = selection.transform;
            m.envLight = light.GetComponent<Light>();
            m.buttonBuildingBlockPrefab = Prefabs.Get("modder_block_button");
            m.buildingBlockChoices = choices.transform;
            m.extraObjectsParent = extra.transform;
            m.extraObjectsMode = extraMode;
            m.canSpawnSecretToggle = secret;
            m.noMeshfilterObj = Prefabs.Get("modder_no_meshfilter");
            m.hierarchyEntry = Prefabs.Get("modder_hierarchy_entry");
            m.hierarchyParent = hierarchy.transform;
            m.spawnedBuildingTiles = new List<ModTileButton>();
            m.spawnedWorldTiles = new List<GameObject>();
            // GetComponent returns null if the right controller's object carries no
            // VRTK_UIPointer.
            m.uiPointerVrtk = gh.rightControllerEvents.GetComponent<VRTK.VRTK_UIPointer>();
        });

        // The listeners a scene file would hold.
        roomFlags.onValueChanged.AddListener(handler.FlagsDropdownChanged);
        ceilingHeight.onValueChanged.AddListener(handler.CeilingHeightDropdownChanged);
        prob.onValueChanged.AddListener(handler.ProbabilitySliderChanged);
        dup.onValueChanged.AddListener(handler.AllowDuplicatesChanged);
        roomType.onValueChanged.AddListener(handler.DropdownRoomtypeChanged);
        roomTheme.onValueChanged.AddListener(handler.DropdownRoomThemeChanged);
        ground.onValueChanged.AddListener(handler.DropdownGroundTypeChanged);
        ceiling.onValueChanged.AddListener(handler.DropdownCeilingTypeChanged);
        wall.onValueChanged.AddListener(handler.DropdownWallTypeChanged);
        doorType.onValueChanged.AddListener(handler.DropdownDoorTypeChanged);
        isDoor.onValueChanged.AddListener(handler.ToggleIsDoorChanged);
        secret.onValueChanged.AddListener(handler.CanSpawnSecretToggled);
        extraMode.onValueChanged.AddListener(handler.ExtraObjectsToggled);
        enemyMode.onValueChanged.AddListener(handler.ToggleEnemyMode);
        snap.onValueChanged.AddListener(handler.DropdownSnapChanged);
        category.onValueChanged.AddListener(handler.SetSortFilter);
        // Each button gets an object name, a label and a click target, which is the matching
        // handler method.
        Button("Save", canvasGo, "SAVE", handler.SaveFile);
        Button("Open", canvasGo, "OPEN", handler.OpenFile);
        Button("Rotate", canvasGo, "ROTATE ROOM", handler.ButtonRotate90);
        Button("Regenerate", canvasGo, "REGENERATE", handler.Regenerate);
        Button("Delete", canvasGo, "DELETE", handler.PressDelete);
    }

    /// <summary>A TMP dropdown on an object named name, with its options.</summary>
    public static TMP_Dropdown Dropdown(string name, GameObject parent, string[] options)
    {
        // ClearOptions removes any default entries a new TMP_Dropdown holds. AddOptions then
        // appends the given strings in order, so the index reported by onValueChanged is the
        // position in options. An empty array leaves the dropdown with no entries, and a null
        // array makes ToList throw.
        var go = UIObj(name, parent);
        var d = Add<TMP_Dropdown>(go);
        d.ClearOptions();
        d.AddOptions(options.ToList());
        return d;
    }
}

public static partial class Prefabs
{
    /// <summary>The room editor's button and marker templates.</summary>
    public static void ModderPieces()
    {
        var tileButton = UiP("modder_tile_button");
        Add<Image>(tileButton);
        Add<Button>(tileButton);
        var tbName = HomeBase.TMP("Name", tileButton, "");
        // UiP2 gives the preview image a child object that has a RectTransform, like the other UI
        // pieces.
        var tbPreview = Add<RawImage>(UiP2("Preview", tileButton));
        Add<ModTileButton>(tileButton, t => { t.txtName = tbName; t.objPreview = tbPreview; });

        var blockButton = UiP("modder_block_button");
        Add<Image>(blockButton);
        var bbName = HomeBase.TMP("Name", blockButton, "");
        var bbPreview = Add<RawImage>(UiP2("Preview", blockButton));
        var bb = Add<ButtonBuildingBlock>(blockButton, b => { b.txtName = bbName; b.objPreview = bbPreview; });
        // The click listener is added at runtime on this template object and is bound to this
        // template's own ButtonBuildingBlock.
        Add<Button>(blockButton).onClick.AddListener(bb.SelectBlock);

        var enemyButton = UiP("modder_enemy_button");
        Add<Image>(enemyButton);
        var ebText = HomeBase.TMP("Name", enemyButton, "");
        var eb = Add<ButtonSetEnemy>(enemyButton, b => b.txt = ebText);
        Add<Button>(enemyButton).onClick.AddListener(eb.SelectEnemy);

        var entry = UiP("modder_hierarchy_entry");
        var entryImg = Add<Image>(entry);
        var entryName = HomeBase.TMP("Name", entry, "");
        Add<ModHierarchyEntry>(entry, e => { e.buttonImageName = entryImg; e.txtName = entryName; });
        Add<Button>(entry);

        // The handler receives this object as noMeshfilterObj. It holds a flat 1 by 1 marker mesh
        // and a TextMeshPro label.
        var noMesh = P("modder_no_meshfilter");
        var marker = Obj("Marker", noMesh);
        Art(marker, FlatMesh("modder_marker", 1, 1, 0.5f));
        Add<TextMeshPro>(Obj("Label", noMesh));
    }

    /// <summary>
    /// A plain Obj child whose RectTransform is requested through Get. Get's result is discarded
    /// and the object itself is returned.
    /// </summary>
    static GameObject UiP2(string name, GameObject parent)
    {
        var go = Obj(name, parent);
        Get<RectTransform>(go);
        return go;
    }
}
