// Stand-in for UnityEngine.Video.VideoPlayer (Unity is not available here): nothing is decoded; a clip plays for its length in engine time, then loops or stops.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour, IFrameTick
    {
        [SerializeField] private VideoClip m_VideoClip;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private bool m_Looping;
        private bool _preparing;
        private bool _playRequested;
        private bool _startedRaised;
        private double _time;

        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when the end of the clip is reached (each time round when looping).</summary>
        public event EventHandler loopPointReached;

        /// <summary>Raised on the frame after Prepare (or Play on an unprepared player) once the clip is ready.</summary>
        public event EventHandler prepareCompleted;

        /// <summary>Raised when playback actually begins after Play.</summary>
        public event EventHandler started;

        /// <summary>Changing the clip drops what was prepared and stops playback.</summary>
        public VideoClip clip
        {
            get => m_VideoClip;
            set
            {
                if (m_VideoClip == value)
                    return;
                m_VideoClip = value;
                ResetPlayback();
            }
        }

        public RenderTexture targetTexture
        {
            get => m_TargetTexture;
            set => m_TargetTexture = value;
        }

        public bool isLooping
        {
            get => m_Looping;
            set => m_Looping = value;
        }

        /// <summary>True from Play until Pause, Stop or the end of a clip that does not loop.</summary>
        public bool isPlaying => _playRequested;

        public bool isPaused { get; private set; }

        public bool isPrepared { get; private set; }

        /// <summary>The playback position in seconds; setting it seeks.</summary>
        public double time
        {
            get => _time;
            set => _time = value < 0d ? 0d : value;
        }

        /// <summary>Prepares the clip; isPrepared turns true and prepareCompleted is raised on the next frame.</summary>
        public void Prepare()
        {
            if (m_VideoClip == null || isPrepared)
                return;
            _preparing = true;
        }

        /// <summary>Starts or resumes playback, preparing first when needed.</summary>
        public void Play()
        {
            if (m_VideoClip == null)
                return;
            if (!isPrepared)
                _preparing = true;
            if (!isPaused && m_VideoClip != null && _time >= m_VideoClip.length)
                _time = 0d;
            isPaused = false;
            if (!_playRequested)
                _startedRaised = false;
            _playRequested = true;
        }

        public void Pause()
        {
            if (m_VideoClip == null)
                return;
            if (!isPrepared)
                _preparing = true;
            _playRequested = false;
            isPaused = true;
        }

        /// <summary>Stops playback, rewinds to 0 and releases what was prepared.</summary>
        public void Stop() => ResetPlayback();

        private void ResetPlayback()
        {
            _playRequested = false;
            _preparing = false;
            _startedRaised = false;
            isPaused = false;
            isPrepared = false;
            _time = 0d;
        }

        void IFrameTick.Tick()
        {
            if (!enabled || !gameObject.activeInHierarchy || m_VideoClip == null)
                return;
            if (_preparing)
            {
                _preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!_playRequested || !isPrepared)
                return;
            if (!_startedRaised)
            {
                _startedRaised = true;
                started?.Invoke(this);
                return;
            }
            _time += Time.deltaTime;
            double length = m_VideoClip.length;
            if (_time < length)
                return;
            if (m_Looping && length > 0d)
            {
                _time %= length;
            }
            else
            {
                _time = length;
                _playRequested = false;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
