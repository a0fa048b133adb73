/// <summary>
/// Three ordered danger grades stored as ints, from low 0 to high 2.
/// </summary>
public enum DangerLevel : int
{
    low = 0,
    medium = 1,
    high = 2
}
