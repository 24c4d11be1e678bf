/// <summary>
/// Keyboard-triggered actions: debug and save commands, stepping by one or ten, drag, zoom and GUI
/// toggles, playback, test commands, free-fly movement in six directions, and seven numbered
/// options Option_0 to Option_6.
/// </summary>
public enum KeyboardEvent
{
    NOTHING,
    DEBUG_OBJECT,
    FIX_DEBUG_OBJECT,
    SAVE_DATAMODEL_TO_FILE,
    NEXT,
    BACK,
    NEXT_10,
    BACK_10,
    DRAG,
    ZOOM,
    HIDE_GUI,
    PLAY,
    REWIND,
    TEST_CALCULATION_HELPER,
    SAVE_AUDIO_TEST,
    LOAD_AUDIO_TEST,
    COUNT_FONTS,
    RELOAD_RATIO,
    FREE_FLY_MODE,
    LEFT,
    RIGHT,
    FORWARD,
    BACKWARDS,
    UP,
    DOWN,
    Option_0,
    Option_1,
    Option_2,
    Option_3,
    Option_4,
    Option_5,
    Option_6
}
