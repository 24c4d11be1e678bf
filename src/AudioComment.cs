using UnityEngine;

/// <summary>
/// The coach's spoken comment on a drill: recorded from the microphone while the drill plays and
/// played back through the AudioSource on CREATOR from the point the playback is at.
/// </summary>
public class AudioComment : Singleton<AudioComment>
{
    private const int FREQUENZ = 44100;

    private AudioSource audioSource;
    private AudioClip clip;
    private AudioClip aufnahme;

    public void Init()
    {
        audioSource = Singleton<CreatorControl>.Instance.GetComponent<AudioSource>();
    }

    public void LoadAudio(AudioClip par)
    {
        PausePlay();
        clip = par;
        audioSource.clip = par;
    }

    public void ClearAudio()
    {
        JustStopRecording();
        LoadAudio(null);
    }

    public AudioClip GetAudioClip()
    {
        return clip;
    }

    public bool GetHasARecord()
    {
        return clip != null;
    }

    /// <summary>
    /// Records from the default microphone for the given seconds at most.
    /// </summary>
    public void StartRecording(int parSekunden)
    {
        PausePlay();
        aufnahme = Microphone.Start(null, false, parSekunden, FREQUENZ);
    }

    /// <summary>
    /// The recording becomes the comment; without a running recording nothing changes.
    /// </summary>
    public void StopRecordingAndSave()
    {
        if (aufnahme != null)
        {
            Microphone.End(null);
            LoadAudio(aufnahme);
            aufnahme = null;
        }
    }

    /// <summary>
    /// Drops a running recording and keeps the comment there was.
    /// </summary>
    public void JustStopRecording()
    {
        if (aufnahme != null)
        {
            Microphone.End(null);
            Destroy(aufnahme);
            aufnahme = null;
        }
    }

    /// <summary>
    /// Plays the comment from a time of the drill; past its end nothing plays.
    /// </summary>
    public void PlayAudioFrom(float parZeit)
    {
        if (clip != null && parZeit < (float)clip.samples / clip.frequency)
        {
            audioSource.time = parZeit;
            audioSource.Play();
        }
    }

    public void PausePlay()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Pause();
        }
    }

    public void SetVolumeMute(bool par)
    {
        audioSource.volume = par ? 0f : 1f;
    }
}
