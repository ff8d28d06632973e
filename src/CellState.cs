/// <summary>
/// Four cell states, numbered 0 to 3 in the order declared, since none sets a value.
/// </summary>
public enum CellState
{
    empty,
    full,
    ad,
    noActive
}
