/// <summary>
/// Tactic camera settings by how the board is seen. TOP looks straight down with the rink lying
/// across the screen, the view in which player labels lie flat.
/// </summary>
public static class ViewMode
{
    public const CameraSetting TOP = CameraSetting.DEFAULT;
}
