// Stand-in for Unity's audio and Resources: clips are the WAV files in Resources/ beside the build
// output, and a source only keeps time (it plays no sound). Unity is the host and is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, AudioClip> loaded = new Dictionary<string, AudioClip>();

        /// <summary>Reads Resources/&lt;path&gt;.wav; null when there is no such file.</summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out AudioClip clip))
            {
                return clip;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file))
            {
                return null;
            }
            byte[] wav = File.ReadAllBytes(file);
            int byteRate = 0, dataSize = 0;
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
                if (id == "fmt ")
                {
                    byteRate = BitConverter.ToInt32(wav, at + 16);
                }
                else if (id == "data")
                {
                    dataSize = BitConverter.ToInt32(wav, at + 4);
                }
            }
            clip = new AudioClip(path, byteRate > 0 ? (float)dataSize / byteRate : 0);
            loaded[path] = clip;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;

        private bool _playing;
        private float _time;
        private bool _temporary;

        public bool isPlaying => _playing;

        /// <summary>A disabled or inactive source, or one with no clip, does not play.</summary>
        public void Play()
        {
            if (clip != null && enabled && gameObject.activeInHierarchy)
            {
                _playing = true;
                _time = 0;
            }
        }

        /// <summary>Plays the clip on a temporary object that is destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source._temporary = true;
            source.clip = clip;
            source.Play();
        }

        internal override void OnEnabled()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnDisabled()
        {
            _playing = false;
        }

        /// <summary>Keeps time by unscaled seconds and stops at the clip's end unless it loops.</summary>
        internal void Advance(float unscaledDeltaTime)
        {
            if (_playing)
            {
                _time += unscaledDeltaTime;
                if (_time >= clip.length)
                {
                    _playing = loop && clip.length > 0;
                    _time = _playing ? _time % clip.length : 0;
                }
            }
            if (_temporary && !_playing)
            {
                Destroy(gameObject);
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
}
