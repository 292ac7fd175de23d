/// <summary>
/// A horizontal run of pixels still to scan by the flood fill, and the side ("init", "up" or
/// "down") it was reached from.
/// </summary>
public class FloodLine
{
    public int startPixel;
    public int endPixel;
    public string comeFrom;

    public FloodLine(int startPixel, int endPixel, string comeFrom)
    {
        this.startPixel = startPixel;
        this.endPixel = endPixel;
        this.comeFrom = comeFrom;
    }
}
