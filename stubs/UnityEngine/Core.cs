// Stand-in for the Unity engine: the object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform, coroutine yield instructions, LayerMask).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's scene objects in plain memory. A GameObject owns a component list whose first
    /// entry is its Transform; component lookups walk that list and the transforms' child lists,
    /// skipping destroyed entries, and Component forwards each lookup to its GameObject.
    /// Destruction, activation, coroutines and invokes are handed to Engine, which the static finds
    /// also query. Transforms cache world position, rotation and scale, and mark themselves and
    /// their children stale whenever a local or world value is set. A destroyed object compares
    /// equal to null, as in Unity.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Object
    {
        internal bool _destroyed;
        private string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // Unity's null rule: a destroyed object compares equal to null and converts to false.
        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        private static bool Compare(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return a._destroyed;
            }
            if (aNull)
            {
                return b._destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return Compare(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !Compare(a, b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return Compare(this, o);
            }
            return other == null && _destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal object ShallowCopy()
        {
            return MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Engine.FindAll(typeof(T), false))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.FindAll(type, false).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>(4);
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _activeInHierarchy = true;
        internal bool _inScene;
        internal bool _dying;
        internal string _tag = "Untagged";
        internal int _layer;

        /// <summary>True for a template made while Engine.PrefabMode was on (not in the scene).</summary>
        public bool IsPrefab { get; internal set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.RegisterNew(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // A bare object for Instantiate: no transform yet, not registered.
        internal GameObject(bool bare)
        {
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            if (c is Transform t)
            {
                _transform = t;
                _components.Insert(0, t);
            }
            else
            {
                _components.Add(c);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeInHierarchy; }
        }

        /// <summary>
        /// Any string is stored and compared as is, where Unity throws a UnityException when a tag
        /// that is not defined is set or searched for, and reports an error from CompareTag.
        /// </summary>
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int layer
        {
            get { return _layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                _layer = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type need = req.m_Type0;
                if (need != null && !need.IsAbstract && GetComponent(need) == null)
                {
                    AddComponent(need);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            if (c is RectTransform rt)
            {
                if (_transform is RectTransform existing)
                {
                    return existing;
                }
                _transform.ReplaceWith(rt);
                return rt;
            }
            Attach(c);
            if (c is MonoBehaviour mb && _inScene && !Engine.Loading && _activeInHierarchy)
            {
                Engine.Activate(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i] is T t && !_components[i]._destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < _components.Count; i++)
            {
                if (type.IsInstanceOfType(_components[i]) && !_components[i]._destroyed)
                {
                    return _components[i];
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(list, false);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            Collect(results, false);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool recurse, bool includeInactive = true)
        {
            if (!includeInactive && !_activeInHierarchy)
            {
                return;
            }
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i] is T t && !_components[i]._destroyed)
                {
                    list.Add(t);
                }
            }
            if (recurse)
            {
                List<Transform> children = _transform._children;
                for (int i = 0; i < children.Count; i++)
                {
                    children[i]._gameObject.Collect(list, true, includeInactive);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        // The object searched from counts whatever its state (the room editor searches a panel
        // it has just hidden); below it, inactive objects are skipped unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return FindInChildren<T>(includeInactive, true);
        }

        private T FindInChildren<T>(bool includeInactive, bool isRoot)
        {
            if (!includeInactive && !isRoot && !_activeSelf)
            {
                return default(T);
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            List<Transform> children = _transform._children;
            for (int i = 0; i < children.Count; i++)
            {
                T found = children[i]._gameObject.FindInChildren<T>(includeInactive, false);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            Collect(list, true, includeInactive);
            list.RemoveAll(c => !type.IsInstanceOfType(c));
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject._activeInHierarchy)
                {
                    T found = t._gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = _transform; t != null; t = t._parent)
            {
                t._gameObject.Collect(list, false, includeInactive);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Matches whole names only; Unity's GameObject.Find also reads a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            IReadOnlyList<GameObject> all = Engine.SceneObjects;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (g._activeInHierarchy && !g._destroyed && g.name == name)
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            IReadOnlyList<GameObject> all = Engine.SceneObjects;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (g._activeInHierarchy && !g._destroyed && g._tag == tag)
                {
                    return g;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            IReadOnlyList<GameObject> all = Engine.SceneObjects;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (g._activeInHierarchy && !g._destroyed && g._tag == tag)
                {
                    list.Add(g);
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject._transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            _gameObject.GetComponents(results);
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return _gameObject.GetComponentInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Engine.EnabledChanged(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject._activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awakened;
        internal bool _started;
        internal bool _startQueued;
        internal bool _enabledCalled;
        internal List<Coroutine> _coroutines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!_gameObject._activeInHierarchy || !_gameObject._inScene || _destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                Engine.StopCoroutine(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (_coroutines == null || routine == null)
            {
                return;
            }
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._routine == routine)
                {
                    Engine.StopCoroutine(c);
                }
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        // World values, cached; an invalid node has only invalid descendants.
        private bool _worldValid;
        private Vector3 _wPos;
        private Quaternion _wRot;
        private Vector3 _wScale;

        private void Dirty()
        {
            _worldValid = false;
            for (int i = 0; i < _children.Count; i++)
            {
                if (_children[i]._worldValid)
                {
                    _children[i].Dirty();
                }
            }
        }

        private void UpdateWorld()
        {
            if (_worldValid)
            {
                return;
            }
            if (_parent == null)
            {
                _wPos = _localPosition;
                _wRot = _localRotation;
                _wScale = _localScale;
            }
            else
            {
                Transform p = _parent;
                p.UpdateWorld();
                _wRot = p._wRot * _localRotation;
                _wScale = Vector3.Scale(p._wScale, _localScale);
                _wPos = p._wPos + p._wRot * Vector3.Scale(p._wScale, _localPosition);
            }
            _worldValid = true;
        }

        private static Vector3 DivScale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        // Copies the local values and the place in the hierarchy into a RectTransform that takes
        // this transform's place (AddComponent<RectTransform>).
        internal void ReplaceWith(RectTransform rt)
        {
            GameObject go = _gameObject;
            rt._localPosition = _localPosition;
            rt._localRotation = _localRotation;
            rt._localScale = _localScale;
            rt._parent = _parent;
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = rt;
            }
            foreach (Transform c in _children)
            {
                c._parent = rt;
                rt._children.Add(c);
            }
            _children.Clear();
            go._components.Remove(this);
            _destroyed = true;
            go.Attach(rt);
            rt.Dirty();
        }

        internal void CopyLocal(Transform from)
        {
            _localPosition = from._localPosition;
            _localRotation = from._localRotation;
            _localScale = from._localScale;
            Dirty();
        }

        // Links a bare clone under a parent without any side effects.
        internal void LinkBare(Transform parent)
        {
            _parent = parent;
            parent._children.Add(this);
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; Dirty(); }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; Dirty(); }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; Dirty(); }
        }

        public Vector3 position
        {
            get { UpdateWorld(); return _wPos; }
            set
            {
                _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
                Dirty();
            }
        }

        public Quaternion rotation
        {
            get { UpdateWorld(); return _wRot; }
            set
            {
                _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
                Dirty();
            }
        }

        public Vector3 lossyScale
        {
            get { UpdateWorld(); return _wScale; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.TRS(position, rotation, lossyScale); }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            UpdateWorld();
            return _wPos + _wRot * Vector3.Scale(_wScale, p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            UpdateWorld();
            return DivScale(Quaternion.Inverse(_wRot) * (p - _wPos), _wScale);
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        public Vector3 TransformVector(Vector3 v)
        {
            UpdateWorld();
            return _wRot * Vector3.Scale(_wScale, v);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            UpdateWorld();
            return DivScale(Quaternion.Inverse(_wRot) * v, _wScale);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
            {
                return;
            }
            for (Transform t = p; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
            }
            Dirty();
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p == null ? ws : DivScale(ws, p.lossyScale);
            }
            Engine.RefreshActive(_gameObject);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur._children)
                {
                    if (c._gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                cur = next;
            }
            return cur;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A root transform gets 0 here and SetSiblingIndex ignores it, where Unity gives and sets
        /// a root's place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return _parent == null ? 0 : _parent._children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                return;
            }
            List<Transform> list = _parent._children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        // Index based like Unity's: children destroyed during the loop shift the rest.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                yield return _children[i];
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// With no anchors or pivot this is just the local x and y, where Unity measures it from
        /// the anchors to the pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>
        /// Centred on the origin, as Unity gives it for a pivot of (0.5, 0.5) with all anchors
        /// together; no other pivot or anchor setting exists here.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal Coroutine _waitingParent;
        // What it waits for: 0 next frame, 1 scaled seconds, 2 custom instruction, 3 another coroutine.
        internal int _kind;
        internal int _frame;
        internal double _until;
        internal object _wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until - 1e-5; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    public struct LayerMask
    {
        // The one fixed layer table: Unity's built-in layers and every layer name the game uses.
        private static readonly string[] Names = BuildNames();

        /// <summary>
        /// Unity takes layer names from the project's settings; here NameToLayer, LayerToName and
        /// GetMask see only these entries, and any other slot stays null, which LayerToName returns
        /// as an empty string.
        /// </summary>
        private static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            n[8] = "Ground";
            n[9] = "Static";
            n[10] = "Item";
            n[11] = "OnlyStaticAndGround";
            return n;
        }

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m = new LayerMask();
            m.m_Mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0)
                {
                    mask |= 1 << l;
                }
            }
            return mask;
        }
    }
}
