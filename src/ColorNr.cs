/// <summary>
/// Colour slots of ColorSetter (Color1, Color2, Color3) by what the GUI buttons show in them.
/// </summary>
public static class ColorNr
{
    public const int BLACK = 1;
    public const int RED = 2;
    public const int WHITE = 3;
}
