/// <summary>
/// An object of a saved view, found again in the catalogue by type, names and constellation.
/// </summary>
public class SavedDSO
{
    public int Type { get; }
    public string Names { get; }
    public string Constellation { get; }
    public bool ManuallyLabeled { get; }

    public SavedDSO(int type, string names, string constellation, bool manuallyLabeled)
    {
        Type = type;
        Names = names;
        Constellation = constellation;
        ManuallyLabeled = manuallyLabeled;
    }
}
