/*
 * Marked obsolete; holds two size integers and an array of serializable boolean-array rows.
 */
using UnityEngine;

[System.Obsolete]
public class MinimapInfo : MonoBehaviour
{
    [System.Serializable]
    public class PixelLine {
        public bool[] lines;
    }


    public int sizeX;
    public int sizeY;
    public MinimapInfo.PixelLine[] minimapRepresentation;
}
