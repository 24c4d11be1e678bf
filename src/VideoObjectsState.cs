/// <summary>
/// States of editing video objects: setting start or anchor positions, creating and selecting
/// lines, squares and circles, free drawing, text placement and rotation, exit, freeze, or none.
/// </summary>
public enum VideoObjectsState
{
    SET_NEW_STARTPOS,
    WAIT_TILL_GESTE_ENDED,
    INTERACTION_FREEZE,
    CREATE_DRAWING,
    LINE_STARTED,
    SQUARE_STARTED,
    CIRCLE_STARTED,
    LINE_SELECTED,
    SQUARE_SELECTED,
    CIRCLE_SELECTED,
    CREATE_DRAWING_FREE,
    FREEDRAWING_ON,
    TEXT_SELECTED,
    ROTATE_TEXT,
    SET_NEW_ANCHORPOS,
    EXIT_CREATOR_SHOWSHAPES,
    NONE
}
