/*
 * Wraps an AVPro MediaPlayer on the same GameObject as a singleton, so other code can load a
 * video, scrub it to a given time, play, pause, mute and toggle a camera. Start caches the player
 * and camera and subscribes HandleEvent. Start must run before any other call. HandleEvent sets
 * readiness and the frame count when the player reports ReadyToPlay. Until then maxFrames stays 0,
 * so UpdateVideoFrameTo should wait for IsVideoReady.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using UnityEngine.Events;

public class VideoCreatorPlayer_AvPro : Singleton<VideoCreatorPlayer_AvPro>
{
    //Hiervon wird Updatevideo den Aktuellen Frame setzen
    MediaPlayer mp;
    int maxFrames;
    int currentFrame;
    int seekedFrame;
    Camera videoCam;
    

    bool isPlaying;
    bool isReadyToPlay;

    // Start is called before the first frame update
    void Start()
    {
        mp = GetComponent<MediaPlayer>();
        // The camera is looked up once, by its path in the scene hierarchy.
        videoCam = GameObject.Find("Kameras/TaktikCam").GetComponent<Camera>();

        //Event Setup
        GetComponent<MediaPlayer>().Events.AddListener(HandleEvent);
        //Hier können dann Events hinzugefügt werden
    }

    

    void HandleEvent(MediaPlayer mp, MediaPlayerEvent.EventType eventType, ErrorCode code)
    {
        //Hier können dann Events behandelt werden
        switch (eventType)
        {
            case MediaPlayerEvent.EventType.Error:
                //Error Handling
                Debug.LogError("Error: " + code.ToString());
                break;
            case MediaPlayerEvent.EventType.ReadyToPlay:
                isReadyToPlay = true;
                // This is the only place maxFrames is set, so it keeps the value from the last
                // loaded video until the next ReadyToPlay.
                maxFrames = mp.Info.GetMaxFrameNumber(0);
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                isPlaying = false;
                break;
            default:
                break;

        }
    }

    public void UpdateVideoFrameTo(float time, float maxTime)
    {
        // Maps a time within 0..maxTime linearly onto a frame, e.g. maxFrames 300, maxTime 10,
        // time 2.5 gives 300 / 10 * 2.5 = 75.
        seekedFrame = Mathf.RoundToInt(maxFrames / maxTime * time);
        // Seeks only when the target frame changes, so repeated calls at the same time cost
        // nothing.
        if (currentFrame != seekedFrame)
        {
            mp.Control.SeekToFrame(seekedFrame);
            currentFrame = seekedFrame;
        }
            
        
    }

    public void LoadVideo(string URL)
    {
        mp.OpenMedia(MediaPathType.AbsolutePathOrURL, URL, false);
    }

    public void LoadVideoForTesting()
    {
        mp.OpenMedia(false);
    }

    /// <summary>
    /// Clears the flags but not maxFrames.
    /// </summary>
    public void VideoPlayerReset()
    {
        currentFrame = 0;
        isPlaying = false;
        isReadyToPlay = false;
    }

    public bool IsVideoReady()
    {
        return isReadyToPlay;
    }

    public void PauseVideoIfNotPaused()
    {
        // Checks the local flag, which only PlayVideo sets and which this method and
        // FinishedPlaying clear, rather than asking the player.
        if (isPlaying)
        {
            mp.Pause();
            isPlaying = false;
        }
        
    }
    public void PlayVideo()
    {
        mp.Play();
        isPlaying = true;
    }

    public float GetMaxTime()
    {
        return (float)mp.Info.GetDuration();
    }

    public void ActivateCam(bool par)
    {
        // Writes enabled only when the requested state differs from the current one.
        if (videoCam.enabled != par)
        {
            videoCam.enabled = par;
        }
    }

    public void MuteVideo(bool par)
    {
        mp.AudioMuted = par;
    }

    public bool GetHasAudio()
    {
        if (mp.AudioTracks.GetAudioTracks().Count  > 0)
            return true;
        else
            return false;
    }

    public Vector2 GetLoadedVideoResolution()
    {
        if (mp.MediaOpened)
        {
            return new Vector2(mp.Info.GetVideoWidth(), mp.Info.GetVideoHeight());
        }
        else
        {
            print("Achtung, kein Video Offen");
            // With no media open, (0, 0) is returned after a console note.
            return new Vector2(0, 0);
        }



    }
}
