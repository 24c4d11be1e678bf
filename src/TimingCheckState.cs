/// <summary>
/// States of a timing check: inactive, selected, active, or fixed in place.
/// </summary>
public enum TimingCheckState { INACTIVE, SELECTED, ACTIVE, STAY_FIX };
