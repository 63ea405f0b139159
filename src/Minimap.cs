/*
 * Builds a minimap from the world generator's grid and keeps it current as the player moves.
 * CreateMinimap draws one resolution-sized square per tile. Rooms get their room type's minimap
 * colour, and other tiles are grey unless empty or blocked. It then blackens outline pixels and
 * merges white and blue into grey. A separate reveal texture records what the player has seen:
 * black around the player's path, green for the rest after RevealMap. The UpdateMap coroutine
 * composes the shown texture from these two textures and places the player marker. It is started
 * by CreateMinimap and OnEnable and stopped by OnDisable, and it reads the textures CreateMinimap
 * creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    /// <summary>
    /// Pixels per tile side in all three textures; a 40-by-30 grid at 8 gives 320-by-240 textures.
    /// UpdateMap divides the player's offset by 4 before multiplying by this.
    /// </summary>
    public int resolution = 8;
    public Vector2 playerOffset;
    public Image minimapImg;
    public Image playerPos;
    public Image revealImg;
    public QuickInventory quickInventory;

    /// <summary>
    /// Grid indexed [x, z]; Item2 is the room covering a tile or null, and when null, Item1's
    /// tileId picks the colour.
    /// </summary>
    private (RoomCreator.RoomFile.TileInRoom, RoomCreator.RoomFile)[,] _world;

    /// <summary>
    /// Player position rounded to whole world units and measured from the generator's minX and
    /// minZ.
    /// </summary>
    private int _playerPosX, _playerPosZ;

    [Header("Debug")]
    public Texture2D _minimapTex;
    public Texture2D _revealTex;
    public Texture2D _finalTex;

    private IEnumerator UpdateMap()
    {
        while (true)
        {
            // Turns the marker opposite to the headset's yaw so it points the way the player
            // looks.
            playerPos.transform.localRotation = Quaternion.Euler(0, 0, -GameHandler.instance.playerHeadset.rotation.eulerAngles.y);
            _playerPosX = Mathf.RoundToInt(GameHandler.instance.playerLiving.transform.position.x) - GameHandler.instance.currentWorldGenerator.minX;
            _playerPosZ = Mathf.RoundToInt(GameHandler.instance.playerLiving.transform.position.z) - GameHandler.instance.currentWorldGenerator.minZ;

            // Nothing below runs while either offset is above 500; the loop rechecks every quarter
            // second until both are at most 500.
            while (_playerPosX > 500 || _playerPosZ > 500)
            {
                _playerPosX = Mathf.RoundToInt(GameHandler.instance.playerLiving.transform.position.x) - GameHandler.instance.currentWorldGenerator.minX;
                _playerPosZ = Mathf.RoundToInt(GameHandler.instance.playerLiving.transform.position.z) - GameHandler.instance.currentWorldGenerator.minZ;
                yield return new WaitForSeconds(0.25f);
            }

            var worldX = GameHandler.instance.currentWorldGenerator.maxX - GameHandler.instance.currentWorldGenerator.minX;
            var worldZ = GameHandler.instance.currentWorldGenerator.maxZ - GameHandler.instance.currentWorldGenerator.minZ;

            // Place of the player across the world span, 0 at the minimum edge and 1 at the
            // maximum.
            var posXRatio = _playerPosX / (float)worldX;
            var posZRatio = _playerPosZ / (float)worldZ;

            // Shorter side over longer, capped at 1: with worldX 200 and worldZ 100 the X ratio is
            // 0.5 and the Z ratio 1.
            var imgScaleRatioX = Mathf.Min(worldZ / (float)worldX, 1f);
            var imgScaleRatioZ = Mathf.Min(worldX / (float)worldZ, 1f);

            // Tile-scaled pixel position: offset 20 at resolution 8 gives 20 / 4 × 8 = 40.
            var _x = Mathf.RoundToInt((_playerPosX / 4f) * resolution);
            var _y = Mathf.RoundToInt((_playerPosZ / 4f) * resolution);

            // The cast truncates, so a radius of 2.5 at resolution 8 gives 20 pixels.
            var revealRad = (int)(GameHandler.instance.playerLiving.mapRevealRadius * resolution);

            // Black in the reveal texture is the fully seen state that the compose loop below
            // tests for.
            Util.DrawCircle(_revealTex, Color.black, _x, _y, revealRad);

            if (Input.GetKey(KeyCode.T))
            {
                RevealMap();
            }

            var mapOpened = quickInventory._isOpen;


            _revealTex.Apply();

            // Gives up one frame between the reveal update and the compose pass.
            yield return null;

            // Writes go to the texture the image currently shows.
            _finalTex = minimapImg.sprite.texture;

            // Yields on every fourth row, starting at row 0, so a 240-row texture is composed over
            // 60 frames.
            for (int y = 0; y < _finalTex.height; y++)
            {
                if (y % 4 == 0) { yield return null; } //To prevent lag spikes :D

                for (int x = 0; x < _finalTex.width; x++)
                {
                    // Exact Color comparison here, while CreateMinimap compares through
                    // Util.ColorsEqual.
                    if (_revealTex.GetPixel(x, y) == Color.black)
                    {
                        _finalTex.SetPixel(x, y, _minimapTex.GetPixel(x, y));
                    }
                    else if (_revealTex.GetPixel(x, y) == Color.green)
                    {
                        // Multiplying a Color scales alpha too, so revealed-but-unvisited pixels
                        // show at half brightness and half opacity.
                        _finalTex.SetPixel(x, y, _minimapTex.GetPixel(x, y) * 0.5f);
                    }
                    else
                    {
                        _finalTex.SetPixel(x, y, Color.clear);
                    }
                }
            }

            _finalTex.Apply();

            // Building a new sprite each pass lets the image pick up the rewritten texture; the
            // last one is destroyed.
            Destroy(minimapImg.sprite);
            // The rect uses _minimapTex's size, which equals _finalTex's since CreateMinimap
            // builds both at the same size.
            minimapImg.sprite = Sprite.Create(_finalTex, new Rect(0.0f, 0.0f, _minimapTex.width, _minimapTex.height), new Vector2(0.5f, 0.5f));

            // Marker placement on a fixed 160-unit square. With posXRatio 0.25, posZRatio 0.5,
            // zero offset and square world: x = −80 + 160 = 80, y = 40, and the marker lands at
            // (40, 160 − 80) = (40, 80).
            float worldSizeX = 160f;
            float worldSizeZ = 160f;
            Vector2 playerOffsetRotated = new Vector2(-posZRatio * worldSizeX + worldSizeX + playerOffset.x, posXRatio * worldSizeZ + playerOffset.y);
            playerOffsetRotated.x *= imgScaleRatioX;
            playerOffsetRotated.y *= imgScaleRatioZ;
            playerPos.GetComponent<RectTransform>().anchoredPosition = new Vector2(playerOffsetRotated.y, worldSizeZ - playerOffsetRotated.x);
        }
    }

    /// <summary>
    /// Turns every pixel not already black green, so visited areas keep full colour and the rest
    /// becomes dimmed but visible.
    /// </summary>
    public void RevealMap()
    {
        var px = _revealTex.GetPixels();
        for (int x = 0; x < px.Length; x++)
        {
            if (px[x] != Color.black)
            {
                px[x] = Color.green;
            }
        }
        _revealTex.SetPixels(px);
        _revealTex.Apply();
    }

    [ContextMenu("CreateMini")]
    public void CreateMinimap()
    {
        gameObject.SetActive(true);
        _world = GameHandler.instance.currentWorldGenerator.GetWorld();

        var xSize = _world.GetLength(0);
        var zSize = _world.GetLength(1);

        // Width comes from grid dimension 0 (x) and height from dimension 1 (z).
        _minimapTex = new Texture2D(xSize * resolution, zSize * resolution);
        _revealTex = new Texture2D(xSize * resolution, zSize * resolution);
        _finalTex = new Texture2D(xSize * resolution, zSize * resolution);

        // Clears every tile square of all three textures before colouring.
        for (int x = 0; x < xSize; x++)
        {
            for (int z = 0; z < zSize; z++)
            {
                SetColor(x * resolution, z * resolution, Color.clear, _minimapTex);
                SetColor(x * resolution, z * resolution, Color.clear, _revealTex);
                SetColor(x * resolution, z * resolution, Color.clear, _finalTex);
            }
        }

        var white = Color.white;
        var grey = Color.grey;
        var clear = Color.clear;
        var red = Color.red;
        var yellow = Color.yellow;
        var blue = Color.blue;

        for (int x = 0; x < xSize; x++)
        {
            for (int z = 0; z < zSize; z++)
            {
                if (_world[x, z].Item2 != null)
                {
                    Color c = GameHandler.instance.currentWorldGenerator.generationDetails.GetRoomType(_world[x, z].Item2.type).minimapColor;
                    SetColor(x * resolution, z * resolution, c, _minimapTex);
                }
                else
                {
                    switch (_world[x, z].Item1.tileId)
                    {
                        case "empty":
                        case "blocked":
                            break;
                        default:
                            SetColor(x * resolution, z * resolution, Color.grey, _minimapTex);
                            break;
                    }
                }
            }
        }

        // Outline pass; the loop variable x walks rows and z walks columns, skipping the border so
        // every neighbour lookup stays in range. A blue pixel with grey in the previous column or
        // row turns black. Red or yellow touching grey on any side turns black. A clear pixel next
        // to anything neither clear nor black turns black.
        for (int x = 1; x < zSize * resolution - 1; x++)
        {
            for (int z = 1; z < xSize * resolution - 1; z++)
            {
                Color me = _minimapTex.GetPixel(z, x);
                Color l = _minimapTex.GetPixel(z - 1, x);
                Color u = _minimapTex.GetPixel(z, x - 1);
                Color r = _minimapTex.GetPixel(z + 1, x);
                Color d = _minimapTex.GetPixel(z, x + 1);

                if (Util.ColorsEqual(me, blue))
                {
                    if (Util.ColorsEqual(l, grey) || Util.ColorsEqual(u, grey))
                    {
                        _minimapTex.SetPixel(z, x, Color.black);
                    }
                }
                if (Util.ColorsEqual(me, red) || Util.ColorsEqual(me, yellow))
                {
                    if (Util.ColorsEqual(l, grey) || Util.ColorsEqual(u, grey) || Util.ColorsEqual(r, grey) || Util.ColorsEqual(d, grey))
                    {
                        _minimapTex.SetPixel(z, x, Color.black);
                    }
                }

                if (Util.ColorsEqual(me, Color.clear))
                {
                    if ((!Util.ColorsEqual(l, Color.clear) && !Util.ColorsEqual(l, Color.black)) || (!Util.ColorsEqual(u, Color.clear) && !Util.ColorsEqual(u, Color.black)))
                    {
                        _minimapTex.SetPixel(z, x, Color.black);
                    }
                }

                if (Util.ColorsEqual(me, Color.clear))
                {
                    if ((!Util.ColorsEqual(r, Color.clear) && !Util.ColorsEqual(r, Color.black)) || (!Util.ColorsEqual(d, Color.clear) && !Util.ColorsEqual(d, Color.black)))
                    {
                        _minimapTex.SetPixel(z, x, Color.black);
                    }
                }
            }
        }

        // White, blue and grey all end as grey, compared with ==.
        for (int x = 0; x < zSize * resolution; x++)
        {
            for (int z = 0; z < xSize * resolution; z++)
            {
                Color c = _minimapTex.GetPixel(z, x);
                if (c == white || c == blue || c == grey)
                {
                    _minimapTex.SetPixel(z, x, grey);
                }
            }
        }

        // Point filtering keeps each tile square sharp when the image is scaled.
        _minimapTex.filterMode = FilterMode.Point;
        _minimapTex.Apply();

        _revealTex.filterMode = FilterMode.Point;
        _revealTex.Apply();

        _finalTex.filterMode = FilterMode.Point;
        _finalTex.Apply();

        // 100 pixels per unit, with an extrude of 1.
        Sprite s = Sprite.Create(_finalTex, new Rect(0.0f, 0.0f, _finalTex.width, _finalTex.height), new Vector2(0.5f, 0.5f), 100, 1);
        minimapImg.sprite = s;

        gameObject.SetActive(true);

        StartCoroutine(UpdateMap());

        // Owning the DUNGEON_MAP upgrade shows the whole map, dimmed, from the start.
        if (GameHandler.instance.GetUpgradeAmount(ITEM_UPGRADES.DUNGEON_MAP) > 0)
        {
            RevealMap();
        }
    }

    /// <summary>
    /// Fills a resolution-sized square whose corner is (_x, _y); callers pass tile index times
    /// resolution.
    /// </summary>
    private void SetColor(int _x, int _y, Color _c, Texture2D _tex)
    {
        for (int x = 0; x < resolution; x++)
        {
            for (int y = 0; y < resolution; y++)
            {
                _tex.SetPixel(_x + x, _y + y, _c);
            }
        }
    }

    /// <summary>
    /// The update coroutine lives only while the object is enabled.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateMap());
    }
}
