// Stand-in for Unity's AudioClip, AudioSource and AudioType (no sound: clips are measured, sources keep time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NVorbis;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20,
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public AudioClip() { }

        /// <summary>
        /// The channels and stream arguments are ignored and nothing is checked, whereas Unity
        /// rejects a length, channel count or frequency that is not above zero.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };

        public static AudioClip FromBytes(byte[] data, AudioType type, string name = "")
        {
            using (var stream = new MemoryStream(data, false))
            {
                var clip = FromStream(stream, type);
                clip.name = name ?? "";
                return clip;
            }
        }

        public static AudioType TypeFromExtension(string path)
        {
            switch ((Path.GetExtension(path) ?? "").ToLowerInvariant())
            {
                case ".ogg": return AudioType.OGGVORBIS;
                case ".wav": return AudioType.WAV;
                default: return AudioType.UNKNOWN;
            }
        }

        // Throws InvalidDataException when the data is not of the given kind.
        public static AudioClip FromStream(Stream stream, AudioType type)
        {
            if (type == AudioType.UNKNOWN) type = Sniff(stream);
            switch (type)
            {
                case AudioType.OGGVORBIS: return ReadOgg(stream);
                case AudioType.WAV: return ReadWav(stream);
                default: throw new InvalidDataException("Unsupported audio type " + type);
            }
        }

        private static AudioType Sniff(Stream stream)
        {
            var head = new byte[4];
            var pos = stream.Position;
            var n = stream.Read(head, 0, 4);
            stream.Position = pos;
            var tag = n == 4 ? Encoding.ASCII.GetString(head) : "";
            if (tag == "OggS") return AudioType.OGGVORBIS;
            if (tag == "RIFF") return AudioType.WAV;
            return AudioType.UNKNOWN;
        }

        private static AudioClip ReadOgg(Stream stream)
        {
            try
            {
                using (var reader = new VorbisReader(stream, false))
                {
                    return new AudioClip
                    {
                        samples = (int)Math.Min(int.MaxValue, reader.TotalSamples),
                        frequency = reader.SampleRate,
                    };
                }
            }
            catch (Exception e) when (!(e is InvalidDataException))
            {
                throw new InvalidDataException("Not an Ogg Vorbis stream: " + e.Message, e);
            }
        }

        private static AudioClip ReadWav(Stream stream)
        {
            using (var r = new BinaryReader(stream, Encoding.ASCII, true))
            {
                if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("Not a RIFF file");
                r.ReadUInt32();
                if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("Not a WAVE file");
                int rate = 0, blockAlign = 0;
                while (stream.Position + 8 <= stream.Length)
                {
                    var id = new string(r.ReadChars(4));
                    var size = r.ReadUInt32();
                    var next = stream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        r.ReadUInt16();
                        r.ReadUInt16();
                        rate = (int)r.ReadUInt32();
                        r.ReadUInt32();
                        blockAlign = r.ReadUInt16();
                    }
                    else if (id == "data")
                    {
                        if (blockAlign <= 0 || rate <= 0) throw new InvalidDataException("WAVE data before its format");
                        var bytes = Math.Min(size, stream.Length - stream.Position);
                        return new AudioClip { samples = (int)(bytes / blockAlign), frequency = rate };
                    }
                    stream.Position = next;
                }
                throw new InvalidDataException("WAVE file without data");
            }
        }
    }

    public class AudioSource : Behaviour
    {
        // Settings sit in [SerializeField] fields, as in Unity, so that Instantiate copies them.
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_PlayOnAwake = true;

        private bool playing;
        private bool paused;
        private double startClock;      // frame clock when playback (re)started
        private double startPosition;   // clip position at that moment, seconds
        private readonly List<double> oneShotEnds = new List<double>();
        private readonly List<double> pausedOneShots = new List<double>();

        private static double Now => Time.unscaledTime;

        // A new clip stops playback and rewinds.
        public AudioClip clip
        {
            get => m_audioClip;
            set
            {
                if (ReferenceEquals(m_audioClip, value)) return;
                m_audioClip = value;
                playing = false;
                paused = false;
                startPosition = 0;
            }
        }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        public float pitch
        {
            get => m_Pitch;
            set
            {
                startPosition = Position();
                startClock = Now;
                m_Pitch = value;
            }
        }

        private double ClipLength => m_audioClip == null ? 0 : m_audioClip.length;

        // Brings the position up to the frame clock; ends the play at the clip's end.
        private double Position()
        {
            if (!playing) return startPosition;
            var pos = startPosition + (Now - startClock) * m_Pitch;
            var len = ClipLength;
            if (pos < 0) pos = 0;
            if (pos >= len)
            {
                playing = false;
                paused = false;
                startPosition = 0;
                return 0;
            }
            return pos;
        }

        public bool isPlaying
        {
            get
            {
                Position();
                var now = Now;
                oneShotEnds.RemoveAll(end => end <= now);
                return playing || oneShotEnds.Count > 0;
            }
        }

        public float time
        {
            get => (float)Position();
            set
            {
                var len = ClipLength;
                var v = Math.Max(0.0, (double)value);
                if (len > 0 && v > len) v = len;
                startPosition = v;
                startClock = Now;
            }
        }

        public int timeSamples
        {
            get => m_audioClip == null ? 0 : (int)(Position() * m_audioClip.frequency);
            set => time = m_audioClip == null || m_audioClip.frequency <= 0 ? 0f : (float)(value / (double)m_audioClip.frequency);
        }

        // Plays from the current position (0 after Stop or the clip's end); restarts when already playing.
        public void Play()
        {
            if (m_audioClip == null) return;
            var pos = Position();
            if (playing) pos = 0;
            if (pos >= ClipLength && ClipLength > 0) pos = 0;
            startPosition = pos;
            startClock = Now;
            playing = true;
            paused = false;
            ResumeOneShots();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// volumeScale is ignored and no sound is made; Unity scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            var rate = pitch > 0 ? pitch : 1f;
            oneShotEnds.Add(Now + clip.length / rate);
        }

        public void Pause()
        {
            var pos = Position();
            if (playing)
            {
                startPosition = pos;
                playing = false;
                paused = true;
            }
            var now = Now;
            foreach (var end in oneShotEnds)
                if (end > now) pausedOneShots.Add(end - now);
            oneShotEnds.Clear();
        }

        public void UnPause()
        {
            if (paused)
            {
                startClock = Now;
                playing = true;
                paused = false;
            }
            ResumeOneShots();
        }

        private void ResumeOneShots()
        {
            var now = Now;
            foreach (var rest in pausedOneShots) oneShotEnds.Add(now + rest);
            pausedOneShots.Clear();
        }

        // Unity starts a playOnAwake source with a clip when it is enabled, and stops a source that is disabled.
        private void OnEnable()
        {
            if (m_PlayOnAwake && m_audioClip != null && !playing) Play();
        }

        private void OnDisable() => Stop();

        public void Stop()
        {
            playing = false;
            paused = false;
            startPosition = 0;
            oneShotEnds.Clear();
            pausedOneShots.Clear();
        }
    }
}
