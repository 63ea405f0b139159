/*
 * Provides an IMGUI developer console. C toggles it, and H toggles a small hint overlay whose
 * state persists in PlayerPrefs. OnGUI builds a command string in _command from typed text and
 * from rows of buttons for command words, options, digits and TRUE/FALSE. EvaluateCommand splits
 * that string into lowercase words and changes player, world or debug state through GameHandler.
 * Each result or error lands in _message, which is drawn under the text area.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;
using System.Text.RegularExpressions;

public class IngameConsole : MonoBehaviour
{
    /// <summary>
    /// Command text being assembled. Buttons append to it, and OnGUI clears it after each
    /// evaluation it triggers.
    /// </summary>
    private string _command = "";
    /// <summary>
    /// Feedback from the last evaluated command; it stays on screen until another command replaces
    /// it.
    /// </summary>
    private string _message = "";

    /// <summary>
    /// Static, so the open state is shared by every instance and readable from other code.
    /// </summary>
    public static bool show = false;

    private bool showStreamInfos = true;

    /// <summary>
    /// Prefabs the spawn command can create. Their names label the spawn buttons and are matched
    /// case-insensitively.
    /// </summary>
    public GameObject[] objsToSpawn;

    void Start()
    {
        // A missing key reads as 1, so the hint shows until the player first hides it.
        showStreamInfos = PlayerPrefs.GetInt("streamInfosOverlay", 1) == 1;
    }

    void Update()
    {
        // Letters typed into the console's text area reach Input too, so the hotkeys wait while it
        // has the keyboard.
        if (Input.GetKeyDown(KeyCode.C) && GUIUtility.keyboardControl == 0)
        {
            show = !show;
        }
        if (Input.GetKeyDown(KeyCode.H) && GUIUtility.keyboardControl == 0)
        {
            showStreamInfos = !showStreamInfos;
            // Stored as 1 or 0 so Start restores the choice on the next run.
            PlayerPrefs.SetInt("streamInfosOverlay", showStreamInfos ? 1 : 0);
        }
    }

    void OnGUI()
    {
        // The hint is drawn only outside spectator camera mode, and Settings.specCam is read again
        // every GUI pass.
        if (showStreamInfos && !Settings.specCam)
        {
            // These font sizes change the shared GUI.skin, so each block sets its own sizes before
            // drawing.
            GUI.skin.label.fontSize = 10;
            GUI.skin.button.fontSize = 10;
            GUI.skin.textArea.fontSize = 10;
            GUI.Label(new Rect(10, 10, Screen.width - 20, 80),
                    "Non stream mode (if you plan to stream the game enable spectator cam in settings). Hide this hint by pressing H");
        }
        if (show)
        {
            GUI.skin.label.fontSize = 24;
            GUI.skin.button.fontSize = 24;
            GUI.skin.textArea.fontSize = 24;
            // Lays out a centred 900-pixel column. On a 1920-wide screen the label and text area
            // start at x = 510, and the ENTER button sits 15 pixels right of the column at x =
            // 1425.
            int width = 900;
            GUI.Label(new Rect(Screen.width / 2 - width / 2, 10, width, 50), "Console");
            _command = GUI.TextArea(new Rect(Screen.width / 2 - width / 2, 60, width, 50), _command);
            // Pressing Return inside the TextArea inserts a newline, which triggers evaluation.
            // The whitespace collapse in EvaluateCommand turns that newline into an ordinary
            // separator.
            if (_command.Contains("\n")) { EvaluateCommand(_command); _command = ""; }
            if (GUI.Button(new Rect(Screen.width / 2 + width / 2 + 15, 60, 140, 50), "ENTER")) { EvaluateCommand(_command); _command = ""; }

            // Each word ends in a space so option buttons can append their text directly after it.
            string[] commands = new string[] { "applyupgrade ", "player ", "spawn ", "debug ", "generator "};
            for (int i = 0; i < commands.Length; i++)
            {
                // Buttons are 200 pixels apart and start commands.Length * 100 left of centre, so
                // the five buttons span from centre - 500 to centre + 495.
                if (GUI.Button(new Rect(Screen.width / 2 - (commands.Length * 100) + i * 200, 150, 195, 60), commands[i]))
                {
                    _command = commands[i];
                }
            }

            // Which option panel appears depends on the current text prefix, so clicking a command
            // button shows its sub-buttons on the next GUI pass. This check is case-sensitive,
            // unlike EvaluateCommand, so typed uppercase words show no panel.
            if (this._command.StartsWith("applyupgrade"))
            {
                int itemWidth = 300;
                // Every ITEM_UPGRADES value becomes a button, and clicking one appends its name
                // and evaluates at once.
                IEnumerable<ITEM_UPGRADES> items = ((ITEM_UPGRADES[])System.Enum.GetValues(typeof(ITEM_UPGRADES))).Cast<ITEM_UPGRADES>();

                int posX = 10;
                int posY = 350;
                foreach (ITEM_UPGRADES p in items)
                {
                    if (GUI.Button(new Rect(posX, posY, itemWidth - 5, 48), "" + p.ToString()))
                    {
                        this._command += p.ToString();
                        EvaluateCommand(this._command);
                        this._command = "";
                    }
                    // Buttons flow left to right and wrap once posX reaches Screen.width -
                    // itemWidth. On a 1920-wide screen x runs 10, 310 and so on up to 1510, and
                    // the next step to 1810 starts a new row 50 pixels lower.
                    posX += itemWidth;
                    if (posX >= Screen.width - itemWidth)
                    {
                        posX = 10;
                        posY += 50;
                    }
                }
            }


            if (this._command.StartsWith("spawn"))
            {
                int itemWidth = 400;

                int posX = 10;
                int posY = 350;
                foreach (GameObject p in objsToSpawn)
                {
                    // Labels show the prefab name as written; EvaluateCommand lowercases both
                    // sides before matching.
                    if (GUI.Button(new Rect(posX, posY, itemWidth - 5, 48), "" + p.name))
                    {
                        this._command += p.name;
                        EvaluateCommand(this._command);
                        this._command = "";
                    }
                    posX += itemWidth;
                    if (posX >= Screen.width - itemWidth)
                    {
                        posX = 10;
                        posY += 50;
                    }
                }
            }

            if (this._command.StartsWith("player"))
            {
                string[] items = { "noclip", "invincible", "heal", "health", "maxhealth", "etherealhealth", "fly", "cash", "keys", "ancientcoins","knockback", "movespeed", "blockchance", "swordcritchance", "knifecritchance", "sworddamage", "knifedamage", "ngpluslevel" };
                int itemWidth = 300;

                int posX = 10;
                int posY = 350;
                foreach (string p in items)
                {
                    if (GUI.Button(new Rect(posX, posY, itemWidth - 5, 48), "" + p))
                    {
                        // Player options only append the word and a space. The value must still be
                        // added by numpad, TRUE/FALSE or typing, then sent with ENTER or Return.
                        this._command += p + " ";
                    }
                    posX += itemWidth;
                    if (posX >= Screen.width - itemWidth)
                    {
                        posX = 10;
                        posY += 50;
                    }
                }
            }

            if (this._command.StartsWith("debug"))
            {
                string[] items = {"timescale", "teleportboss", "teleportshop", "fog",  "camclipdist", "globaldifficulty", "globalprogress", "boundcheck", "endrun", "worldsize" };
                int itemWidth = 300;

                int posX = 10;
                int posY = 350;
                foreach (string p in items)
                {
                    if (GUI.Button(new Rect(posX, posY, itemWidth - 5, 48), "" + p))
                    {
                        this._command += p + " ";
                        // teleportboss needs no value, so it is evaluated immediately.
                        if(p == "teleportboss")
                        {
                            EvaluateCommand(this._command);
                            this._command = "";
                        }
                    }
                    posX += itemWidth;
                    if (posX >= Screen.width - itemWidth)
                    {
                        posX = 10;
                        posY += 50;
                    }
                }
            }

            if (this._command.StartsWith("generator"))
            {
                // These entries already end in a space and receive another one. The whitespace
                // collapse in EvaluateCommand turns the double space back into a single separator.
                string[] items = { "test_od ", "test_wd "};
                int itemWidth = 300;

                int posX = 10;
                int posY = 350;
                foreach (string p in items)
                {
                    if (GUI.Button(new Rect(posX, posY, itemWidth - 5, 48), "" + p))
                    {
                        this._command += p + " ";
                    }
                    posX += itemWidth;
                    if (posX >= Screen.width - itemWidth)
                    {
                        posX = 10;
                        posY += 50;
                    }
                }
            }

            // Drawn whenever the console is open, whatever the command prefix.
            RenderNumpadAndFlags();

            // Sits between the text area and the command buttons.
            GUI.Label(new Rect(Screen.width / 2 - width / 2, 110, width, 40), _message);
        }
    }

    /// <summary>
    /// Draws digit buttons 0 to 9 in a 500-pixel row centred on screen, with TRUE and FALSE below.
    /// Each button appends its text with no separator, so a value should follow the option's
    /// trailing space.
    /// </summary>
    private void RenderNumpadAndFlags()
    {
        for(int i = 0; i <= 9; i++)
        {
            if (GUI.Button(new Rect(Screen.width/2 - 250 + i * 50, 220, 50, 50), "" + i))
            {
                _command += "" + i;
            }
        }
        if(GUI.Button(new Rect(Screen.width/2 - 100, 270, 95, 50), "TRUE"))
        {
            // After lowercasing, any value starting with "t" counts as true, so TRUE is true and
            // FALSE is false. TryParse fails on both, leaving the integer value at 0.
            _command += "TRUE";
        }
        if (GUI.Button(new Rect(Screen.width/2, 270, 95, 50), "FALSE"))
        {
            _command += "FALSE";
        }
    }

    /// <summary>
    /// Parses a command of the form word, option, value and applies it. Each recognised case sets
    /// _message and returns. Anything that falls through every block ends with the parse error,
    /// including an unknown upgrade, prefab or option.
    /// </summary>
    void EvaluateCommand(string _command)
    {
        // Lowercasing makes keywords case-insensitive, and names are compared in lowercase as
        // well.
        string _command_lower = _command.ToLower();
        _command_lower = Regex.Replace(_command_lower, @"\s+", " ");
        // Two spaces pad the words, so a missing option or value reads as empty instead of throwing.
        string[] _parts = (_command_lower + "  ").Split(' ');

        if(_parts[0] == "applyupgrade")
        {
            IEnumerable<ITEM_UPGRADES> items = ((ITEM_UPGRADES[])System.Enum.GetValues(typeof(ITEM_UPGRADES))).Cast<ITEM_UPGRADES>();
            foreach (ITEM_UPGRADES upgrade in items)
            {
                // Matches only the full enum name in lowercase; a partial name falls through to
                // the error.
                if(upgrade.ToString().ToLower() == _parts[1])
                {
                    GameHandler.instance.ApplyUpgrade(upgrade);
                    _message = "Applied upgrade " + upgrade.ToString() + " successfully";
                    return;
                }
            }
        }

        if (_parts[0] == "player")
        {
            // For "player heal 25", _parts holds player, heal, 25 and two empty strings, giving
            // intValue 25 and boolValue false. A non-numeric value leaves intValue at 0, because
            // TryParse writes 0 when it fails.
            bool boolValue = (_parts[2].StartsWith("t"));
            int intValue = 0;
            int.TryParse(_parts[2], out intValue);
            switch (_parts[1])
            {
                case "noclip":
                    GameHandler.instance.playerLiving.Noclip = boolValue;
                    _message = "Set player noclip to " + boolValue.ToString();
                    return;
                case "invincible":
                    GameHandler.instance.playerLiving.invincible = boolValue;
                    _message = "Set player invincibility to " + boolValue.ToString();
                    return;
                case "heal":
                    GameHandler.instance.playerLiving.Heal(intValue);
                    _message = "Healed Player for "+intValue+ "HP";
                    return;
                case "etherealhealth":
                    GameHandler.instance.playerLiving.etherealHealth = intValue;
                    _message = "Set player ethereal hearts to " + intValue;
                    return;
                case "health":
                    GameHandler.instance.playerLiving.health = intValue;
                    _message = "Set Player health to " + intValue;
                    return;
                case "maxhealth":
                    // Values above 100 are refused, and max health stays unchanged.
                    if (intValue <= 100)
                    {
                        GameHandler.instance.playerLiving.maxHealth = intValue;
                        _message = "Set Player max Health to " + intValue;
                    }
                    else
                    {
                        _message = "Max Health value is too large!";
                    }
                    return;
                case "fly":
                    GameHandler.instance.playerLiving.SetFlying(boolValue);
                    _message = "Set player flight to "+ boolValue.ToString();
                    return;
                case "cash":
                    GameHandler.instance.playerLiving.currentCash = intValue;
                    _message = "Set player cash to " + intValue;
                    return;
                case "keys":
                    GameHandler.instance.playerLiving.currentKeys = intValue;
                    _message = "Set player keys to " + intValue;
                    return;
                case "ancientcoins":
                    GameHandler.instance.playerLiving.GlobalAncientCoins = intValue;
                    _message = "Set player ancient coins to " + intValue;
                    return;
                case "knockback":
                    // The value is divided by 10, so 15 sets a strength of 1.5, while the message
                    // repeats the raw 15.
                    GameHandler.instance.playerLiving.knockbackStrength = intValue / 10.0f;
                    _message = "Set player knockback strength to " + intValue;
                    return;
                case "movespeed":
                    // movespeed, blockchance and both crit chances take percent-style integers:
                    // 120 becomes 1.2 and 25 becomes 0.25.
                    GameHandler.instance.playerLiving.MoveSpeed = intValue / 100.0f;
                    _message = "Set player move speed to " + intValue;
                    return;
                case "blockchance":
                    GameHandler.instance.playerLiving.BlockChance = intValue / 100.0f;
                    _message = "Set player block chance to " + intValue + "%";
                    return;
                case "swordcritchance":
                    GameHandler.instance.playerLiving.SwordCritChance = intValue / 100.0f;
                    _message = "Set player sword crit chance to " + intValue + "%";
                    return;
                case "knifecritchance":
                    GameHandler.instance.playerLiving.KnifeCritChance = intValue / 100.0f;
                    _message = "Set player knife crit chance to " + intValue + "%";
                    return;
                case "sworddamage":
                    GameHandler.instance.playerLiving.SwordDamage = intValue;
                    _message = "Set player sword damage to " + intValue;
                    return;
                case "knifedamage":
                    GameHandler.instance.playerLiving.KnifeDamage = intValue;
                    _message = "Set player knife damage to " + intValue;
                    return;
                case "ngpluslevel":
                    GameHandler.instance.playerLiving.newGamePlusLevel = intValue;
                    _message = "Set player new game plus level to " + intValue;
                    return;

            }
        }

        if (_parts[0] == "debug")
        {
            bool boolValue = (_parts[2].StartsWith("t"));
            int intValue = 0;
            int.TryParse(_parts[2], out intValue);
            switch (_parts[1])
            {

                case "timescale":
                    // Percent input, so 50 sets the debug time scale to 0.5 and a missing value
                    // sets 0.
                    GameHandler.globalDebugTimescale = intValue/100.0f;
                    _message = "Set time scale to "+intValue+"%";
                    return;
                case "teleportboss":
                    // The boss room is found through the BossActivator tag, and the player lands
                    // one unit above the activator.
                    GameObject activator = GameObject.FindGameObjectWithTag("BossActivator");
                    if(activator != null)
                    {
                        GameHandler.instance.TeleportTo(activator.transform.position + Vector3.up, true);
                        _message = "Teleported to Boss successfully";
                    } else
                    {
                        _message = "Could not teleport to boss room (not found)";
                    }
                    return;
                case "teleportshop":
                    // No floor is generated yet in the home base, so there is no generator to search.
                    Shopkeeper shopkeeper = GameHandler.instance.currentWorldGenerator != null ? GameHandler.instance.currentWorldGenerator.GetComponentInChildren<Shopkeeper>() : null;
                    if (shopkeeper != null)
                    {
                        // Places the player one unit in front of the shopkeeper, along the
                        // direction it faces.
                        GameHandler.instance.TeleportTo(shopkeeper.transform.position + shopkeeper.transform.forward, true);
                        _message = "Teleported to Shop successfully";
                    }
                    else
                    {
                        _message = "Could not teleport to shop room (not found)";
                    }
                    return;
                case "fog":
                    RenderSettings.fog = boolValue;
                    _message = "Set Fog to " + boolValue;
                    return;
                case "camclipdist":
                    // The raw integer becomes the far clip distance, so a missing value sets it to
                    // 0.
                    Camera.main.farClipPlane = intValue;
                    _message = "Set camera clipping distance to " + intValue;
                    return;
                case "globaldifficulty":
                    // Divided by 10, so 12 gives a multiplier of 1.2.
                    GameHandler.instance.playerLiving.globalDifficultyMultiplier = intValue/10.0f;
                    _message = "Set global difficulty to " + intValue;
                    return;
                case "globalprogress":
                    GameHandler.instance.playerLiving.GlobalProgress = intValue;
                    _message = "Set global progress to " + intValue;
                    return;
                case "boundcheck":
                    PlayerLiving.DoBoundCheck = boolValue;
                    _message = "Set bound check to " + boolValue;
                    return;
                case "endrun":
                    GameHandler.instance.playerLiving.invincible = false;
                    GameHandler.instance.playerLiving.OnDeath(gameObject);
                    _message = "Ended run";
                    return;
                case "worldsize":
                    // Only sizes below 250 are accepted. Every generator in worldGeneratorList
                    // gets a square world, so 100 gives 100x100.
                    if (intValue >= 250)
                    {
                        _message = "plz no. max size is 250";
                        return;
                    }
                    foreach (var generator in GameHandler.instance.worldGeneratorList)
                    {
                        generator.generationDetails.worldSize = new Vector2Int((int)intValue, (int)intValue);
                    }
                    _message = "Set world size to " + intValue +"x"+ intValue;
                    return;
                    

            }
        }

        if (_parts[0] == "spawn")
        {
            foreach(GameObject toSpawn in objsToSpawn)
            {
                // Prefab names are compared in lowercase with the second word. The copy appears
                // 1.5 units in front of the player with no rotation.
                if(toSpawn.name.ToLower() == _parts[1])
                {
                    Vector3 spawnLoc =  GameHandler.instance.playerLiving.transform.position + GameHandler.instance.playerLiving.transform.forward * 1.5f;
                    Instantiate(toSpawn, spawnLoc, Quaternion.identity);
                    _message = "Spawned " + toSpawn.name + " successfully";
                    return;
                }
            }
        }


        if (_parts[0] == "generator")
        {
            bool boolValue = _parts[2].StartsWith("t");
            int intValue = 0;
            int.TryParse(_parts[2], out intValue);
            switch (_parts[1])
            {
                case "test_od":
                    // Logs the raw room-name fragment to the Unity console.
                    print(_parts[2]);

                    // switch over worldgenerator
                    GameHandler.instance.currentWorldGenerator = GameHandler.instance.worldGeneratorList[0];
                    // The first generator in the list becomes current, and its rooms are read
                    // again before the lookup.
                    GameHandler.instance.currentWorldGenerator.ReadRoomsFromDisk();

                    // get room with name '_parts[2]'
                    var _targetRoom = GameHandler.instance.currentWorldGenerator.roomFiles.Where(x => x.fileName.Contains(_parts[2]));

                    // Uses the first room whose file name contains the value. With no match
                    // nothing is spawned or teleported, yet the command still returns without the
                    // error message.
                    if(_targetRoom.Count() > 0)
                    {
                        // spawn it
                        GameHandler.instance.currentWorldGenerator.ForceSpawnRoom(_targetRoom.ElementAt(0), 1);

                        // find spawnpoint
                        var _world = GameHandler.instance.currentWorldGenerator.GetWorld();

                        // Upper bounds are inclusive, hence the <= in both loops. Scanning goes
                        // x-major and stops at the first tile whose id is neither empty nor
                        // blocked.
                        int _worldX = _world.GetUpperBound(0);
                        int _worldY = _world.GetUpperBound(1);

                        bool _teleported = false;
                        for (int x = _world.GetLowerBound(0); x <= _worldX && !_teleported; x++)
                        {
                            for (int y = _world.GetLowerBound(1); y <= _worldY && !_teleported; y++)
                            {
                                var current = _world[x, y];

                                // The target is the tile's pos scaled by 4 at height 0, so pos (3,
                                // 5) becomes (12, 0, 20).
                                if(current.Item1.tileId != "empty" && current.Item1.tileId != "blocked")
                                {
                                    // teleport there!
                                    GameHandler.instance.TeleportTo(new Vector3(current.Item1.pos.x, 0, current.Item1.pos.y) * 4f, true);
                                    _teleported = true;
                                }
                            }
                        }
                    }

                    _command = "";                  

                    return;
            }
        }

        // Reached by unknown commands and by any name or option that no branch above returned for.
        _message = "ERROR: COULD NOT PARSE COMMAND!";
    }
}
