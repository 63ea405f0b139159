/// <summary>
/// The side of its room a door faces.
/// </summary>
public enum DOORDIRECTION
{
    NORTH,
    EAST,
    SOUTH,
    WEST
}
