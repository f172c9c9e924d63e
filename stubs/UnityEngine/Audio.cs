// Stand-in for UnityEngine.AudioSource and AudioClip: keep their volume, playing state and clip length; play nothing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int _samples;
        int _frequency;

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f;

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop, unlike Unity, where it turns false when the clip ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
