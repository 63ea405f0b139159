// Stand-in for the Unity engine: events (UnityEngine.Events). Runtime listeners only; there are no
// serialized (persistent) listeners here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Instantiate copies this list, so listeners the host adds to a prefab template reach its
        // clones (they stand in for listeners set up in the editor).
        private List<Delegate> _listeners;

        internal List<Delegate> Listeners
        {
            get
            {
                if (_listeners == null)
                {
                    _listeners = new List<Delegate>();
                }
                return _listeners;
            }
        }

        internal void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                Listeners.Add(call);
            }
        }

        internal void RemoveDelegate(Delegate call)
        {
            Listeners.RemoveAll(d => d.Equals(call));
        }

        // A snapshot, so a listener may add or remove listeners while the event runs.
        internal Delegate[] Snapshot()
        {
            return _listeners == null ? Array.Empty<Delegate>() : _listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
