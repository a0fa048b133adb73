/// <summary>
/// Assign, add or subtract modes, followed by selection test delegates.
/// </summary>
public enum OPERATION_TYPE : int
{
    assign = 0x00,
    add = 0x01,
    sub = 0x02
}

public delegate bool SELECT_OBJECT_REQUIREMENT<T>(T obj);

public delegate bool SELECTION_REQUIRMENT<T>(params T[] selection);
