/// <summary>
/// Animation kinds: four shot types, two pass directions, NONE, then idle poses for skating forward
/// or backward and standing ready, each with or without the puck.
/// </summary>
public enum AnimationType
{
    SHOOT_WRIST,
    SHOOT_SNAP,
    SHOOT_SLAP,
    SHOOT_BACK,
    PASS_LEFT,
    PASS_RIGHT,
    NONE,

    //Idle
    SKATE_FWD_WITH_PUCK,
    SKATE_FWD_WITHOUT_PUCK,
    SKATE_BWD_WITH_PUCK,
    SKATE_BWD_WITHOUT_PUCK,
    STAND_READY,
    STAND_READY_WITH_PUCK
}
