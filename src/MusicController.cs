using UnityEngine;

/// <summary>
/// Plays the looping music on one AudioSource: fades the playing clip out, switches to the next
/// and fades it in. Muted while music is off in the settings.
/// </summary>
public class MusicController : ELBELIA.HMSingleton<MusicController>
{
    [HideInInspector]
    public float musicVolume = 1f;

    private AudioSource _source;
    private AudioClip _nextClip;
    private float _fade;
    private float _fadeOutTime;
    private float _fadeInTime;

    private void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
        _source.loop = true;
    }

    public void FadeAudioClipIn(AudioClip clip, float time)
    {
        CrossFadeAudioClip(clip, 0f, time);
    }

    public void CrossFadeAudioClip(AudioClip clip, float fadeOutTime, float fadeInTime)
    {
        _nextClip = clip;
        _fadeOutTime = fadeOutTime;
        _fadeInTime = fadeInTime;
    }

    private void Update()
    {
        // A zero time gives an infinite step, so the fade is done at once.
        if (_nextClip != null) {
            _fade = Mathf.MoveTowards(_fade, 0f, Time.deltaTime / _fadeOutTime);
            if (_fade == 0f) {
                _source.clip = _nextClip;
                _source.Play();
                _nextClip = null;
            }
        } else {
            _fade = Mathf.MoveTowards(_fade, 1f, Time.deltaTime / _fadeInTime);
        }
        _source.volume = _fade * musicVolume;
        _source.mute = !DataManager.Instance.musicOn;
    }
}
