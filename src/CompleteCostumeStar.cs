/*
 * Star objective for costumes. A value counts as equal when it contains the target as a substring,
 * and the argument shown to players is read as a localized costume string.
 */
using DRAVATRO;

public class CompleteCostumeStar : StarObjective
{
    protected override bool Equal(string i_Value1, string i_Value2)
    {
        return i_Value1.Contains(i_Value2);
    }

    protected override bool NotEqual(string i_Value1, string i_Value2)
    {
        return !i_Value1.Contains(i_Value2);
    }

    public override string GetFormattedArgument(string i_Argument)
    {
        // The key is the fixed prefix joined to the raw argument.
        return LocalizationManager.Instance.GetString("id_Costume_" + i_Argument);
    }
}
