using UnityEngine;

/// <summary>
/// Measures the velocity of its transform from its movement between physics steps.
/// </summary>
public class Velocity : MonoBehaviour
{
    public Vector3 velocity;

    private Vector3 _lastPos;
    private float _ignoreTimer;

    void OnEnable()
    {
        _lastPos = transform.position;
        velocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        Vector3 _pos = transform.position;
        if (_ignoreTimer > 0f)
        {
            _ignoreTimer -= Time.deltaTime;
            velocity = Vector3.zero;
        }
        else if (Time.deltaTime > 0f)
        {
            velocity = (_pos - _lastPos) / Time.deltaTime;
        }
        _lastPos = _pos;
    }

    /// <summary>
    /// Reports zero for the given seconds, so a jump of the object (e.g. put into a hand) does
    /// not count as a fast movement.
    /// </summary>
    public void IgnoreVelocity(float seconds)
    {
        _ignoreTimer = seconds;
        velocity = Vector3.zero;
    }
}
