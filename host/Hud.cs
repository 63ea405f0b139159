// The start: the home base's UI (wrist HUD, inventory panel, settings, highlight panel, on-screen infos).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using static Kit;
using static HomeBase;

/// <summary>
/// Builds the home base's player UI in code, one object per call, and wires each component's fields
/// the way a scene file would. Build is the single entry point and hands back the finished
/// components in a Parts. Hud.Build must run after Prefabs.Build, because it fetches the "hp_img"
/// template through Prefabs.Get, which throws when that template is missing.
/// </summary>
public static class Hud
{
    /// <summary>
    /// Handles to the built UI components. Build fills all eight fields, so callers reach the HUD
    /// without searching the scene.
    /// </summary>
    public class Parts
    {
        public UI_HP hp;
        public PlayerStatsUI stats;
        public Minimap minimap;
        public QuickInventory quick;
        public Inventory inventory;
        public Settings settings;
        public ItemHightlightInfo highlight;
        public OnScreenInfos onScreenInfos;
    }

    /// <summary>The options each setting cycles through; index 0 is the default.</summary>
    public static readonly (string id, string label, string[] options)[] SettingDefs =
    {
        ("movement_controller", "MOVEMENT CONTROLLER", new[] { "LEFT", "RIGHT" }),
        ("movement_type", "MOVEMENT DIRECTION", new[] { "HEADSET DIRECTION", "CONTROLLER DIRECTION" }),
        ("movement_turnmode", "TURN MODE", new[] { "SNAP TURNING", "SMOOTH TURNING", "NO TURNING" }),
        ("movement_snapturnangle", "SNAP TURN ANGLE", new[] { "30", "45", "60", "90" }),
        ("delay_snapturn", "SNAP TURN DELAY", new[] { "0.25s", "0.5s", "0s", "0.1s" }),
        ("movement_comfortvignette", "COMFORT VIGNETTE", new[] { "NONE", "SMALL", "MEDIUM", "LARGE" }),
        ("movement_trigger", "MOVEMENT TRIGGER", new[] { "TOUCH", "PRESS" }),
        ("movement_button", "MOVEMENT INPUT", new[] { "TOUCHPAD", "JOYSTICK" }),
        ("combat_weaponhand", "WEAPON HAND", new[] { "RIGHT", "LEFT" }),
        ("combat_knife_angle", "KNIFE ANGLE", Angles(14, 30, 65)),
        ("combat_sword_angle", "SWORD ANGLE", Angles(12, 25, 55)),
        ("visual_ambientocclusion", "AMBIENT OCCLUSION", new[] { "ON", "OFF" }),
        ("visual_graphics", "GRAPHICS", new[] { "HIGH", "LOW" }),
        ("ceiling_safety", "CEILING SAFETY", new[] { "OFF", "ON" }),
        ("spectator_cam", "SPECTATOR CAM", new[] { "OFF", "ON" }),
    };

    // The angle labels SettingsItem computes from the index (index * 5, wrapping past max).
    static string[] Angles(int count, int max, int wrap)
    {
        var a = new string[count];
        for (int i = 0; i < count; i++)
        {
            // Worked example for the knife, Angles(14, 30, 65): indexes 0 to 6 give 0 to 30 in
            // steps of 5. Index 7 gives 35, which is past 30, so 35 - 65 = -30, and index 13 gives
            // 65 - 65 = 0. The labels run 0..30 and then -30..0, so "0" appears twice. The sword's
            // Angles(12, 25, 55) runs 0..25 and then -25..0.
            int v = i * 5;
            // The test is strictly greater, so a value equal to max, such as 30 for the knife,
            // stays positive.
            if (v > max)
            {
                v -= wrap;
            }
            a[i] = v.ToString();
        }
        return a;
    }

    /// <summary>
    /// Order matters here: p.quick must exist before the minimap's init reads it, and p.hp before
    /// the stats init reads it. BuildInventory also builds the settings before the Inventory that
    /// points at them.
    /// </summary>
    public static Parts Build(GameHandler gh, Rig.Parts rig)
    {
        var p = new Parts();

        // Wrist HUD on the left controller: hearts, cash/keys/ancient coins, status effects.
        var hud = Canvas("PlayerHUD", rig.left.controller, new Vector3(0, 0.05f, -0.05f));
        // The quick inventory (turn the wrist toward the headset): the minimap.
        var quick = Canvas("QuickInventory", rig.left.controller);
        // Assigned now because the Minimap init further down copies p.quick.
        p.quick = Add<QuickInventory>(quick);
        var hpGo = UIObj("HP", hud);
        Add<HorizontalLayoutGroup>(hpGo);
        // Kit.Add fills Unity's serialized defaults first and then runs this lambda, so the
        // sprites set here replace any empty values.
        p.hp = Add<UI_HP>(hpGo, h =>
        {
            h.spriteHPFull = Sprite("heart_full");
            h.spriteHPHalf = Sprite("heart_half");
            h.spriteHPEmpty = Sprite("heart_empty");
            h.spriteHPEtherealFull = Sprite("heart_ethereal_full");
            h.spriteHPEtherealHalf = Sprite("heart_ethereal_half");
            // Prefabs.Get throws KeyNotFoundException when "hp_img" was not built.
            h.hpImg = Prefabs.Get("hp_img");
        });
        var statsGo = UIObj("PlayerStats", hud);
        Image("CashIcon", statsGo, Sprite("icon_cash"));
        var cash = Text("Cash", statsGo, "0");
        Image("KeysIcon", statsGo, Sprite("icon_keys"));
        var keys = Text("Keys", statsGo, "0");
        Image("AncientCoinsIcon", statsGo, Sprite("icon_ancient_coins"));
        var ancient = Text("AncientCoins", statsGo, "0");
        // The status row is a child of the stats object, so it moves and hides with it.
        var statusGo = UIObj("StatusEffects", statsGo);
        // s.playerHP takes p.hp, which was assigned above. Moving this block before the HP block
        // would hand it null.
        p.stats = Add<PlayerStatsUI>(statsGo, s =>
        {
            // Each Status call returns a component whose object starts inactive.
            s.statusPoison = Status(statusGo, "POISONED");
            s.statusBurning = Status(statusGo, "BURNING");
            s.statusLevitation = Status(statusGo, "LEVITATION");
            s.statusRage = Status(statusGo, "RAGE");
            s.statusImmuneToPoison = Status(statusGo, "IMMUNE TO POISON");
            s.statusImmuneToFire = Status(statusGo, "IMMUNE TO FIRE");
            s.statusBlockIncreased = Status(statusGo, "BLOCK INCREASED");
            s.statusFocus = Status(statusGo, "FOCUS");
            s.playerHP = p.hp;
            s.textCash = cash;
            s.textKeys = keys;
            s.textAncientCoins = ancient;
        });
        var mapGo = UIObj("Minimap", quick);
        var mapImg = Image("MinimapImage", mapGo, null);
        var revealImg = Image("RevealImage", mapGo, null);
        var playerPos = Image("PlayerPosition", mapGo, Sprite("minimap_player"));
        p.minimap = Add<Minimap>(mapGo, m =>
        {
            m.resolution = 8;
            m.minimapImg = mapImg;
            m.playerPos = playerPos;
            m.revealImg = revealImg;
            m.quickInventory = p.quick;
        });
        mapGo.SetActive(false); // shown by CreateMinimap once a floor exists

        // On-screen infos: title and subtitle text meshes in front of the headset.
        var infos = Obj("OnScreenInfos", rig.headset, new Vector3(0, 0, 1.5f));
        // The title sits 0.1 above and the subtitle 0.1 below a point 1.5 in front of the headset.
        // Both are parented to the headset, so they follow the head.
        var title = Add<TextMesh>(Obj("Title", infos, new Vector3(0, 0.1f, 0)));
        var subtitle = Add<TextMesh>(Obj("Subtitle", infos, new Vector3(0, -0.1f, 0)));
        p.onScreenInfos = Add<OnScreenInfos>(infos);
        // These fields are looked up by name through reflection. A renamed field yields a null
        // FieldInfo and a NullReferenceException in SetPrivate at run time, not a compile error.
        SetPrivate(p.onScreenInfos, "textTitle", title);
        SetPrivate(p.onScreenInfos, "textSubtitle", subtitle);
        SetPrivate(p.onScreenInfos, "defaultColor", Color.white);

        p.highlight = BuildHighlight();
        BuildInventory(p, gh, rig);
        return p;
    }

    static UIStatusEffect Status(GameObject parent, string name)
    {
        var go = UIObj("Status " + name, parent);
        var t = TMP("Text", go, name);
        // One string both names the object and fills the text; the effect keeps it in nameOfEffect
        // and its text component in txtDesc.
        var s = Add<UIStatusEffect>(go, x => { x.nameOfEffect = name; x.txtDesc = t; });
        go.SetActive(false);
        return s;
    }

    static void SetPrivate(object o, string field, object value)
    {
        // Searches the public and non-public instance fields of the runtime type. A private field
        // declared on a base class is not found this way.
        var f = o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        f.SetValue(o, value);
    }

    /// <summary>The item highlight panel (name, description, rarity, price in a shop), hidden at zero scale.</summary>
    static ItemHightlightInfo BuildHighlight()
    {
        // Built at the scene root rather than under the rig, so it does not follow the player.
        var root = Canvas("ItemHighlightInfo", (GameObject)null, new Vector3(0, -100, 0));
        root.transform.localScale = Vector3.zero;

        var buyGo = UIObj("BuyInfo", root);
        // Each sub-panel's texts are created as children of that sub-panel inside the init lambda,
        // after the component exists.
        var buy = Add<ItemHighlightInfoBuyItem>(buyGo, b => { b.helpText = TMP("HelpText", buyGo, ""); b.priceText = TMP("Price", buyGo, ""); });

        var potionGo = UIObj("PotionInfo", root);
        var durationBg = UIObj("DurationBg", potionGo);
        var potion = Add<ItemHighlightInfoPotion>(potionGo, x =>
        {
            x.potionName = TMP("PotionName", potionGo, "");
            x.textPotionValue = TMP("PotionValue", potionGo, "");
            // The duration text lives under durationBg, so hiding that background object hides the
            // text with it.
            x.textPotionDuration = TMP("PotionDuration", durationBg, "");
            x.bgPotionDuration = durationBg;
            x.iconPotion = Image("PotionIcon", potionGo, null);
            x.rarity = Text("Rarity", potionGo, "");
            x.bg = Image("Background", potionGo, null);
        });

        var basicGo = UIObj("BasicInfo", root);
        var basic = Add<ItemHighlightInfoBasic>(basicGo, x =>
        {
            x.itemName = TMP("ItemName", basicGo, "");
            x.itemDesc = TMP("ItemDesc", basicGo, "");
            x.bg = Image("Background", basicGo, null);
            x.rarity = Text("Rarity", basicGo, "");
        });

        var extraGo = UIObj("ExtraDesc", root);
        var extra = Add<ItemHighlightInfoExtraDesc>(extraGo, x => { x.txtDesc = TMP("Desc", extraGo, ""); x.bg = Image("Background", extraGo, null); });

        // All four sub-panels start inactive, while the root's zero scale hides the panel as a
        // whole.
        buyGo.SetActive(false);
        potionGo.SetActive(false);
        basicGo.SetActive(false);
        extraGo.SetActive(false);

        return Add<ItemHightlightInfo>(root, h =>
        {
            // Five rarity backgrounds, ordered common, uncommon, rare, epic, legendary.
            h.rarityBackgrounds = new[] { Sprite("rarity_common"), Sprite("rarity_uncommon"), Sprite("rarity_rare"), Sprite("rarity_epic"), Sprite("rarity_legendary") };
            h.itemHighlightInfoBuyItem = buy;
            h.itemHighlightInfoPotion = potion;
            h.itemHighlightInfoBasic = basic;
            h.itemHighlightInfoExtraDesc = extra;
        });
    }

    /// <summary>The wrist inventory: body slots, weapon cycling, stats, seed, End Run and the settings.</summary>
    static void BuildInventory(Parts p, GameHandler gh, Rig.Parts rig)
    {
        // Body slots at the hips (children of the rig so they move with the player).
        var slots = new List<Slot>();
        // Two slots: the left hand 0.25 to the left and the right hand 0.25 to the right, both 0.9
        // up from the rig's origin.
        foreach (var (id, x) in new[] { (Slot.SLOT_ID.LEFT_HAND, -0.25f), (Slot.SLOT_ID.RIGHT_HAND, 0.25f) })
        {
            var go = Obj(id == Slot.SLOT_ID.LEFT_HAND ? "SlotLeft" : "SlotRight", rig.rig, new Vector3(x, 0.9f, 0));
            Add<SpriteRenderer>(Obj("Marker", go), s => s.sprite = Sprite("slot_marker"));
            // The trigger sphere of radius 0.15 is the slot's catch zone and does not push
            // objects.
            Add<SphereCollider>(go, s => { s.radius = 0.15f; s.isTrigger = true; });
            // Slots are collected in left-then-right order, and that order becomes inv.slots.
            slots.Add(Add<Slot>(go, s => { s.slotID = id; s.highlightColor = Color.yellow; }));
        }

        var panel = Canvas("Inventory", (GameObject)null, Vector3.up * 1000f);
        var stats = UIObj("Stats", panel);
        var seed = TMP("SeedInfos", panel, "");
        var pickups = UIObj("Pickups", panel);
        Add<GridLayoutGroup>(pickups);

        var settingsPanel = UIObj("SettingsPanel", panel);
        // Built before the Inventory because the init below stores p.settings in
        // inv.settingsObject.
        p.settings = BuildSettings(settingsPanel, rig);

        p.inventory = Add<Inventory>(panel, inv =>
        {
            // The Animator goes on the same panel object as the Inventory.
            inv.animo = Add<Animator>(panel);
            inv.slots = slots.ToArray();
            // Index 0 holds no equipment; index 1 is the rig's sword.
            inv.weaponEquipment = new GameObject[] { null, rig.sword };
            inv.currentWeaponController = rig.right.controller.transform;
            inv.swordEquipSound = Clip("sword_equip");
            // A fresh empty list, so each built inventory starts with no pickups.
            inv.pickupsInInventory = new List<UIPickupImage>();
            inv.cantSwitchSound = Clip("cant_switch");
            inv.settingsObject = p.settings;
            inv.vrtkStraightPointerRenderer = rig.right.pointerRenderer;
            inv.vrtkUIPointer = rig.right.uiPointer;
            inv.vrtkPointer = rig.right.pointer;
            inv.seedInfos = seed;
            inv.statSwordCrit = Stat(stats, "SWORD CRIT");
            inv.statSwordDmg = Stat(stats, "SWORD DAMAGE");
            inv.statSpecialDmg = Stat(stats, "SPECIAL DAMAGE");
            inv.statEvasion = Stat(stats, "EVASION");
            inv.statShopDiscount = Stat(stats, "SHOP DISCOUNT");
            inv.statKnifeCrit = Stat(stats, "KNIFE CRIT");
            inv.statKnifeDmg = Stat(stats, "KNIFE DAMAGE");
            // Pickup images come from the "pickup_image" template and are placed under the
            // grid-laid "Pickups" object.
            inv.pickupInfosObj = Prefabs.Get("pickup_image");
            inv.uiParentOfPickup = pickups.transform;
        });
        // The buttons are wired after p.inventory is assigned, because they bind that instance's
        // methods.
        Button("EndRun", panel, "END RUN", p.inventory.EndRun);
        Button("ToggleSettings", panel, "SETTINGS", p.inventory.ToggleSettings);
    }

    static OverlayStat Stat(GameObject parent, string name)
    {
        // Each stat row holds a fixed label and an initially empty value text. Only the value text
        // goes to OverlayStat.
        var go = UIObj("Stat " + name, parent);
        TMP("Label", go, name);
        var v = TMP("Value", go, "");
        return Add<OverlayStat>(go, s => s.txtValue = v);
    }

    /// <summary>Settings and one SettingsItem per setting, each with its option button (object "setting_ID").</summary>
    static Settings BuildSettings(GameObject panel, Rig.Parts rig)
    {
        // settingList mirrors SettingDefs in order and shares its option arrays.
        var settings = Add<Settings>(panel, s =>
        {
            s.vrtkMovementLeft = rig.left.movement;
            s.vrtkMovementRight = rig.right.movement;
            s.vrtkSnapTurningLeft = rig.left.snapTurn;
            s.vrtkSnapTurningRight = rig.right.snapTurn;
            s.vrtkSmoothTurningLeft = rig.left.smoothTurn;
            s.vrtkSmoothTurningRight = rig.right.smoothTurn;
            s.vrtkTunnelOverlay = rig.tunnel;
            s.vrtkTouchpadControlLeft = rig.left.touchpad;
            s.vrtkTouchpadControlRight = rig.right.touchpad;
            var list = new List<Settings.Setting>();
            foreach (var d in SettingDefs)
            {
                list.Add(new Settings.Setting { identifier = d.id, options = d.options });
            }
            s.settingList = list.ToArray();
        });
        // Keyed by setting id, so the cross-links at the end can find their rows.
        var items = new Dictionary<string, SettingsItem>();
        foreach (var d in SettingDefs)
        {
            var row = UIObj("SettingRow " + d.id, panel);
            var info = TMP("Info", row, d.label);
            var extra = UIObj("ExtraInfo", row);
            // Every row gets an extra-info text, but only two rows keep it (see extraInfosWhenOn
            // below).
            TMP("Text", extra, d.id == "spectator_cam" ? "THE SPECTATOR CAM SHOWS ON THE MONITOR" : "MIND YOUR HEAD");
            extra.SetActive(false);
            // Added before the button, so the button can bind item.ButtonClicked.
            var item = Add<SettingsItem>(row);
            TextMeshProUGUI label;
            // The label starts on options[0], the default option.
            var button = Button("setting_" + d.id, row, d.options[0], item.ButtonClicked, out label);
            item.settingIdentifier = d.id;
            item.settings = settings;
            item.settingsClickSound = Clip("click");
            item.infoText = info;
            item.optionsButton = button;
            item.optionsButtonText = label;
            // The other rows get null, and their extra-info object stays inactive for good.
            item.extraInfosWhenOn = (d.id == "ceiling_safety" || d.id == "spectator_cam") ? extra : null;
            // Indexing assigns, so a repeated id would replace the earlier row in the dictionary.
            items[d.id] = item;
        }
        // A turn-mode change re-applies the items that read it.
        items["movement_turnmode"].refreshOnSelfUpdate = new[] { items["movement_snapturnangle"], items["delay_snapturn"] };
        // A controller change refreshes the turn-mode row. The turn-mode row in turn lists the
        // snap-angle and snap-delay rows.
        items["movement_controller"].refreshOnSelfUpdate = new[] { items["movement_turnmode"] };
        return settings;
    }
}
