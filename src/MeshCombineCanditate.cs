/*
 * Tags an object for MeshCombine with a category that decides which merge pass collects it.
 */
using UnityEngine;

public class MeshCombineCanditate : MonoBehaviour
{
    public enum TYPE
    {
        DECO, GROUND_CEILING_NOSHADOW, WALLS_SHADOW, WOOD_SHADOW
    }

    public TYPE type;
}
