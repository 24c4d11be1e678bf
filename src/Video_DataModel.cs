/*
 * Serializable models for a video's start and end times and its list of pauses, where each pause
 * has its own start and end. A time of -1 means it is unset.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Start and end time of a pause.
/// </summary>
[System.Serializable]
public class PauseEvent
{
    private float startPause = -1;
    private float endPause = -1;

    public PauseEvent()
    {
    }

    public PauseEvent(float parStartPause, float parEndPause)
    {
        this.startPause = parStartPause;
        this.endPause = parEndPause;
    }

    public float StartPause { get => startPause; set => startPause = value; }
    public float EndPause { get => endPause; set => endPause = value; }
}

/// <summary>
/// Start and end time of a video with its pause events.
/// </summary>
[System.Serializable]
public class Video_DataModel
{
    private float startTime = -1;
    private float endTime = -1;
    /// <summary>
    /// Only the two-argument constructor creates this list. The parameterless constructor leaves it
    /// null until PauseEventsListe is assigned.
    /// </summary>
    private List<PauseEvent> pauseEventsListe;

    public Video_DataModel()
    {
    }

    public Video_DataModel(float parStartTime, float parEndTime)
    {
        this.startTime = parStartTime;
        this.endTime = parEndTime;
        this.pauseEventsListe = new List<PauseEvent>();
    }

    public float StartTime { get => startTime; set => startTime = value; }
    public float EndTime { get => endTime; set => endTime = value; }
    /// <summary>
    /// Pauses are added through the returned list itself, and the setter replaces the whole list.
    /// </summary>
    public List<PauseEvent> PauseEventsListe { get => pauseEventsListe; set => pauseEventsListe = value; }
}
