/// <summary>
/// Steps of recording an action: selecting and dragging a player, choosing pass, shot or dump
/// targets, freezing, event editing, and drawing.
/// </summary>
public enum RecordActionState
{
    NO_SELECTED,
    PLAYER_SELECTED,
    BEING_DRAGGED,
    DRAG_RELEASED,
    SELECT_PASS_TO_OBJECT,
    SELECT_SHOOT_AT_OBJECT,
    SELECT_DUMP_IN_POS,
    INTERACTION_FREEZE,
    EVENT_MANIPULATION,
    DRAWING_SELECTED
    }
