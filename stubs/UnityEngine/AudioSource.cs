// Stand-in for Unity's AudioSource: keeps what it is told; plays nothing. A clip started with Play
// counts as playing for its length of frame time (always when looping); PlayOneShot likewise.
namespace UnityEngine {
    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;

        private bool _playing;
        private float _playStart;
        private float _oneShotEnd = float.MinValue;

        public bool isPlaying =>
            _playing && (loop || clip != null && Time.time - _playStart < clip.length) || Time.time < _oneShotEnd;

        public void Play() {
            _playing = true;
            _playStart = Time.time;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
            _oneShotEnd = Mathf.Max(_oneShotEnd, Time.time + clip.length);
        }
    }
}
