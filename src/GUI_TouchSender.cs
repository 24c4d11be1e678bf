/*
 * Watches for the start of a click or tap and hands it to the GUI_TouchReceiver on the hit object,
 * then stays idle until that receiver calls Reactivate, so one receiver runs at a time.
 */
using UnityEngine;

public class GUI_TouchSender : Singleton<GUI_TouchSender>
{
	private InputHandler inputScript;
	private ScreenTouchObjectHit screenTouchScript;
	private GUI_TouchReceiver touchedReceiverScript;
	
    private bool on, hasReceiverScript;

    // Use this for initialization
    void Start () 
    {
		inputScript = Singleton<InputHandler>.Instance;
		screenTouchScript = new ScreenTouchObjectHit("CreatorGUICamCustom");
		on = true;
		hasReceiverScript = false;
		// InputHandler's on flag starts false, so without this call it produces no events.
		Singleton<InputHandler>.Instance.SetOn(true);
    }

    // Update is called once per frame
    void Update () 
    {
        if(on)
        {
			// Only the frame a press starts is checked, so dragging onto a receiver does not start
			// it.
			if(inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP)
			{
				if (screenTouchScript.CheckIfRayHitSomething())
				{
					if (screenTouchScript.GetHitTransform().GetComponent<GUI_TouchReceiver>() != null)
					{
						on = false;
						touchedReceiverScript = screenTouchScript.GetHitTransform().GetComponent<GUI_TouchReceiver>();
						hasReceiverScript = true;
						touchedReceiverScript.StartInteraction();
					}
				}
			}
        }
    }
	
	public void Reactivate()
	{
		on = true;
		touchedReceiverScript = null;
		hasReceiverScript = false;
	}
	
	public bool IsTouchReceiverActive()
	{
		// True only between a receiver's StartInteraction and its EndInteraction.
		return (hasReceiverScript && touchedReceiverScript.GetOn());
	}
}
