/*
 * Moves the main texture offset of this renderer's material every frame. When _bobbing is set the
 * offset swings back and forth along sine waves; otherwise it scrolls steadily at a constant
 * speed.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public bool _bobbing = true;
    public float bobbingScale = 1f;
    [Header("Configuration")]
    public float waterSpeedX;
    public float waterSpeedY;

    Material _mat;
    Vector2 _offset;

    void Start()
    {
        _mat = GetComponent<Renderer>().material;
        _offset = new Vector2(0f, 0f);
    }

    void Update()
    {
        if (_bobbing)
        {
            // Each axis swings within ±bobbingScale, with a period of 2π divided by that axis's
            // speed, in seconds.
            _offset.x = Mathf.Sin(Time.time * waterSpeedX) * bobbingScale;
            _offset.y = Mathf.Sin(Time.time * waterSpeedY) * bobbingScale;
        }
        else
        {
            // The offset grows linearly with time; for example, speed 0.1 gives an offset of 1
            // after 10 s.
            _offset.x = Time.time * waterSpeedX;
            _offset.y = Time.time * waterSpeedY;
        }
        _mat.SetTextureOffset("_MainTex", _offset);
    }
}
