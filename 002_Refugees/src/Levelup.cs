/// <summary>
/// Holds two point counts, one for pawns and one for the group.
/// </summary>
public struct Levelup
{
    public int pawnsPoints;
    public int groupPoints;

    public Levelup(int pawnsPoints, int groupPoints)
    {
        this.pawnsPoints = pawnsPoints;
        this.groupPoints = groupPoints;
    }
}
