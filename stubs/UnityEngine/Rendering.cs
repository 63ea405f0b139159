// Stand-in for the Unity engine: textures, sprites, meshes, cameras, renderers and materials
// (UnityEngine), Matrix4x4, and the UnityEngine.Rendering enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's textures, sprites, meshes, materials, renderers and cameras as in-memory
    /// data. Textures keep quantized pixels, meshes keep vertex and index arrays and derive their
    /// bounds and normals from them, and materials keep properties by name. Renderer.material and
    /// Renderer.materials hand out copies owned by one renderer. Matrix4x4 supplies the transform
    /// math that CombineMeshes applies to vertices and normals. Camera builds rays from its
    /// transform, its field of view or orthographic size, and the size of its target.
    /// </summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGBAHalf = 17,
        RGBAFloat = 20
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public int width { get { return _width; } }
        public int height { get { return _height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    // Keeps its pixels in memory, row by row from the bottom row, as Unity reads them back.
    public class Texture2D : Texture
    {
        // A new 8-bit texture reads back as 205/255 in every channel until written.
        private const float InitialValue = 205f / 255f;

        private Color[] _pixels;
        private readonly TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = Math.Max(1, width);
            _height = Math.Max(1, height);
            _format = textureFormat;
            _pixels = new Color[_width * _height];
            Color initial = Store(new Color(InitialValue, InitialValue, InitialValue, InitialValue));
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = initial;
            }
        }

        public TextureFormat format { get { return _format; } }

        public Color GetPixel(int x, int y)
        {
            return _pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            _pixels[Index(x, y)] = Store(color);
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[_pixels.Length];
            for (int i = 0; i < _pixels.Length; i++)
            {
                result[i] = _pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
            {
                throw new ArgumentException("SetPixels: array size does not match the texture");
            }
            for (int i = 0; i < colors.Length; i++)
            {
                _pixels[i] = Store(colors[i]);
            }
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>
        /// Apply does nothing here, and the texture stays readable even when makeNoLongerReadable
        /// is true. In Unity, Apply uploads changes to the GPU, and after makeNoLongerReadable the
        /// texture can no longer be read back with GetPixel or GetPixels.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        // Out-of-range coordinates repeat or clamp by wrapMode, as Unity does.
        private int Index(int x, int y)
        {
            return Wrap(y, _height) * _width + Wrap(x, _width);
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Math.Min(Math.Max(v, 0), size - 1);
            }
            int m = v % size;
            return m < 0 ? m + size : m;
        }

        // 8-bit formats keep bytes; float formats keep the value.
        private Color Store(Color c)
        {
            switch (_format)
            {
                case TextureFormat.RGBAFloat:
                // RGBAHalf keeps the full float here. Unity stores 16-bit half floats, so values
                // read back from Unity lose precision that they keep in this stub.
                case TextureFormat.RGBAHalf:
                    return c;
                case TextureFormat.RGB24:
                    return new Color(Q(c.r), Q(c.g), Q(c.b), 1f);
                case TextureFormat.Alpha8:
                    return new Color(1f, 1f, 1f, Q(c.a));
                default:
                    return new Color(Q(c.r), Q(c.g), Q(c.b), Q(c.a));
            }
        }

        private static float Q(float v)
        {
            return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;
        private float _pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0)
        {
            Sprite s = new Sprite();
            s._texture = texture;
            s._rect = rect;
            // Unity gives the pivot in pixels from the rect's corner.
            s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s._pixelsPerUnit = pixelsPerUnit;
            return s;
        }

        public Texture2D texture { get { return _texture; } }
        public Rect rect { get { return _rect; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }
    }

    // Minimal 4x4 matrix, column vectors (m[row][col]), as Unity's.
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public float this[int row, int col]
        {
            get
            {
                switch (row * 4 + col)
                {
                    case 0: return m00;
                    case 1: return m01;
                    case 2: return m02;
                    case 3: return m03;
                    case 4: return m10;
                    case 5: return m11;
                    case 6: return m12;
                    case 7: return m13;
                    case 8: return m20;
                    case 9: return m21;
                    case 10: return m22;
                    case 11: return m23;
                    case 12: return m30;
                    case 13: return m31;
                    case 14: return m32;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index");
                }
            }
            set
            {
                switch (row * 4 + col)
                {
                    case 0: m00 = value; break;
                    case 1: m01 = value; break;
                    case 2: m02 = value; break;
                    case 3: m03 = value; break;
                    case 4: m10 = value; break;
                    case 5: m11 = value; break;
                    case 6: m12 = value; break;
                    case 7: m13 = value; break;
                    case 8: m20 = value; break;
                    case 9: m21 = value; break;
                    case 10: m22 = value; break;
                    case 11: m23 = value; break;
                    case 12: m30 = value; break;
                    case 13: m31 = value; break;
                    case 14: m32 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index");
                }
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            float xx = x * x, yy = y * y, zz = z * z;
            float xy = x * y, xz = x * z, yz = y * z;
            float wx = w * x, wy = w * y, wz = w * z;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (1f - 2f * (yy + zz)) * s.x;
            m.m10 = (2f * (xy + wz)) * s.x;
            m.m20 = (2f * (xz - wy)) * s.x;
            m.m01 = (2f * (xy - wz)) * s.y;
            m.m11 = (1f - 2f * (xx + zz)) * s.y;
            m.m21 = (2f * (yz + wx)) * s.y;
            m.m02 = (2f * (xz + wy)) * s.z;
            m.m12 = (2f * (yz - wx)) * s.z;
            m.m22 = (1f - 2f * (xx + yy)) * s.z;
            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return r;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 r = MultiplyPoint3x4(p);
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            // When w is 0 the point comes back undivided. Unity divides by w unconditionally, so
            // the same input gives infinities or NaN there.
            return w == 0f || w == 1f ? r : r / w;
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        // General inverse by Gauss-Jordan elimination; zero matrix if singular.
        public Matrix4x4 inverse
        {
            get
            {
                float[,] a = new float[4, 8];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] = this[i, j];
                    }
                    a[i, i + 4] = 1f;
                }
                for (int c = 0; c < 4; c++)
                {
                    int pivot = c;
                    for (int r = c + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
                        {
                            pivot = r;
                        }
                    }
                    if (Math.Abs(a[pivot, c]) < 1e-12f)
                    {
                        return new Matrix4x4();
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        float t = a[c, k];
                        a[c, k] = a[pivot, k];
                        a[pivot, k] = t;
                    }
                    float d = a[c, c];
                    for (int k = 0; k < 8; k++)
                    {
                        a[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c)
                        {
                            continue;
                        }
                        float f = a[r, c];
                        if (f == 0f)
                        {
                            continue;
                        }
                        for (int k = 0; k < 8; k++)
                        {
                            a[r, k] -= f * a[c, k];
                        }
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        m[i, j] = a[i, j + 4];
                    }
                }
                return m;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    // Keeps vertices, per-vertex data and triangles (one index list per sub-mesh).
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };
        private Bounds _bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        // All sub-meshes' indices in a row; setting it leaves one sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in _subMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set
            {
                _subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int vertexCount { get { return _vertices.Length; } }
        public int subMeshCount { get { return _subMeshes.Count; } }

        public Bounds bounds
        {
            get { return _bounds; }
            set { _bounds = value; }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])_subMeshes[submesh].Clone();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _subMeshes = new List<int[]> { new int[0] };
            _bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                _bounds = new Bounds();
                return;
            }
            Vector3 lo = _vertices[0], hi = _vertices[0];
            for (int i = 1; i < _vertices.Length; i++)
            {
                lo = Vector3.Min(lo, _vertices[i]);
                hi = Vector3.Max(hi, _vertices[i]);
            }
            Bounds b = new Bounds();
            b.SetMinMax(lo, hi);
            _bounds = b;
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            foreach (int[] tris in _subMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length)
                    {
                        continue;
                    }
                    Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    n[a] += face;
                    n[b] += face;
                    n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            _normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            bool anyNormals = false, anyUv = false;

            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null)
                {
                    continue;
                }
                int offset = verts.Count;
                Matrix4x4 mat = ci.transform;
                for (int i = 0; i < m._vertices.Length; i++)
                {
                    Vector3 v = m._vertices[i];
                    verts.Add(useMatrices ? mat.MultiplyPoint3x4(v) : v);
                    if (i < m._normals.Length)
                    {
                        Vector3 nv = m._normals[i];
                        norms.Add(useMatrices ? mat.MultiplyVector(nv).normalized : nv);
                        anyNormals = true;
                    }
                    else
                    {
                        norms.Add(Vector3.zero);
                    }
                    if (i < m._uv.Length)
                    {
                        uvs.Add(m._uv[i]);
                        anyUv = true;
                    }
                    else
                    {
                        uvs.Add(Vector2.zero);
                    }
                }
                int subIndex = ci.subMeshIndex;
                int[] src = subIndex >= 0 && subIndex < m._subMeshes.Count ? m._subMeshes[subIndex] : new int[0];
                int[] shifted = new int[src.Length];
                for (int i = 0; i < src.Length; i++)
                {
                    shifted[i] = src[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(shifted);
                }
                else
                {
                    subs.Add(shifted);
                }
            }

            _vertices = verts.ToArray();
            _normals = anyNormals ? norms.ToArray() : new Vector3[0];
            _uv = anyUv ? uvs.ToArray() : new Vector2[0];
            if (mergeSubMeshes)
            {
                _subMeshes = new List<int[]> { merged.ToArray() };
            }
            else
            {
                _subMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
            }
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        private Mesh _mesh;

        public Mesh sharedMesh
        {
            get { return _mesh; }
            set { _mesh = value; }
        }

        // Unity hands out a per-filter copy here; this stand-in keeps the one instance.
        public Mesh mesh
        {
            get
            {
                if (_mesh == null)
                {
                    _mesh = new Mesh();
                }
                return _mesh;
            }
            set { _mesh = value; }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        // Any name is found; the same name gives the same shader.
        public static Shader Find(string name)
        {
            Shader s;
            if (!_found.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                _found[name] = s;
            }
            return s;
        }
    }

    // Properties are stored by name; nothing is drawn.
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        // The renderer whose .material made this copy (Renderer.material hands out one per renderer).
        internal Renderer instanceOwner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null)
            {
                name = "";
                return;
            }
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, Color> kv in source._colors) _colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, float> kv in source._floats) _floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, int> kv in source._ints) _ints[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Vector4> kv in source._vectors) _vectors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Texture> kv in source._textures) _textures[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Vector2> kv in source._offsets) _offsets[kv.Key] = kv.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }

        public Color GetColor(string name)
        {
            Color c;
            if (_colors.TryGetValue(name, out c))
            {
                return c;
            }
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name)
        {
            float f;
            return _floats.TryGetValue(name, out f) ? f : 0f;
        }

        public void SetInt(string name, int value) { _ints[name] = value; }

        public int GetInt(string name)
        {
            int i;
            return _ints.TryGetValue(name, out i) ? i : 0;
        }

        public void SetVector(string name, Vector4 value) { _vectors[name] = value; }

        public Vector4 GetVector(string name)
        {
            Vector4 v;
            return _vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value) { _textures[name] = value; }

        public Texture GetTexture(string name)
        {
            Texture t;
            return _textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTextureOffset(string name, Vector2 value) { _offsets[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return _offsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }

        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }

        public bool HasProperty(string name)
        {
            // Only names that have been set count here, and texture offsets are not checked. Unity
            // asks the shader, so a fresh material here answers false for "_Color" even though its
            // color getter returns white.
            return _colors.ContainsKey(name) || _floats.ContainsKey(name) || _ints.ContainsKey(name)
                || _vectors.ContainsKey(name) || _textures.ContainsKey(name);
        }
    }

    // Plain: state stored, nothing drawn. Arrays are replaced, never written in place, so a
    // clone that shares one with its original cannot change the original.
    public class Renderer : Component
    {
        [SerializeField]
        private Material[] _sharedMaterials = new Material[0];

        public bool enabled { get; set; } = true;

        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        /// <summary>
        /// This is true here even with no camera in the scene. In Unity it is true only while some
        /// camera renders the object.
        /// </summary>
        public bool isVisible { get { return true; } }

        public Material sharedMaterial
        {
            get { return _sharedMaterials != null && _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return _sharedMaterials == null ? new Material[0] : (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // First read makes a copy that belongs to this renderer (a default one if none is set).
        public Material material
        {
            get
            {
                Material current = sharedMaterial;
                Material own = OwnCopy(current);
                if (!ReferenceEquals(own, current))
                {
                    SetFirst(own);
                }
                return own;
            }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = sharedMaterials;
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = OwnCopy(result[i]);
                }
                _sharedMaterials = (Material[])result.Clone();
                return result;
            }
            set { sharedMaterials = value; }
        }

        // World-space box around the MeshFilter's mesh bounds, else a point at the position.
        public Bounds bounds
        {
            // Any renderer without a MeshFilter, such as a SpriteRenderer or LineRenderer, gets a
            // zero-size box at its position. Unity bounds the sprite or line for those renderers.
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mf.sharedMesh.bounds;
                Vector3 lo = local.min, hi = local.max;
                Bounds world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        private void SetFirst(Material m)
        {
            Material[] next = _sharedMaterials == null || _sharedMaterials.Length == 0
                ? new Material[1]
                : (Material[])_sharedMaterials.Clone();
            next[0] = m;
            _sharedMaterials = next;
        }

        private Material OwnCopy(Material m)
        {
            if (m != null && ReferenceEquals(m.instanceOwner, this))
            {
                return m;
            }
            Material copy = m != null ? new Material(m) : new Material((Shader)null);
            copy.name = m != null ? m.name + " (Instance)" : "Default-Material (Instance)";
            copy.instanceOwner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        // Replaced on every change, never written in place (see Renderer).
        [SerializeField]
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set
            {
                Vector3[] next = new Vector3[Math.Max(0, value)];
                Array.Copy(_positions, next, Math.Min(_positions.Length, next.Length));
                _positions = next;
            }
        }

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public bool useWorldSpace { get; set; } = true;

        // Out-of-range indices are ignored, as Unity does (it logs an error).
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                return;
            }
            Vector3[] next = (Vector3[])_positions.Clone();
            next[index] = position;
            _positions = next;
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
        }

        public void SetPositions(Vector3[] positions)
        {
            Vector3[] next = (Vector3[])_positions.Clone();
            Array.Copy(positions, next, Math.Min(positions.Length, next.Length));
            _positions = next;
        }
    }

    public class Camera : Behaviour
    {
        [SerializeField]
        private float _fieldOfView = 60f;
        [SerializeField]
        private bool _orthographic;
        [SerializeField]
        private float _orthographicSize = 5f;
        [SerializeField]
        private float _nearClipPlane = 0.3f;
        [SerializeField]
        private RenderTexture _targetTexture;
        [SerializeField]
        private float _aspect = -1f;

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return _nearClipPlane; }
            set { _nearClipPlane = value; }
        }

        public float farClipPlane { get; set; } = 1000f;

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        // Screen space is the target texture when there is one, else the screen.
        public int pixelWidth { get { return _targetTexture != null ? _targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return _targetTexture != null ? _targetTexture.height : Screen.height; } }

        // Width over height of the pixel area unless set.
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }

        // Ray from the near plane through the pixel (x, y); z of the input is ignored.
        public Ray ScreenPointToRay(Vector3 position)
        {
            // There is no viewport rect, so x and y span the whole target texture or screen.
            // Unity's pixelWidth, pixelHeight and this ray follow the camera's rect.
            float nx = 2f * position.x / pixelWidth - 1f;
            float ny = 2f * position.y / pixelHeight - 1f;
            Quaternion rot = transform.rotation;
            Vector3 camPos = transform.position;
            if (_orthographic)
            {
                float halfH = _orthographicSize;
                float halfW = halfH * aspect;
                Vector3 local = new Vector3(nx * halfW, ny * halfH, _nearClipPlane);
                return new Ray(camPos + rot * local, rot * Vector3.forward);
            }
            float tanHalf = (float)Math.Tan(_fieldOfView * 0.5f * Math.PI / 180.0);
            Vector3 dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
            return new Ray(camPos + rot * (dir * _nearClipPlane), rot * dir);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
