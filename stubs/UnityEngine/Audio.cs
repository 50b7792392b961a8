// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// No sound is made: Play only marks the source as playing.

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loaded }

    public sealed class AudioClip : Object
    {
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying => playing && isActiveAndEnabled;

        public void Play() { playing = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { playing = false; }
    }
}
