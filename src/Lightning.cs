using System.Collections;
using UnityEngine;

/// <summary>
/// A short zap effect: a jagged line between two points on the object's LineRenderer, shown for a
/// moment and then hidden. The object is pooled and reused.
/// </summary>
public class Lightning : MonoBehaviour
{
    private const int _segments = 8;
    private const float _jitter = 0.08f;
    private const float _showTime = 0.15f;

    private LineRenderer _line;

    public void DoZapBetween(Vector3 from, Vector3 to)
    {
        if (_line == null)
        {
            _line = GetComponent<LineRenderer>();
        }
        transform.position = from;
        if (_line == null)
        {
            return;
        }

        _line.positionCount = _segments + 1;
        for (int i = 0; i <= _segments; i++)
        {
            Vector3 _point = Vector3.Lerp(from, to, i / (float)_segments);
            // The ends stay on the two points; the points between are jittered.
            if (i > 0 && i < _segments)
            {
                _point += Random.insideUnitSphere * _jitter;
            }
            _line.SetPosition(i, _point);
        }
        _line.enabled = true;

        StopAllCoroutines();
        StartCoroutine(HideAfter(_showTime));
    }

    private IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _line.enabled = false;
    }
}
