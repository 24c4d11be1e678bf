/*
 * Provides a Noesis control that plays a URL through a Unity VideoPlayer, shows its frames in the
 * template's image, drives a seek slider and shows the current caption. On Loaded it looks up the
 * template parts, creates a VideoPlayer on a new GameObject and hooks player, pointer and
 * per-frame events. It then applies any Url, Volume, CaptionsUrl and SoundOff already set.
 * Unloaded removes those hooks and destroys the GameObject. Property callbacks forward later
 * changes; Url, Volume and CaptionsUrl reach the player only while the control is loaded. onUpdate
 * copies the player time into CurrentTime, the caption and the slider, and each state change
 * refreshes the three commands through updateCommands.
 */
using System;
using System.IO;
using System.Windows.Input;
using Noesis;
using NoesisExtensions.Utilities;
using GALLANIX.MVVM;
using UnityEngine;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace NoesisExtensions.Controls
{
    public class VideoPlayer : Control
    {
        public static DependencyProperty UrlProperty;
        public static DependencyProperty PlayCommandProperty;
        public static DependencyProperty PauseCommandProperty;
        public static DependencyProperty RewindCommandProperty;
        public static DependencyProperty CurrentTimeProperty;
        public static DependencyProperty VideoLengthProperty;
        public static DependencyProperty VolumeProperty;
        public static DependencyProperty SoundOffProperty;
        public static DependencyProperty PlayOnStartupProperty;
        public static DependencyProperty ErrorMessageProperty;
        public static DependencyProperty VideoStatusProperty;
        public static DependencyProperty CaptionsUrlProperty;
        public static DependencyProperty CaptionProperty;

        private UnityEngine.Video.VideoPlayer _videoPlayer;
        private Image _image;
        private Track _videoTrack;
        private FrameworkElement _videoTrackContainer;
        private Captions _captions;

        /// <summary>
        /// True from a press on the slider container until its release. While set, onUpdate leaves
        /// the slider alone and captions follow the dragged position.
        /// </summary>
        private bool _sliderManipulationInProgress;
        /// <summary>
        /// Set when the player reaches its loop point, and cleared by Rewind, a new URL or
        /// releasing the slider. While set, Play and Pause are disabled and Rewind is enabled.
        /// </summary>
        private bool _endReached;
        /// <summary>
        /// Count of onUpdate calls to ignore. execute_Play sets it to 3, so CurrentTime, the
        /// caption and the slider stay untouched for the next three updates.
        /// </summary>
        private int _skipFrames;

        /// <summary>
        /// Static, so every instance shares these; the static constructor sets one controlled audio
        /// track, number 0, which createNewVideoPlayer routes to its AudioSource.
        /// </summary>
        private static ushort audioTrackNum;
        private static ushort audioTrackCount;

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public ICommand PlayCommand
        {
            get { return (ICommand)GetValue(PlayCommandProperty); }
            set { SetValue(PlayCommandProperty, value); }
        }

        public ICommand PauseCommand
        {
            get { return (ICommand)GetValue(PauseCommandProperty); }
            set { SetValue(PauseCommandProperty, value); }
        }

        public ICommand RewindCommand
        {
            get { return (ICommand)GetValue(RewindCommandProperty); }
            set { SetValue(RewindCommandProperty, value); }
        }

        public double CurrentTime
        {
            get { return (double)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }

        public double VideoLength
        {
            get { return (double)GetValue(VideoLengthProperty); }
            set { SetValue(VideoLengthProperty, value); }
        }

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public bool SoundOff
        {
            get { return (bool)GetValue(SoundOffProperty); }
            set { SetValue(SoundOffProperty, value); }
        }

        public bool PlayOnStartup
        {
            get { return (bool)GetValue(PlayOnStartupProperty); }
            set { SetValue(PlayOnStartupProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public VideoStatus VideoStatus
        {
            get { return (VideoStatus)GetValue(VideoStatusProperty); }
            private set { SetValue(VideoStatusProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            private set { SetValue(CaptionProperty, value); }
        }

        public string CaptionsUrl
        {
            get { return (string)GetValue(CaptionsUrlProperty); }
            private set { SetValue(CaptionsUrlProperty, value); }
        }

        /// <summary>
        /// Registers the dependency properties once for the type. Url, Volume, SoundOff and
        /// CaptionsUrl have change callbacks, while the rest only store values. The default style
        /// key override makes the control use the style keyed by its own type.
        /// </summary>
        static VideoPlayer()
        {
            UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(VideoPlayer), new FrameworkPropertyMetadata("", urlChanged));
            PlayCommandProperty = DependencyProperty.Register("PlayCommand", typeof(ICommand), typeof(VideoPlayer));
            PauseCommandProperty = DependencyProperty.Register("PauseCommand", typeof(ICommand), typeof(VideoPlayer));
            RewindCommandProperty = DependencyProperty.Register("RewindCommand", typeof(ICommand), typeof(VideoPlayer));
            CurrentTimeProperty = DependencyProperty.Register("CurrentTime", typeof(double), typeof(VideoPlayer), new FrameworkPropertyMetadata((double)0));
            VideoLengthProperty = DependencyProperty.Register("VideoLength", typeof(double), typeof(VideoPlayer), new FrameworkPropertyMetadata((double)0));
            VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(VideoPlayer), new FrameworkPropertyMetadata((double)0, volumeChanged));
            SoundOffProperty = DependencyProperty.Register("SoundOff", typeof(bool), typeof(VideoPlayer), new FrameworkPropertyMetadata(false, soundOffChanged));
            PlayOnStartupProperty = DependencyProperty.Register("PlayOnStartup", typeof(bool), typeof(VideoPlayer), new FrameworkPropertyMetadata(false));
            ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(VideoPlayer), new FrameworkPropertyMetadata());
            VideoStatusProperty = DependencyProperty.Register("VideoStatus", typeof(VideoStatus), typeof(VideoPlayer), new FrameworkPropertyMetadata());
            CaptionsUrlProperty = DependencyProperty.Register("CaptionsUrl", typeof(string), typeof(VideoPlayer), new FrameworkPropertyMetadata(null, captionsUrlChanged));
            CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(VideoPlayer), new FrameworkPropertyMetadata());

            audioTrackNum = 0;
            audioTrackCount = 1;

            DefaultStyleKeyProperty.OverrideMetadata(typeof(VideoPlayer), new FrameworkPropertyMetadata(typeof(VideoPlayer)));
        }

        /// <summary>
        /// The commands exist before any player does. Play and Pause report not executable while
        /// _videoPlayer is null, and Rewind stays disabled until the end is reached.
        /// </summary>
        public VideoPlayer()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            PlayCommand = new RelayCommand(execute_Play, canExecute_Play);
            PauseCommand = new RelayCommand(execute_Pause, canExecute_Pause);
            RewindCommand = new RelayCommand(execute_Rewind, canExecute_Rewind);
        }

        /// <summary>
        /// The template must contain PART_Image, PART_VideoTrack and PART_VideoTrackContainer; the
        /// code below and the handlers use them without null checks.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs args)
        {
            _image = GetTemplateChild("PART_Image") as Image;
            _videoTrack = GetTemplateChild("PART_VideoTrack") as Track;
            _videoTrackContainer = GetTemplateChild("PART_VideoTrackContainer") as FrameworkElement;

            _videoPlayer = createNewVideoPlayer();

            _videoTrackContainer.MouseDown += videoSlider_MouseDown;
            _videoTrackContainer.MouseUp += videoSlider_MouseUp;
            _videoTrackContainer.MouseMove += videoSlider_MouseMove;

            _videoTrackContainer.TouchDown += videoSlider_TouchDown;
            _videoTrackContainer.TouchUp += videoSlider_TouchUp;
            _videoTrackContainer.TouchMove += videoSlider_TouchMove;

            _videoPlayer.prepareCompleted += onPrepareCompleted;
            _videoPlayer.loopPointReached += onPlayerEndReached;
            _videoPlayer.errorReceived += onErrorRecieved;

            Singleton<TaskScheduler>.Instance.OnUpdate += onUpdate;

            // Set before setupUrl, so that when a Url is present the status moves straight on to
            // Preparing.
            VideoStatus = VideoStatus.UrlNotSet;

            if (!string.IsNullOrEmpty(Url))
            {
                setupUrl(Url);
            }

            // Volume is applied before SoundOff is checked, so a muted control starts at 0
            // whatever Volume holds.
            setupVolume(Volume);

            if (!string.IsNullOrEmpty(CaptionsUrl))
            {
                setupCaptions(CaptionsUrl);
            }

            if (SoundOff)
            {
                setupVolume(0);
            }
        }

        /// <summary>
        /// Unhooks everything OnLoaded attached. onUpdate, which reads _videoPlayer, is unhooked
        /// before the player is released, and the scheduler singleton is checked for null first.
        /// </summary>
        protected void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _videoTrackContainer.MouseDown -= videoSlider_MouseDown;
            _videoTrackContainer.MouseUp -= videoSlider_MouseUp;
            _videoTrackContainer.MouseMove -= videoSlider_MouseMove;

            _videoTrackContainer.TouchDown -= videoSlider_TouchDown;
            _videoTrackContainer.TouchUp -= videoSlider_TouchUp;
            _videoTrackContainer.TouchMove -= videoSlider_TouchMove;

            _videoPlayer.prepareCompleted -= onPrepareCompleted;
            _videoPlayer.loopPointReached -= onPlayerEndReached;
            _videoPlayer.errorReceived -= onErrorRecieved;

            if (Singleton<TaskScheduler>.Instance != null)
            {
                Singleton<TaskScheduler>.Instance.OnUpdate -= onUpdate;
            }

            releaseVideoPlayer();
        }

        /// <summary>
        /// A URL set before loading only stops the (absent) player here, and OnLoaded picks it up
        /// later. Captions are moved back to the first span, so Caption becomes that span's text,
        /// which is null when the first cue starts after 0.
        /// </summary>
        private static void urlChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            VideoPlayer videoPlayer = sender as VideoPlayer;
            string url = args.NewValue as string;

            if (!string.IsNullOrEmpty(url) && videoPlayer.IsLoaded)
            {
                videoPlayer.setupUrl(url);
            }
            else
            {
                videoPlayer.stopVideo();
            }

            videoPlayer.updateCommands();

            if (videoPlayer._captions != null)
            {
                videoPlayer._captions.Seek(0);
                videoPlayer.Caption = videoPlayer._captions.Current.Content;
            }
        }

        /// <summary>
        /// Ignored while muted, since soundOffChanged reapplies Volume when SoundOff turns off.
        /// Also ignored before loading, because OnLoaded applies Volume then.
        /// </summary>
        private static void volumeChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            VideoPlayer videoPlayer = sender as VideoPlayer;

            if (videoPlayer.IsLoaded && !videoPlayer.SoundOff)
            {
                videoPlayer.setupVolume((double)args.NewValue);
            }
        }

        /// <summary>
        /// Unlike volumeChanged this has no IsLoaded check; before a player exists, setupVolume
        /// simply does nothing.
        /// </summary>
        private static void soundOffChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            VideoPlayer videoPlayer = sender as VideoPlayer;

            if ((bool)args.NewValue)
            {
                videoPlayer.setupVolume(0);
            }
            if (!(bool)args.NewValue)
            {
                videoPlayer.setupVolume(videoPlayer.Volume);
            }
        }

        /// <summary>
        /// Before loading nothing happens here, and OnLoaded loads CaptionsUrl instead. Clearing
        /// the URL drops the parsed captions but leaves Caption at its last text.
        /// </summary>
        private static void captionsUrlChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            VideoPlayer videoPlayer = sender as VideoPlayer;

            if (videoPlayer.IsLoaded)
            {
                if (!string.IsNullOrEmpty((string)args.NewValue))
                {
                    videoPlayer.setupCaptions((string)args.NewValue);
                }
                else
                {
                    videoPlayer._captions = null;
                }
            }
        }

        /// <summary>
        /// Resets the player position, slider, CurrentTime and end flag, and clears the old frame
        /// before Prepare. Preparation completes asynchronously in onPrepareCompleted, which shows
        /// the new texture.
        /// </summary>
        private void setupUrl(string url)
        {
            _image.Source = null;

            _videoPlayer.url = url;
            _videoPlayer.time = 0;
            _videoTrack.Value = 0f;
            CurrentTime = 0;

            _endReached = false;

            _videoPlayer.SetDirectAudioVolume(0, 0.5f);
            _videoPlayer.Prepare();

            VideoStatus = VideoStatus.Preparing;
        }

        private void stopVideo()
        {
            if (_videoPlayer != null)
            {
                _videoPlayer.Stop();
            }
        }

        /// <summary>
        /// Volume is on a 0–100 scale and mapped to the AudioSource's 0–1 range, so 75 becomes
        /// 0.75.
        /// </summary>
        private void setupVolume(double volume)
        {
            if (_videoPlayer != null)
            {
                _videoPlayer.GetTargetAudioSource(0).volume = (float)volume / 100f;
            }
        }

        /// <summary>
        /// The download completes asynchronously. If CaptionsUrl has changed by the time data
        /// arrives, the stale result is dropped, so only captions for the current URL are kept.
        /// </summary>
        private void setupCaptions(string captionsUrl)
        {
            GALLANIX.UnityHelper.LoadFileFromUrlAsync(captionsUrl, data =>
            {
                if (captionsUrl == CaptionsUrl)
                {
                    _captions = Captions.LoadSrtFromMemory(new MemoryStream(data));
                }
            }, error =>
            {
            });
        }


        private void execute_Play(object args)
        {
            _videoPlayer.Play();
            updateCommands();
            _skipFrames = 3;
        }

        /// <summary>
        /// Play is allowed only while a player exists, is not playing and the end has not been
        /// reached; after the end only Rewind is offered.
        /// </summary>
        private bool canExecute_Play(object args)
        {
            if (_videoPlayer == null)
            {
                return false;
            }
            return !_videoPlayer.isPlaying && !_endReached;
        }

        private void execute_Pause(object args)
        {
            _videoPlayer.Pause();
            updateCommands();
        }

        private bool canExecute_Pause(object args)
        {
            if (_videoPlayer == null)
            {
                return false;
            }
            return _videoPlayer.isPlaying && !_endReached;
        }

        /// <summary>
        /// Only enabled after the end; it seeks to the start, resets the slider and flag, and
        /// resumes playback.
        /// </summary>
        private void execute_Rewind(object args)
        {
            _videoPlayer.time = 0;
            _videoTrack.Value = 0;
            _endReached = false;
            _videoPlayer.Play();
            updateCommands();
        }

        private bool canExecute_Rewind(object args)
        {
            return _endReached;
        }


        /// <summary>
        /// Mouse and touch handlers reduce each event to an x position relative to the container
        /// and call the shared InputDown, InputMove and InputUp. Capture keeps move and up events
        /// arriving when the pointer leaves the container.
        /// </summary>
        public void videoSlider_MouseDown(object sender, MouseEventArgs args)
        {
            _videoTrackContainer.CaptureMouse();
            videoSlider_InputDown(args.GetPosition(_videoTrackContainer).X);
        }

        public void videoSlider_MouseUp(object sender, MouseEventArgs args)
        {
            // Capture is released only when a drag began on this container.
            if (_sliderManipulationInProgress)
            {
                _videoTrackContainer.ReleaseMouseCapture();
            }
            videoSlider_InputUp(args.GetPosition(_videoTrackContainer).X);
        }

        public void videoSlider_MouseMove(object sender, MouseEventArgs args)
        {
            videoSlider_InputMove(args.GetPosition(_videoTrackContainer).X);
        }

        public void videoSlider_TouchDown(object sender, TouchEventArgs args)
        {
            // Touch events are marked handled so they are not processed further up the tree.
            args.Handled = true;
            _videoTrackContainer.CaptureTouch(args.TouchDevice);
            videoSlider_InputDown(args.GetTouchPoint(_videoTrackContainer).X);
        }

        public void videoSlider_TouchUp(object sender, TouchEventArgs args)
        {
            args.Handled = true;
            if (_sliderManipulationInProgress)
            {
                _videoTrackContainer.ReleaseAllTouchCaptures();
            }
            videoSlider_InputUp(args.GetTouchPoint(_videoTrackContainer).X);
        }

        public void videoSlider_TouchMove(object sender, TouchEventArgs args)
        {
            args.Handled = true;
            videoSlider_InputMove(args.GetTouchPoint(_videoTrackContainer).X);
        }


        /// <summary>
        /// Converts the press position to a fraction of the container width, unclamped here, and
        /// pauses the player. InputUp does not resume playback unless the end had been reached.
        /// </summary>
        public void videoSlider_InputDown(float positionOnSlider)
        {
            _sliderManipulationInProgress = true;
            _videoTrack.Value = positionOnSlider / _videoTrackContainer.ActualWidth;
            _videoPlayer.Pause();
            updateCommands();
        }

        public void videoSlider_InputUp(float positionOnSlider)
        {
            if (_sliderManipulationInProgress)
            {
                // Example: x = 150 on a 300-wide container with VideoLength 120 gives Value 0.5,
                // CurrentTime 60 and a seek to 60 s; x = -20 clamps to 0. After the end, playback
                // restarts from the released position.
                _videoTrack.Value = Mathf.Min(Mathf.Max(positionOnSlider / _videoTrackContainer.ActualWidth, 0), 1);
                CurrentTime = _videoTrack.Value * VideoLength;
                if (_endReached)
                {
                    _endReached = false;
                    _videoPlayer.Play();
                }
                _videoPlayer.time = VideoLength * _videoTrack.Value;
                updateCommands();
                _sliderManipulationInProgress = false;
            }
        }

        public void videoSlider_InputMove(float positionOnSlider)
        {
            // Moves without a press in progress are ignored; during a drag the player seeks
            // continuously to follow the pointer.
            if (_sliderManipulationInProgress)
            {
                _videoTrack.Value = Mathf.Min(Mathf.Max(positionOnSlider / _videoTrackContainer.ActualWidth, 0), 1);
                CurrentTime = _videoTrack.Value * VideoLength;
                _videoPlayer.time = VideoLength * _videoTrack.Value;
            }
        }


        /// <summary>
        /// Stops the player, clears the frame and pins the slider at its end. The flag switches the
        /// commands so only Rewind is enabled.
        /// </summary>
        private void onPlayerEndReached(UnityEngine.Video.VideoPlayer source)
        {
            _endReached = true;
            _videoPlayer.Stop();
            _image.Source = null;
            _videoTrack.Value = 1f;
            updateCommands();
        }

        /// <summary>
        /// The work is handed to the main-thread scheduler with 50 as its second argument.
        /// VideoLength is frames over frame rate, for example 3000 frames at 25 fps gives 120
        /// seconds. The image is then bound to the player's texture.
        /// </summary>
        private void onPrepareCompleted(UnityEngine.Video.VideoPlayer source)
        {
            GALLANIX.MainThreadTaskScheduler.ScheduleTask(() =>
            {
                VideoLength = (float)_videoPlayer.frameCount / _videoPlayer.frameRate;
                _image.Source = new TextureSource(source.texture);

                VideoStatus = VideoStatus.Prepared;

                if (PlayOnStartup)
                {
                    _videoPlayer.Play();
                }

                updateCommands();
            }, 50);
        }

        /// <summary>
        /// Only records the message; VideoStatus and the commands are left as they were.
        /// </summary>
        private void onErrorRecieved(UnityEngine.Video.VideoPlayer source, string message)
        {
            ErrorMessage = message;
        }

        public void releaseVideoPlayer()
        {
            if (_videoPlayer != null)
            {
                // Destroys the GameObject created for the player, with its VideoPlayer and
                // AudioSource components.
                Object.Destroy(_videoPlayer.gameObject);
            }
            // Nulling the field makes the guards in stopVideo, setupVolume and the Play and Pause
            // checks treat the control as having no player.
            _videoPlayer = null;
        }

        /// <summary>
        /// Each control gets its own GameObject, with the video and audio components on it.
        /// playOnAwake is off on both, so nothing plays until Play or PlayOnStartup. Every
        /// controlled track is disabled, then only audioTrackNum is enabled and routed to the
        /// AudioSource that setupVolume adjusts.
        /// </summary>
        private static UnityEngine.Video.VideoPlayer createNewVideoPlayer()
        {

            var gameObject = new GameObject();

            UnityEngine.Video.VideoPlayer VideoPlayer = gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
            AudioSource AudioSource = gameObject.AddComponent<AudioSource>();

            VideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            VideoPlayer.source = VideoSource.Url;

            VideoPlayer.playOnAwake = false;
            AudioSource.playOnAwake = false;

            VideoPlayer.controlledAudioTrackCount = audioTrackCount;

            for (int i = 0; i <= audioTrackCount - 1; i++)
            {
                VideoPlayer.EnableAudioTrack(Convert.ToUInt16(i), false);
            }
            VideoPlayer.EnableAudioTrack(audioTrackNum, true);
            VideoPlayer.SetTargetAudioSource(audioTrackNum, AudioSource);

            VideoPlayer.renderMode = VideoRenderMode.RenderTexture;

            return VideoPlayer;
        }

        /// <summary>
        /// Runs on every scheduler update while the control is loaded.
        /// </summary>
        public void onUpdate()
        {
            if (_skipFrames > 0)
            {
                _skipFrames--;
                return;
            }

            CurrentTime = _videoPlayer.time;

            if (_captions != null)
            {
                // Captions follow the player time only while playing or dragging, so a paused
                // video keeps its last caption.
                if (_sliderManipulationInProgress || _videoPlayer.isPlaying)
                {
                    _captions.Seek(_videoPlayer.time);
                    Caption = _captions.Current.Content;
                }
            }

            // The slider is left alone during a drag so it does not jump away from the pointer; 30
            // s of a 120 s video gives 0.25.
            if (!_sliderManipulationInProgress && _videoPlayer.isPlaying)
            {
                _videoTrack.Value = (float)(CurrentTime / VideoLength);
            }
        }

        /// <summary>
        /// The casts rely on the commands being the RelayCommand instances made in the constructor;
        /// assigning another ICommand type makes this throw. Each call re-evaluates CanExecute so
        /// bound buttons update.
        /// </summary>
        private void updateCommands()
        {
            ((RelayCommand)PlayCommand).UpdateCanExecute();
            ((RelayCommand)PauseCommand).UpdateCanExecute();
            ((RelayCommand)RewindCommand).UpdateCanExecute();
        }
    }
}
