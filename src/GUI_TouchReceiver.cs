/*
 * Turns a press that GUI_TouchSender hands over into SendMessage calls on ReferencedObj, using a
 * per-frame state machine. StartInteraction arms it in DOWN. Update sends the Down message and
 * waits in HOLD until a release (SELECT) or until the ray stops hitting this transform (UP), then
 * sends the matching message. EndInteraction then returns control to the sender through
 * Reactivate.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_TouchReceiver : MonoBehaviour
{

    public GameObject ReferencedObj;
    public string DownMethodName;
    public string UpMethodName;
    public string SelectMethodName;
	
	private bool on;
	private ButtonState state;
	
	private InputHandler inputScript;
	private ScreenTouchObjectHit screenTouchScript;
	
    // Use this for initialization
    void Start () 
	{
		inputScript = Singleton<InputHandler>.Instance;
		screenTouchScript = new ScreenTouchObjectHit("CreatorGUICamCustom");
		state = ButtonState.NONE;
		
		if (ReferencedObj == null )
			Debug.LogError ("Achtung, reference Objekt muss hinzugefügt werden!");
	}
	
	/// <summary>
	/// Each SendMessage_ method passes this receiver as the argument; RequireReceiver makes Unity
	/// log an error if no component on ReferencedObj has the named method.
	/// </summary>
	public void SendMessage_DOWN()
	{
		if ( ReferencedObj != null && (DownMethodName.Length > 0) )
			ReferencedObj.SendMessage( DownMethodName, this, SendMessageOptions.RequireReceiver);
	}

	public void SendMessage_UP()
	{
		if ( ReferencedObj != null  && (UpMethodName.Length > 0) )
			ReferencedObj.SendMessage( UpMethodName, this, SendMessageOptions.RequireReceiver);
	}

	public void SendMessage_SELECT()
	{	
		if ( ReferencedObj != null  && (SelectMethodName.Length > 0) )
			ReferencedObj.SendMessage( SelectMethodName, this, SendMessageOptions.RequireReceiver);
	}	

	void Update () 
	{
		if (on)
		{
			switch (state)
			{
			case ButtonState.DOWN:
				//no down method to call
				if(DownMethodName.Length < 1)
				{
					// With no Down name, the press ends as SELECT on the next frame and never
					// reaches HOLD or UP.
					state = ButtonState.SELECT;
				}
				else
				{
					SendMessage_DOWN();
					state = ButtonState.HOLD;
					// A release already seen this frame goes straight to SELECT, so a quick tap
					// never waits in HOLD.
					if(inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED)
						state = ButtonState.SELECT;
				}
				break;
			case ButtonState.HOLD:		
				if(inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_FINISHED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP_RELEASED)
					state = ButtonState.SELECT;
				else
				{
					// Moving off this transform while held ends the press as UP, so Select is not
					// sent.
					if (!screenTouchScript.CheckIfRayHitsThis(this.transform))
						state = ButtonState.UP;
				}
				break;
			case ButtonState.UP:	
				SendMessage_UP();
				EndInteraction();
				break;	
			case ButtonState.SELECT:	
				SendMessage_SELECT();
				EndInteraction();
				break;	
			default:
				print("This case was not handled yet!");
				break;
			}
		}
	}
	
	public void StartInteraction()
	{
		on = true;
		state = ButtonState.DOWN;
	}

	public void EndInteraction()
	{
		state = ButtonState.NONE;
		on = false;
		Singleton<GUI_TouchSender>.Instance.Reactivate();
	}
	
	public bool GetOn()
	{
		return on;
	}
}
