using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one-shot sounds at a position through a small pool of AudioSources on child objects.
/// A null clip plays nothing.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    private const int _poolSize = 16;
    private List<AudioSource> _pool = new List<AudioSource>();
    private int _nextSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Plays clip at pos with a random pitch between minPitch and maxPitch. priorityMode: higher is
    /// more important; maxDistance: how far it is heard; mono: played flat (2D) instead of in
    /// space.
    /// </summary>
    public void PlayOneShotAt(Vector3 pos, float volume, float minPitch, float maxPitch, AudioClip clip, int priorityMode = 0, float maxDistance = 12f, bool mono = false)
    {
        if (clip == null)
        {
            return;
        }
        AudioSource _source = GetSource();
        _source.transform.position = pos;
        _source.volume = volume;
        _source.pitch = Random.Range(minPitch, maxPitch);
        _source.priority = Mathf.Clamp(256 - priorityMode, 0, 256);
        _source.maxDistance = maxDistance;
        _source.spatialBlend = mono ? 0f : 1f;
        _source.PlayOneShot(clip);
    }

    /// <summary>
    /// Plays one clip picked at random from clips; an empty or null array plays nothing.
    /// </summary>
    public void PlayRandomOneShotAt(Vector3 pos, float volume, float minPitch, float maxPitch, AudioClip[] clips, int priorityMode = 0, float maxDistance = 12f, bool mono = false)
    {
        if (clips == null || clips.Length == 0)
        {
            return;
        }
        PlayOneShotAt(pos, volume, minPitch, maxPitch, clips[Random.Range(0, clips.Length)], priorityMode, maxDistance, mono);
    }

    /// <summary>
    /// The pool is built on first use and taken round-robin.
    /// </summary>
    private AudioSource GetSource()
    {
        _pool.RemoveAll(x => x == null);
        if (_pool.Count < _poolSize)
        {
            GameObject _obj = new GameObject("AudioSource " + _pool.Count);
            _obj.transform.SetParent(transform);
            _pool.Add(_obj.AddComponent<AudioSource>());
            return _pool[_pool.Count - 1];
        }
        _nextSource = (_nextSource + 1) % _pool.Count;
        return _pool[_nextSource];
    }
}
