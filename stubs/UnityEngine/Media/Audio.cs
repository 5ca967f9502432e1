// Stand-in for UnityEngine.AudioClip and AudioSource. No sound is made: a source keeps its clip,
// volume, loop and mute settings, and isPlaying is true from Play (with a clip) until Stop.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        float currentVolume = 1f;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        public float volume
        {
            get { return currentVolume; }
            set { currentVolume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get { return playing && clip != null; }
        }

        public void Play()
        {
            playing = clip != null;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
