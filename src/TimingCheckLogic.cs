using UnityEngine;

/// <summary>
/// The knob of the timing bar. Dragging it shows every player where it is at that time, so the
/// timing of the paths can be checked against each other; on release the board returns to the
/// editing picture and the knob to the start.
/// </summary>
public class TimingCheckLogic : MonoBehaviour
{
    private TimingCheckState state;
    private TimingLine timingLine;
    private ScreenTouchObjectHit screenTouchScript;
    private InputHandler inputScript;
    private Vector3 groesse;
    private float mausX;

    /// <summary>
    /// Run again whenever the GUI was stretched: the knob keeps its shape by countering the GUI's
    /// x scale.
    /// </summary>
    public void Init()
    {
        if (timingLine == null)
        {
            timingLine = transform.parent.GetComponent<TimingLine>();
            screenTouchScript = new ScreenTouchObjectHit("CreatorGUICamCustom");
            inputScript = Singleton<InputHandler>.Instance;
            groesse = transform.localScale;
        }
        transform.localScale = new Vector3(groesse.x / Singleton<CreatorGUI>.Instance.transform.localScale.x, groesse.y, groesse.z);
        zurueckZumStart();
    }

    public bool IstAktiv()
    {
        return state == TimingCheckState.ACTIVE;
    }

    private void zurueckZumStart()
    {
        state = TimingCheckState.INACTIVE;
        Vector3 position = transform.localPosition;
        position.x = timingLine.TimeButtonStartPos;
        transform.localPosition = position;
    }

    private void Update()
    {
        if (timingLine == null || timingLine.InteractionOn)
        {
            return;
        }
        SpielfeldLogik spielfeld = Singleton<SpielfeldLogik>.Instance;
        if (state != TimingCheckState.ACTIVE)
        {
            if ((inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP) && screenTouchScript.CheckIfRayHitsThis(transform))
            {
                state = TimingCheckState.ACTIVE;
                mausX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;
                spielfeld.AllePucksVisible(false);
            }
            return;
        }

        if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED)
        {
            zurueckZumStart();
            spielfeld.AlleSpielerBackToEditorState();
            spielfeld.AllePucksVisible(true);
            return;
        }

        float neuesMausX = screenTouchScript.GetCam().ScreenToWorldPoint(Input.mousePosition).x;
        Vector3 position = transform.localPosition;
        position.x = Mathf.Min(Mathf.Max(position.x + (neuesMausX - mausX) / Singleton<CreatorGUI>.Instance.transform.localScale.x, timingLine.TimeButtonStartPos), timingLine.TimeButtonEndPos);
        transform.localPosition = position;
        mausX = neuesMausX;

        float zeit = (position.x - timingLine.TimeButtonStartPos) / (timingLine.TimeButtonEndPos - timingLine.TimeButtonStartPos) * spielfeld.GetMaxZeit();
        spielfeld.BewegeAlleSpielerVorwaertsZurZeitAusser(zeit, -1);
        spielfeld.AlleDrawingsBlendenNachTiming(zeit);
    }
}
