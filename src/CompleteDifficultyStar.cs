/// <summary>
/// Star objective that matches difficulty values by exact, case-sensitive string equality.
/// </summary>
public class CompleteDifficultyStar : StarObjective
{
    protected override bool Equal(string i_Value1, string i_Value2)
    {
        return i_Value1 == i_Value2;
    }

    protected override bool NotEqual(string i_Value1, string i_Value2)
    {
        return i_Value1 != i_Value2;
    }
}
