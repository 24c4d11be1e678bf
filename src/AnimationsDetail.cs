/// <summary>
/// The time window in which a shot, pass or turn clip plays for the event at one waypoint.
/// </summary>
public class AnimationsDetail
{
    private readonly float startTime;
    private readonly float endTime;
    private readonly SpielerWegpunkt referenzSpielerWegpunkt;

    public AnimationsDetail(float parStartTime, float parEndTime, SpielerWegpunkt parWegpunkt)
    {
        this.startTime = parStartTime;
        this.endTime = parEndTime;
        this.referenzSpielerWegpunkt = parWegpunkt;
    }

    public float StartTime { get => startTime; }
    public float EndTime { get => endTime; }
    public OnIceEventType SpielerEventType { get => referenzSpielerWegpunkt.SpielerEvent.OnIceEventType; }
    public SpielerWegpunkt ReferenzSpielerWegpunkt { get => referenzSpielerWegpunkt; }
}
