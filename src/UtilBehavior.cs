using System.Collections;
using UnityEngine;

/// <summary>
/// Behaviour with pop-up and shrink coroutines for panels that scale in and out.
/// </summary>
public class UtilBehavior : MonoBehaviour
{
    // Each new PopUp or Shrink takes over; an older one still running stops at its next step.
    private int _scaleRoutineId;

    /// <summary>
    /// Scales localScale up to full size (one) at speed units per second.
    /// </summary>
    public IEnumerator PopUp(float speed)
    {
        return ScaleTo(Vector3.one, speed);
    }

    /// <summary>
    /// Scales localScale down to exactly zero at speed units per second.
    /// </summary>
    public IEnumerator Shrink(float speed)
    {
        return ScaleTo(Vector3.zero, speed);
    }

    private IEnumerator ScaleTo(Vector3 target, float speed)
    {
        int _id = ++_scaleRoutineId;
        while (_id == _scaleRoutineId && transform.localScale != target)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, target, speed * Time.deltaTime);
            yield return null;
        }
        if (_id == _scaleRoutineId)
        {
            transform.localScale = target;
        }
    }
}
