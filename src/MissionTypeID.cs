/// <summary>
/// Nests an ID enum with NONE at 0 and two named values at 2 and 3.
/// </summary>
public class MissionTypeID
{
    public enum ID
    {
        NONE = 0,
        Type_01 = 2,
        Type_02 = 3
    }
}
