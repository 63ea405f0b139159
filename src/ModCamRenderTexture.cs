using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the camera's render texture matched to the RawImage size.
/// </summary>
public class ModCamRenderTexture : MonoBehaviour
{
    public Camera goalCam;
    private int _w;
    private int _h;

    private RawImage _rawImg;
    // Start is called before the first frame update
    void Start()
    {
        _rawImg = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Zero start values force the texture to be created on the first frame.
        if (_w != Screen.width || _h != Screen.height)
        {
            _w = Screen.width;
            _h = Screen.height;

            // Release frees the old GPU memory and Destroy the old texture object before it is replaced.
            if (goalCam.targetTexture != null)
            {
                goalCam.targetTexture.Release();
                Destroy(goalCam.targetTexture);
            }

            // Sized to the image rect in pixels, not the screen; 24 is the depth buffer bit count.
            goalCam.targetTexture =new RenderTexture(Mathf.RoundToInt(_rawImg.rectTransform.rect.width), Mathf.RoundToInt(_rawImg.rectTransform.rect.height), 24);
            _rawImg.texture = goalCam.targetTexture;
        }
    }
}
