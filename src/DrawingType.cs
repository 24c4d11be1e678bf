/// <summary>
/// Shapes a drawing can take: line, square, circle, free-hand stroke or text.
/// </summary>
public enum DrawingType { Line, Square, Circle, FreeDraw, Text };
