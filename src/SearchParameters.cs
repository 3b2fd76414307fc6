/// <summary>
/// Bounds of a catalogue search; a bound left null does not limit it.
/// </summary>
public class SearchParameters
{
    public int[] objectTypes;
    public double? minAge;
    public double? maxAge;
    public double? maxMag;
    public double? maxDist;
}
