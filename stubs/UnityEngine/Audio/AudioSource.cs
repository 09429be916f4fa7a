// Stand-in for UnityEngine's AudioClip and AudioSource (engine replaced; see README): no sound; playback state follows game
// time, and the clips started are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        [System.NonSerialized] float startedAt = float.NaN;
        // Stand-in API: the names of the clips started, in order.
        public static readonly List<string> Started = new List<string>();
        static AudioSource() { EngineLoop.ResetHooks += () => Started.Clear(); }

        // Playing from Play until Stop, or until a non-looping clip has run its length at this pitch.
        public bool isPlaying =>
            !float.IsNaN(startedAt) && clip != null && (loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length);

        public void Play()
        {
            startedAt = Time.time;
            Started.Add(clip ? clip.name : "-");
        }
        public void Stop() => startedAt = float.NaN;
    }
}
