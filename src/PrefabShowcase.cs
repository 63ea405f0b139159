using UnityEngine;

/// <summary>
/// Makes the preview picture of an object for the editor's buttons. Nothing is rendered here, so
/// the picture is a blank texture.
/// </summary>
public class PrefabShowcase : MonoBehaviour
{
    private const int _textureSize = 128;

    public Texture ShowcaseObject(GameObject obj)
    {
        Texture2D _texture = new Texture2D(_textureSize, _textureSize);
        _texture.Apply();
        return _texture;
    }
}
