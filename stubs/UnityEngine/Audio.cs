// A stand-in for the Unity engine: audio clips and sources. Nothing is heard; each Play prints a line.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays for its clip's length, a looping one until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        private AudioClip _playing;
        private double _startedAt;

        public bool isPlaying => _playing != null && !destroyed && (loop || Host.time - _startedAt < _playing.length);

        public void Play()
        {
            _playing = clip;
            _startedAt = Host.time;
            if (clip != null)
                Host.Out.WriteLine($"Sound: {clip.name}, volume {Host.Format(volume)}{(loop ? ", looping" : "")}");
        }

        public void Stop() => _playing = null;
    }
}
