/// <summary>
/// Kind of door a marker or placed door stands for.
/// </summary>
public enum DOORTYPES
{
    NORMAL
}
