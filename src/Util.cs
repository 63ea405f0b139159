using UnityEngine;

/// <summary>
/// Small helpers used all over the game: chance rolls, random values, tags, colours and meshes.
/// </summary>
public static class Util
{
    /// <summary>
    /// A chance roll: true with the given chance from 0 to 1; 0 or less never passes, 1 or more
    /// always does.
    /// </summary>
    public static bool IsValid(this float chance)
    {
        return Random.Range(0f, 1f) < chance;
    }

    /// <summary>
    /// True for the tags the player's body carries.
    /// </summary>
    public static bool IsPlayerTag(this string tag)
    {
        return tag == "Player" || tag == "PlayerCollisionObject";
    }

    /// <summary>
    /// Compares two colours channel by channel, allowing for the 8-bit rounding of textures.
    /// </summary>
    public static bool ColorsEqual(Color a, Color b)
    {
        const float _tolerance = 0.01f;
        return Mathf.Abs(a.r - b.r) < _tolerance
            && Mathf.Abs(a.g - b.g) < _tolerance
            && Mathf.Abs(a.b - b.b) < _tolerance
            && Mathf.Abs(a.a - b.a) < _tolerance;
    }

    /// <summary>
    /// A random value between min and max that lies outside the range from excludeMin to
    /// excludeMax. An empty exclusion leaves the whole range open.
    /// </summary>
    public static float RandomWithExclusion(float min, float max, float excludeMin, float excludeMax)
    {
        float _low = Mathf.Clamp(excludeMin, min, max);
        float _high = Mathf.Clamp(excludeMax, min, max);
        if (_high <= _low)
        {
            return Random.Range(min, max);
        }
        float _lowerPart = _low - min;
        float _upperPart = max - _high;
        if (_lowerPart + _upperPart <= 0f)
        {
            // The exclusion covers everything; its edge is the only place left.
            return Random.Range(0, 2) == 0 ? _low : _high;
        }
        // Picks a point on the two remaining pieces laid end to end.
        float _r = Random.Range(0f, _lowerPart + _upperPart);
        return _r < _lowerPart ? min + _r : _high + (_r - _lowerPart);
    }

    public static Vector3 RandVector(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
    {
        return new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ));
    }

    /// <summary>
    /// A random vector inside the box from min to max.
    /// </summary>
    public static Vector3 RandVector(Vector3 min, Vector3 max)
    {
        return RandVector(min.x, max.x, min.y, max.y, min.z, max.z);
    }

    /// <summary>
    /// Picks one item, weighted by each item's spawnProbability. Returns null for an empty list
    /// or when no item has a weight above zero.
    /// </summary>
    public static ItemBase GetWeightedItemFromList(ItemBase[] items)
    {
        return GetWeighted(items, _item => _item != null ? _item.spawnProbability : 0f);
    }

    /// <summary>
    /// Picks one element by weight; elements weighing zero or less are never picked. Returns null
    /// for a null list or when no element weighs above zero.
    /// </summary>
    public static T GetWeighted<T>(T[] list, System.Func<T, float> weight) where T : class
    {
        if (list == null)
        {
            return null;
        }
        float _total = 0f;
        foreach (T _x in list)
        {
            if (weight(_x) > 0f)
            {
                _total += weight(_x);
            }
        }
        if (_total <= 0f)
        {
            return null;
        }
        float _r = Random.Range(0f, _total);
        T _last = null;
        foreach (T _x in list)
        {
            if (weight(_x) <= 0f)
            {
                continue;
            }
            _last = _x;
            _r -= weight(_x);
            if (_r < 0f)
            {
                return _x;
            }
        }
        // Only reached when the roll lands exactly on the total.
        return _last;
    }

    /// <summary>
    /// Shuffles the array in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T _tmp = array[i];
            array[i] = array[j];
            array[j] = _tmp;
        }
    }

    /// <summary>
    /// The centre of the mesh's bounds, in the mesh's local space.
    /// </summary>
    public static Vector3 GetMiddleOfMesh(Mesh mesh)
    {
        return mesh.bounds.center;
    }

    /// <summary>
    /// Fills a circle of the given radius around pixel (x, y); pixels outside the texture are
    /// skipped. Apply is left to the caller.
    /// </summary>
    public static void DrawCircle(Texture2D tex, Color color, int x, int y, int radius)
    {
        for (int i = -radius; i <= radius; i++)
        {
            for (int j = -radius; j <= radius; j++)
            {
                if (i * i + j * j > radius * radius)
                {
                    continue;
                }
                int _px = x + i;
                int _py = y + j;
                if (_px >= 0 && _py >= 0 && _px < tex.width && _py < tex.height)
                {
                    tex.SetPixel(_px, _py, color);
                }
            }
        }
    }

    /// <summary>
    /// The living a collider belongs to: on its object, on its rigidbody's object, or behind an
    /// EnemyBaseReference; null if none.
    /// </summary>
    public static LivingBase GetLiving(Collider other)
    {
        LivingBase _living = other.GetComponent<LivingBase>();
        if (_living == null && other.attachedRigidbody != null)
        {
            _living = other.attachedRigidbody.GetComponent<LivingBase>();
        }
        if (_living == null)
        {
            EnemyBaseReference _ref = other.GetComponent<EnemyBaseReference>();
            if (_ref != null)
            {
                _living = _ref.enemy;
            }
        }
        return _living;
    }
}
