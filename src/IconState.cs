/// <summary>
/// States of an icon: inactive, selected, being dragged, or fixed in place.
/// </summary>
public enum IconState { INACTIVE, SELECTED, DRAGGED, STAY_FIX };
