// Stand-in for UnityEngine.Video.VideoPlayer: a plain video player. It opens the file, reports length, size
// and events (prepared, end reached, error) as time runs in the player loop, and shows and plays nothing.
using System.Collections.Generic;
using UnityStub;

namespace UnityEngine.Video
{
    /// <summary>Plays the video at url; the player loop advances it.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        private readonly Dictionary<ushort, AudioSource> _audioSources = new Dictionary<ushort, AudioSource>();
        private VideoFile _video;
        private Texture _texture;
        private bool _preparing;
        private bool _playing;

        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;

        public event EventHandler loopPointReached;

        public event ErrorEventHandler errorReceived;

        public string url { get; set; }

        /// <summary>Position in seconds.</summary>
        public double time { get; set; }

        public bool isPrepared => _video != null;

        public bool isPlaying => _playing && isPrepared;

        public ulong frameCount => (ulong)(_video?.FrameCount ?? 0);

        public float frameRate => (float)(_video?.FrameRate ?? 0);

        public double length => _video?.Duration ?? 0;

        public uint width => (uint)(_video?.Width ?? 0);

        public uint height => (uint)(_video?.Height ?? 0);

        public long frame
        {
            get => (long)(time * frameRate);
            set => time = frameRate > 0 ? value / frameRate : 0;
        }

        public ushort audioTrackCount => (ushort)(_video?.AudioTracks ?? 0);

        public ushort controlledAudioTrackCount { get; set; }

        public bool playOnAwake { get; set; } = true;

        public VideoSource source { get; set; }

        public VideoRenderMode renderMode { get; set; }

        public VideoAudioOutputMode audioOutputMode { get; set; }

        /// <summary>The (blank) frame, of the video's size.</summary>
        public Texture texture => isPrepared ? _texture ?? (_texture = new Texture((int)width, (int)height)) : null;

        /// <summary>Opens the file in the next frame, then raises prepareCompleted or errorReceived.</summary>
        public void Prepare()
        {
            _preparing = true;
        }

        public void Play()
        {
            _playing = true;
            _preparing |= !isPrepared;
        }

        public void Pause()
        {
            _playing = false;
        }

        /// <summary>Stops, rewinds and closes the file; the next Play prepares it again.</summary>
        public void Stop()
        {
            _playing = false;
            _video = null;
            _texture = null;
            time = 0;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            _audioSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex) => _audioSources.TryGetValue(trackIndex, out AudioSource source) ? source : null;

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute)
        {
        }

        private void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                _video = VideoFile.Open(url);
                if (_video == null)
                {
                    errorReceived?.Invoke(this, "Cannot read the video " + url);
                }
                else
                {
                    prepareCompleted?.Invoke(this);
                }
            }
            else if (isPlaying)
            {
                time += Time.deltaTime;
                if (time >= length)
                {
                    time = length;
                    _playing = false;
                    loopPointReached?.Invoke(this);
                }
            }
        }
    }

    /// <summary>Where the video comes from.</summary>
    public enum VideoSource
    {
        Url = 1
    }

    /// <summary>Where the frames go.</summary>
    public enum VideoRenderMode
    {
        RenderTexture = 2
    }

    /// <summary>Where the sound goes.</summary>
    public enum VideoAudioOutputMode
    {
        AudioSource = 1
    }
}
