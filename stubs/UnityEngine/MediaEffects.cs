// Stand-in for Unity's ParticleSystem and Light (state only; nothing is drawn).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;
        private bool paused;

        public bool isPlaying => playing;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;

        public void Play() => Play(true);
        public void Play(bool withChildren) { playing = true; paused = false; }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (playing) { playing = false; paused = true; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { playing = false; paused = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private Color m_Color = Color.white;

        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }
}
