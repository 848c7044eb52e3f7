// Engine stand-in (not Unity): audio as state (nothing is heard), and a microphone that records
// what the host feeds it (Engine.microphoneLevel).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => (float)samples / frequency;
        internal string microphone;

        internal AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name; this.samples = samples; this.channels = channels; this.frequency = frequency;
        }

        /// <summary>Fills the buffer from the clip: silence, or for a microphone's clip what the microphone hears.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            // Every sample gets the same value: Engine.microphoneLevel while the clip's microphone
            // records, 0 otherwise. offsetSamples is ignored; Unity copies the clip's stored
            // samples starting at that offset.
            float level = microphone != null && Microphone.IsRecording(microphone) ? Engine.microphoneLevel : 0f;
            for (int i = 0; i < data.Length; i++) data[i] = level;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] float startedAt = -1;

        public bool isPlaying => startedAt >= 0 && clip != null && (loop || clip.microphone != null || Time.time - startedAt < clip.length);
        public void Play() => startedAt = Time.time;
        public void Stop() => startedAt = -1;
    }

    public static class Microphone
    {
        internal static readonly Dictionary<string, (AudioClip clip, float since)> recording = new Dictionary<string, (AudioClip, float)>();
        static string Key(string device) => device ?? "Built-in Microphone";

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = new AudioClip("Microphone", lengthSec * frequency, 1, frequency) { microphone = Key(deviceName) };
            recording[Key(deviceName)] = (clip, Time.time);
            return clip;
        }
        public static void End(string deviceName) => recording.Remove(Key(deviceName));
        public static bool IsRecording(string deviceName) => recording.ContainsKey(Key(deviceName));
        public static int GetPosition(string deviceName)
        {
            if (!recording.TryGetValue(Key(deviceName), out var r)) return 0;
            return (int)((Time.time - r.since) * r.clip.frequency) % r.clip.samples;
        }
    }
}
