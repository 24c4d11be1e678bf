/*
 * Shows or hides all children of this object as one message layer, with "Text" set only when
 * shown, and pauses the running creator mode while it is up. SetOn notes whether the layer was
 * already on before it changes state. It calls modusAnhalten only when the layer goes from off to
 * on or back, so a second message over one already shown does not freeze the mode twice.
 */
using UnityEngine;

/// <summary>
/// A message over the board ("Text" with its background below this object), e.g. while the
/// window is resized. While it shows, the running mode takes no input.
/// </summary>
public class PopUpLayer : Singleton<PopUpLayer>
{
    private PopupState state = PopupState.OFF;

    public void SetOn(bool par, PopupState parState, string parText)
    {
        // Read before state changes. For example, going from one shown state to another gives
        // warAn true and par true, so no freeze call follows.
        bool warAn = state != PopupState.OFF;
        state = par ? parState : PopupState.OFF;
        foreach (Transform kind in transform)
        {
            kind.gameObject.SetActive(par);
        }
        if (par)
        {
            transform.Find("Text").GetComponent<TextMesh>().text = parText;
        }
        if (par != warAn)
        {
            modusAnhalten(par);
        }
    }

    private static void modusAnhalten(bool par)
    {
        // Creator states not listed here are not frozen.
        switch (Singleton<CreatorGUI>.Instance.GetCreatorState())
        {
            case CreatorState.OBJECT_CREATOR:
            case CreatorState.VIDEO_OBJECTS:
                Singleton<ObjectCreatorLogic>.Instance.SetInteractionFreeze(par);
                break;
            case CreatorState.RECORD_ACTION:
            case CreatorState.VIDEO_TIMINGS:
                Singleton<RecordActionLogic>.Instance.SetInteractionFreeze(par);
                break;
            case CreatorState.PLAY_ANIMATION:
            case CreatorState.PLAYER:
            case CreatorState.MOBILE_PLAYER:
                Singleton<PlayAnimationLogic>.Instance.SetInterActionFreeze(par);
                break;
            case CreatorState.PLAY_VIDEO:
            case CreatorState.VIDEO_PLAYER:
            case CreatorState.MOBILE_VIDEO_PLAYER:
                Singleton<PlayVideoLogic>.Instance.SetInterActionFreeze(par);
                break;
        }
    }
}
