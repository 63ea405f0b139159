// Stand-in for SteamVR's interaction system: the velocity estimator (Valve.VR.InteractionSystem).
using System;
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    /// <summary>
    /// Once started, estimates its transform's velocity as the average over the last few frames.
    /// </summary>
    public class VelocityEstimator : MonoBehaviour
    {
        private const int Frames = 5;

        private readonly Vector3[] _samples = new Vector3[Frames];
        // Runtime state: [NonSerialized] so Instantiate does not copy it to a clone.
        [NonSerialized] private int _count;
        [NonSerialized] private int _next;
        [NonSerialized] private bool _estimating;
        [NonSerialized] private Vector3 _lastPosition;

        public void BeginEstimatingVelocity()
        {
            _estimating = true;
            _count = 0;
            _next = 0;
            _lastPosition = transform.position;
        }

        public void FinishEstimatingVelocity()
        {
            _estimating = false;
        }

        public Vector3 GetVelocityEstimate()
        {
            if (_count == 0)
            {
                return Vector3.zero;
            }
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < _count; i++)
            {
                sum += _samples[i];
            }
            return sum / _count;
        }

        private void Update()
        {
            if (!_estimating)
            {
                return;
            }
            float dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return;
            }
            Vector3 position = transform.position;
            _samples[_next] = (position - _lastPosition) / dt;
            _next = (_next + 1) % Frames;
            if (_count < Frames)
            {
                _count++;
            }
            _lastPosition = position;
        }
    }
}
