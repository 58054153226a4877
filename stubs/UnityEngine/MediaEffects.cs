// Stand-in for Unity's ParticleSystem and Light (state only; nothing is drawn).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying => playing;

        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored; Unity also plays the child systems when it is true.
        /// </summary>
        public void Play(bool withChildren) { playing = true; }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { playing = false; }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;

        public float intensity { get => m_Intensity; set => m_Intensity = value; }
    }
}
