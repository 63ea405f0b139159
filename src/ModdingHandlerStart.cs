using UnityEngine;

/// <summary>
/// Start of the room editor: holds the floor whose look (generator and materials) the editor
/// opens with.
/// </summary>
public class ModdingHandlerStart : MonoBehaviour
{
    public static CURRENT_FLOOR initFloor = CURRENT_FLOOR.OVERGROWN_DUNGEON_I;
}
