/*
 * Mirrors the AVPro wrapper's public methods using Unity's VideoPlayer, with readiness read
 * directly from vp.isPrepared instead of from events. After LoadVideo and IsVideoReady, VideoInit
 * must be called to capture the frame count and pause. Until VideoInit runs, maxFrames is 0 and
 * every seek maps to frame 0.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoCreatorPlayer_Backup : Singleton<VideoCreatorPlayer_Backup>
{
    //Hiervon wird Updatevideo den Aktuellen Frame setzen
    VideoPlayer vp;
    ulong maxFrames;
    long currentFrame, seekedFrame;
    Camera videoCam;


    // Start is called before the first frame update
    void Start()
    {
        vp = GetComponent<VideoPlayer>();
        videoCam = GameObject.Find("Kameras/TaktikCam").GetComponent<Camera>();
    }

    public void UpdateVideoFrameTo(float time, float maxTime)
    {
        // Works the same way as the AVPro version: frameCount 240, maxTime 8, time 2 gives 240 / 8
        // * 2 = 60.
        seekedFrame = Mathf.RoundToInt((maxFrames / maxTime) * time);
        if (currentFrame != seekedFrame)
        {
            // Assigning frame makes the VideoPlayer seek to that frame.
            vp.frame = seekedFrame;
            currentFrame = seekedFrame;
        }
    }

    public void LoadVideo(string URL)
    {
        vp.url = URL;
        vp.Prepare(); //Video ist im Vorhinein verfügbar
    }

    public void LoadVideoForTesting()
    {
        vp.Prepare();
    }

    public void VideoInit()
    {
        currentFrame = 0;
        // maxFrames is only ever set here.
        maxFrames = vp.frameCount; //Highest frame we go in Synchro Mode
        vp.Pause();
    }

    public bool IsVideoReady()
    {
        return vp.isPrepared;
    }

    public void PauseVideoIfNotPaused()
    {
        // Here the player's own isPlaying state is used, so no local flag is kept.
        if (vp.isPlaying)
        {
            vp.Pause();
        }
        
    }
    public void PlayVideo()
    {
        vp.Play();
    }

    public float GetMaxTime()
    {
        return (float)vp.length;
    }

    public void ActivateCam(bool par)
    {
        if (videoCam.enabled != par)
        {
            videoCam.enabled = par;
        }
    }

    public void MuteVideo(bool par)
    {
        //Weil wir das VideoPlayer Plugin von Unity benutzen
        vp.SetDirectAudioMute(0, par);
        
    }

    public bool GetHasAudio()
    {
        if (vp.audioTrackCount > 0)
            return true;
        else
            return false;
    }

    public Vector2 GetLoadedVideoResolution()
    {
        // A resolution is reported as soon as a non-empty url is set, whether or not preparation
        // has finished.
        if (vp.url != "")
        {
            return new Vector2( (float)vp.width,(float) vp.height);
        }
        else
        {
            return new Vector2(0,0);
        }

            
    }

}
