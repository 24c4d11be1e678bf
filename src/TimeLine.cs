using UnityEngine;

/// <summary>
/// A time slider of the GUI. Its knob "TimePassedButton" moves in local x from TimeButtonStartPos
/// (time 0) to TimeButtonEndPos (end of the drill). Dragging the knob or the bar moves it; on
/// release the playback jumps to that point.
/// </summary>
public class TimeLine : MonoBehaviour
{
    public float TimeButtonStartPos;
    public float TimeButtonEndPos;
    /// <summary>
    /// The slider of the video player rather than of the drill player.
    /// </summary>
    public bool FuerVideo;

    private Transform knopf;
    private Vector3 knopfGroesse;
    private TimeLineState state;
    private ScreenTouchObjectHit screenTouchScript;
    private InputHandler inputScript;
    private float mausX;

    /// <summary>
    /// Run again whenever the GUI was stretched: the knob keeps its shape by countering the GUI's
    /// x scale.
    /// </summary>
    public void InitializeTimeLineBounds()
    {
        if (knopf == null)
        {
            knopf = transform.Find("TimePassedButton");
            knopfGroesse = knopf.localScale;
            screenTouchScript = new ScreenTouchObjectHit("CreatorGUICamCustom");
            inputScript = Singleton<InputHandler>.Instance;
        }
        float guiX = Singleton<CreatorGUI>.Instance.transform.localScale.x;
        knopf.localScale = new Vector3(knopfGroesse.x / guiX, knopfGroesse.y, knopfGroesse.z);
    }

    public TimeLineState GetTimeLineState()
    {
        return state;
    }

    /// <summary>
    /// Puts the knob at the time, as a share of the drill's length. A knob held by the user stays
    /// where it is held.
    /// </summary>
    public void UpdateSliderDistanceAufMaxZeit(float parZeit)
    {
        if (knopf == null)
        {
            InitializeTimeLineBounds();
        }
        if (state == TimeLineState.NOT_TOUCHED)
        {
            setKnopfX(GetPositionFuer(parZeit / Singleton<SpielfeldLogik>.Instance.GetMaxZeit()));
        }
    }

    /// <summary>
    /// The local x on the bar of a share of its length, 0 at the start and 1 at the end.
    /// </summary>
    public float GetPositionFuer(float parAnteil)
    {
        return TimeButtonStartPos + parAnteil * (TimeButtonEndPos - TimeButtonStartPos);
    }

    private void setKnopfX(float parX)
    {
        Vector3 position = knopf.localPosition;
        position.x = Mathf.Min(Mathf.Max(parX, Mathf.Min(TimeButtonStartPos, TimeButtonEndPos)), Mathf.Max(TimeButtonStartPos, TimeButtonEndPos));
        knopf.localPosition = position;
    }

    protected virtual void Update()
    {
        if (knopf == null)
        {
            return;
        }
        switch (state)
        {
            case TimeLineState.NOT_TOUCHED:
                if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP)
                {
                    if (screenTouchScript.CheckIfRayHitSomething() && (screenTouchScript.GetHitTransform() == knopf || screenTouchScript.GetHitTransform() == transform))
                    {
                        state = TimeLineState.TOUCHED;
                        mausX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;
                    }
                }
                break;
            case TimeLineState.TOUCHED:
                if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED)
                {
                    state = TimeLineState.NOT_TOUCHED;
                    float anteil = (knopf.localPosition.x - TimeButtonStartPos) / (TimeButtonEndPos - TimeButtonStartPos);
                    if (FuerVideo)
                    {
                        Singleton<PlayVideoLogic>.Instance.Touched_Slider(anteil);
                    }
                    else
                    {
                        Singleton<PlayAnimationLogic>.Instance.Touched_Slider(anteil);
                    }
                }
                else
                {
                    // The drag is measured in world units and turned into the bar's local units.
                    float neuesMausX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;
                    setKnopfX(knopf.localPosition.x + (neuesMausX - mausX) / Singleton<CreatorGUI>.Instance.transform.localScale.x);
                    mausX = neuesMausX;
                }
                break;
        }
    }
}
