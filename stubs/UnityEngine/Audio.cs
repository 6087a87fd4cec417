// Stand-in for the Unity engine: audio that plays the clips' samples and measures their spectrum. Nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular }

    public class AudioClip : Object
    {
        float[] data;
        public int samples, channels, frequency;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        internal float sample(int index, int channel) =>
            index < 0 || index >= samples ? 0 : data[index * channels + Math.Min(channel, channels - 1)];
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public float pitch = 1;
        float volume_field = 1, time_field;
        public float volume { get => volume_field; set => volume_field = Mathf.Clamp(value, 0, 1); }
        public float time { get => time_field; set => time_field = Math.Max(0, value); }
        public bool isPlaying { get; private set; }

        // plays from the current time
        public void Play() => isPlaying = true;
        public void Stop()
        {
            isPlaying = false;
            time_field = 0;
        }
        // resumes a source paused by Pause(), which nothing here calls
        public void UnPause() { }

        // while playing, time moves by the frame's time times pitch; at the clip's end the source stops
        internal override void tick()
        {
            if (isPlaying && (time += PlayerLoop.frame_time * pitch) >= clip.length) Stop();
        }

        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            var heard = new float[2 * samples.Length];
            if (isPlaying) add_samples(heard, channel, 1);
            AudioListener.spectrum(heard, samples);
        }

        // the samples just before the play position, times gain
        internal void add_samples(float[] into, int channel, float gain)
        {
            int end = (int)(time * clip.frequency);
            for (int i = 0; i < into.Length; i++) into[i] += gain * clip.sample(end - into.Length + i, channel);
        }

        internal float mixer_gain() => (float)Math.Pow(10, (outputAudioMixerGroup?.audioMixer.volume ?? 0) / 20);

        public override string ToString() =>
            $"AudioSource {clip?.name} {(isPlaying ? "playing" : "stopped")} time {time:F2} pitch {pitch:F2} volume {volume:F2} mixer {outputAudioMixerGroup?.audioMixer.volume ?? 0:F0} dB";
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;

        // the mix of every playing source, each scaled by its volume, its mixer's level and the listener's volume
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            var heard = new float[2 * samples.Length];
            foreach (var source in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
                source.add_samples(heard, channel, source.volume * source.mixer_gain() * volume);
            spectrum(heard, samples);
        }

        // the magnitudes of the DFT of the samples (a power of two of them), rectangular window, divided by their number
        internal static void spectrum(float[] heard, float[] bins)
        {
            var dft = fft(heard.Select(s => new Complex(s, 0)).ToArray());
            for (int k = 0; k < bins.Length; k++) bins[k] = (float)(dft[k].Magnitude / heard.Length);
        }

        static Complex[] fft(Complex[] x)
        {
            int n = x.Length;
            if (n == 1) return x;
            var even = fft(Enumerable.Range(0, n / 2).Select(i => x[2 * i]).ToArray());
            var odd = fft(Enumerable.Range(0, n / 2).Select(i => x[2 * i + 1]).ToArray());
            var y = new Complex[n];
            for (int k = 0; k < n / 2; k++)
            {
                var t = Complex.FromPolarCoordinates(1, -2 * Math.PI * k / n) * odd[k];
                y[k] = even[k] + t;
                y[k + n / 2] = even[k] - t;
            }
            return y;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // the exposed parameter "volume" and each snapshot's value of it, in dB
        public float volume;
        public Dictionary<string, float> snapshots = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value)
        {
            value = volume;
            return name == "volume";
        }

        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, mixer = this };
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;
        public void TransitionTo(float timeToReach) => mixer.volume = mixer.snapshots[name];
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
