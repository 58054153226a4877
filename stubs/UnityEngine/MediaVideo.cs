// Stand-in for Unity's VideoPlayer (UnityEngine.Video): no picture; preparation and time follow the frame clock.
using System;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        // Fired on the frame after Prepare() (or an unprepared Play()).
        public event EventHandler prepareCompleted;

        [SerializeField] private string m_Url = "";
        private bool playing;
        private bool preparing;
        private double startClock;
        private double startPosition;

        public bool isPrepared { get; private set; }
        public bool isPlaying => playing;

        private static double Now => Time.unscaledTime;

        // A new url unprepares the player and rewinds it.
        public string url
        {
            get => m_Url;
            set
            {
                if (m_Url == (value ?? "")) return;
                m_Url = value ?? "";
                playing = false;
                isPrepared = false;
                startPosition = 0;
            }
        }

        public double time
        {
            get => playing ? startPosition + (Now - startClock) : startPosition;
            set
            {
                startPosition = Math.Max(0.0, value);
                startClock = Now;
            }
        }

        public void Prepare()
        {
            if (preparing) return;
            preparing = true;
            Action<float> onFrame = null;
            onFrame = _ =>
            {
                PlayerLoop.frameStarted -= onFrame;
                preparing = false;
                if (this == null) return;
                // Every url counts as prepared here, whereas Unity's player reports errorReceived
                // when the url cannot be opened.
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            };
            PlayerLoop.frameStarted += onFrame;
        }

        public void Play()
        {
            if (!isPrepared) Prepare();
            if (playing) return;
            // The time starts running at once, even while preparation is still pending, whereas
            // Unity's player starts playback only once it is prepared.
            startClock = Now;
            playing = true;
        }

        public void Pause()
        {
            if (!playing) return;
            startPosition = time;
            playing = false;
        }
    }
}
