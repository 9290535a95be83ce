using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects: one AudioSource per clip (its sound group), so the same clip overlaps
/// itself and other clips are not cut. Silent while sound is off in the settings.
/// </summary>
public class SoundController : ELBELIA.HMSingleton<SoundController>
{
    private Dictionary<AudioClip, AudioSource> _sources = new Dictionary<AudioClip, AudioSource>();

    public void PlayAudioClip(AudioClip clip, float volume = 1f, float pitch = 1f)
    {
        if (!_sources.ContainsKey(clip))
            _sources[clip] = gameObject.AddComponent<AudioSource>();
        if (DataManager.Instance.soundOn) {
            _sources[clip].pitch = pitch;
            _sources[clip].PlayOneShot(clip, volume);
        }
    }
}
