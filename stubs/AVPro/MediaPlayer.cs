// Stand-in for the AVPro Video plugin (RenderHeads.Media.AVProVideo): a plain video player. It opens the
// file, reports its length, size and events (ready, finished, error) as time runs in the player loop, and
// shows nothing.
using UnityEngine;
using UnityEngine.Events;
using UnityStub;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>Plays one media file; the player loop advances it.</summary>
    public class MediaPlayer : MonoBehaviour, IMediaInfo, IMediaControl, IAudioTracks
    {
        private VideoFile _video;
        private string _path;
        private bool _opening;
        private bool _autoPlay;
        private bool _playing;
        private double _time;

        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();

        public virtual IMediaInfo Info => this;

        public virtual IMediaControl Control => this;

        public virtual IAudioTracks AudioTracks => this;

        public virtual bool AudioMuted { get; set; }

        public bool MediaOpened => _video != null;

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            _path = path;
            return OpenMedia(autoPlay);
        }

        /// <summary>Opens the file in the next frame, then raises ReadyToPlay or Error.</summary>
        public bool OpenMedia(bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(_path))
            {
                Debug.LogError("[AVProVideo] No file path specified");
                return false;
            }
            _video = null;
            _playing = false;
            _time = 0;
            _opening = true;
            _autoPlay = autoPlay;
            return true;
        }

        public virtual void Play()
        {
            _playing = MediaOpened;
        }

        public virtual void Pause()
        {
            _playing = false;
        }

        int IMediaInfo.GetMaxFrameNumber(float overrideFrameRate)
        {
            long frames = overrideFrameRate > 0 ? (long)(_video.Duration * overrideFrameRate) : _video.FrameCount;
            return (int)System.Math.Max(frames - 1, 0);
        }

        double IMediaInfo.GetDuration() => _video?.Duration ?? 0;

        int IMediaInfo.GetVideoWidth() => _video?.Width ?? 0;

        int IMediaInfo.GetVideoHeight() => _video?.Height ?? 0;

        void IMediaControl.SeekToFrame(int frame, float overrideFrameRate)
        {
            double rate = overrideFrameRate > 0 ? overrideFrameRate : _video?.FrameRate ?? 0;
            _time = rate > 0 ? frame / rate : 0;
        }

        AudioTracks IAudioTracks.GetAudioTracks() => new AudioTracks(_video?.AudioTracks ?? 0);

        private void Update()
        {
            if (_opening)
            {
                _opening = false;
                _video = VideoFile.Open(_path);
                if (_video == null)
                {
                    Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }
                _playing = _autoPlay;
                Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
            }
            else if (_playing)
            {
                _time += Time.deltaTime;
                if (_time >= _video.Duration)
                {
                    _time = _video.Duration;
                    _playing = false;
                    Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
                }
            }
        }
    }

    /// <summary>Events of a MediaPlayer.</summary>
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        /// <summary>Kinds of player events.</summary>
        public enum EventType
        {
            ReadyToPlay,
            FinishedPlaying,
            Error
        }
    }

    /// <summary>What went wrong.</summary>
    public enum ErrorCode
    {
        None,
        LoadFailed
    }

    /// <summary>How a media path is meant.</summary>
    public enum MediaPathType
    {
        AbsolutePathOrURL
    }

    /// <summary>Facts about the open media.</summary>
    public interface IMediaInfo
    {
        int GetMaxFrameNumber(float overrideFrameRate = 0f);

        double GetDuration();

        int GetVideoWidth();

        int GetVideoHeight();
    }

    /// <summary>Playback control.</summary>
    public interface IMediaControl
    {
        void SeekToFrame(int frame, float overrideFrameRate = 0f);
    }

    /// <summary>The audio tracks of the open media.</summary>
    public interface IAudioTracks
    {
        AudioTracks GetAudioTracks();
    }

    /// <summary>A list of audio tracks.</summary>
    public class AudioTracks
    {
        internal AudioTracks(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }
}
