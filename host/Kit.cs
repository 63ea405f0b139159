// The start: small helpers the scene builders use to write one object per line, as a scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Kit
{
    /// <summary>A new object under parent (or at the root) at a local position, with tag and layer.</summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3? pos = null, string tag = null, string layer = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        if (pos.HasValue)
        {
            go.transform.localPosition = pos.Value;
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        if (layer != null)
        {
            go.layer = LayerMask.NameToLayer(layer);
        }
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, Vector3? pos = null, string tag = null, string layer = null)
    {
        return Obj(name, parent != null ? parent.transform : null, pos, tag, layer);
    }

    /// <summary>Adds T with Unity's serialized defaults (empty arrays, lists and strings), then lets init set fields.</summary>
    public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
    {
        T c = typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
        SerializedDefaults(c, 0);
        init?.Invoke(c);
        return c;
    }

    /// <summary>The component on go, added when missing.</summary>
    public static T Get<T>(GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        return c != null ? c : Add<T>(go);
    }

    /// <summary>A collider box: size and center, trigger or solid.</summary>
    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3? center = null)
    {
        return Add<BoxCollider>(go, b =>
        {
            b.size = size;
            b.isTrigger = trigger;
            if (center.HasValue)
            {
                b.center = center.Value;
            }
        });
    }

    public static Rigidbody Body(GameObject go, bool kinematic = false, bool gravity = true)
    {
        return Add<Rigidbody>(go, r =>
        {
            r.isKinematic = kinematic;
            r.useGravity = gravity;
        });
    }

    /// <summary>Blank placeholder art: an empty mesh filter and renderer.</summary>
    public static MeshFilter Art(GameObject go, Mesh mesh = null)
    {
        var mf = Add<MeshFilter>(go, m => m.sharedMesh = mesh);
        Add<MeshRenderer>(go);
        return mf;
    }

    static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    static readonly Dictionary<string, Mesh> _meshes = new Dictionary<string, Mesh>();
    static readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    static readonly Dictionary<string, PhysicMaterial> _physMats = new Dictionary<string, PhysicMaterial>();

    /// <summary>Forget the cached assets (a new engine run).</summary>
    public static void ClearAssets()
    {
        _sprites.Clear();
        _meshes.Clear();
        _clips.Clear();
        _physMats.Clear();
    }

    /// <summary>A named placeholder sprite over a small opaque texture (ItemCreator reads its pixels).</summary>
    public static Sprite Sprite(string name, int size = 8)
    {
        Sprite s;
        if (_sprites.TryGetValue(name, out s))
        {
            return s;
        }
        var tex = new Texture2D(size, size);
        tex.name = name;
        var px = new Color[size * size];
        for (int i = 0; i < px.Length; i++)
        {
            px[i] = Color.white;
        }
        tex.SetPixels(px);
        tex.Apply();
        s = UnityEngine.Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        s.name = name;
        _sprites[name] = s;
        return s;
    }

    /// <summary>A named placeholder mesh: a unit cube standing on y = 0 (so a MeshCollider made from it can be hit from above), matched by reference.</summary>
    public static Mesh Mesh(string name)
    {
        Mesh m;
        if (_meshes.TryGetValue(name, out m))
        {
            return m;
        }
        m = new Mesh();
        m.name = name;
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            v[i] = new Vector3((i & 1) - 0.5f, (i >> 1) & 1, ((i >> 2) & 1) - 0.5f);
        }
        m.vertices = v;
        m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        _meshes[name] = m;
        return m;
    }

    /// <summary>A named flat rectangle mesh (x by z) at height y: grounds and ceilings.</summary>
    public static Mesh FlatMesh(string name, float x, float z, float y = 0)
    {
        Mesh m;
        if (_meshes.TryGetValue(name, out m))
        {
            return m;
        }
        m = new Mesh();
        m.name = name;
        m.vertices = new[] { new Vector3(-x / 2, y, -z / 2), new Vector3(x / 2, y, -z / 2), new Vector3(x / 2, y, z / 2), new Vector3(-x / 2, y, z / 2) };
        m.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        _meshes[name] = m;
        return m;
    }

    /// <summary>A named upright rectangle mesh (width x height, facing z): walls.</summary>
    public static Mesh WallMesh(string name, float width, float height)
    {
        Mesh m;
        if (_meshes.TryGetValue(name, out m))
        {
            return m;
        }
        m = new Mesh();
        m.name = name;
        m.vertices = new[] { new Vector3(-width / 2, 0, 0), new Vector3(width / 2, 0, 0), new Vector3(width / 2, height, 0), new Vector3(-width / 2, height, 0) };
        m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        _meshes[name] = m;
        return m;
    }

    public static AudioClip Clip(string name)
    {
        AudioClip c;
        if (_clips.TryGetValue(name, out c))
        {
            return c;
        }
        c = AudioClip.Create(name, 4410, 1, 44100, false);
        _clips[name] = c;
        return c;
    }

    public static PhysicMaterial PhysMat(string name)
    {
        PhysicMaterial p;
        if (_physMats.TryGetValue(name, out p))
        {
            return p;
        }
        p = new PhysicMaterial(name);
        _physMats[name] = p;
        return p;
    }

    /// <summary>
    /// Unity's serializer never leaves a serialized array, list, string or [Serializable] class
    /// field null; a scene file gives them empty values. This does the same for fields still null.
    /// </summary>
    public static void SerializedDefaults(object o, int depth)
    {
        if (o == null || depth > 6)
        {
            return;
        }
        for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(Component); t = t.BaseType)
        {
            if (t.Assembly == typeof(GameObject).Assembly && !(o is MonoBehaviour) && depth == 0)
            {
                break; // engine components: their own defaults
            }
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                {
                    continue;
                }
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                {
                    continue;
                }
                if (f.GetValue(o) != null)
                {
                    if (IsSerializableClass(f.FieldType))
                    {
                        SerializedDefaults(f.GetValue(o), depth + 1);
                    }
                    continue;
                }
                var v = DefaultFor(f.FieldType, depth);
                if (v != null)
                {
                    f.SetValue(o, v);
                }
            }
        }
    }

    static bool IsSerializableClass(Type ft)
    {
        return ft.IsClass && !ft.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft != typeof(string)
            && !ft.IsArray && !ft.IsGenericType && !typeof(Delegate).IsAssignableFrom(ft)
            && (ft.IsDefined(typeof(SerializableAttribute), false) || ft.Namespace == "UnityEngine.Events") && ft.GetConstructor(Type.EmptyTypes) != null
            && (ft.Assembly != typeof(GameObject).Assembly || ft.Namespace == "UnityEngine.Events");
    }

    static object DefaultFor(Type ft, int depth)
    {
        if (ft == typeof(string))
        {
            return "";
        }
        if (ft.IsArray && ft.GetArrayRank() == 1)
        {
            return Array.CreateInstance(ft.GetElementType(), 0);
        }
        if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(ft);
        }
        if (IsSerializableClass(ft))
        {
            var v = Activator.CreateInstance(ft);
            SerializedDefaults(v, depth + 1);
            return v;
        }
        return null;
    }

    /// <summary>Every object named name in the scene (active or not).</summary>
    public static GameObject FindAny(string name)
    {
        foreach (var go in Engine.SceneObjects)
        {
            if (go != null && go.name == name)
            {
                return go;
            }
        }
        return null;
    }
}
