/// <summary>
/// The three drawing tools, in lower case: line, stamp and fill.
/// </summary>
public enum DrawingModes { line, stamp, fill }
