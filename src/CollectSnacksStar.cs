/// <summary>
/// Star objective for snack collecting that parses both values as integers before comparing, so
/// "10" counts as at least "9".
/// </summary>
public class CollectSnacksStar : StarObjective
{
    protected override bool MoreOrEqual(string i_Value1, string i_Value2)
    {
        // Convert.ToInt32 turns null into 0 and throws FormatException on text that isn't an
        // integer.
        return System.Convert.ToInt32(i_Value1) >= System.Convert.ToInt32(i_Value2);
    }

    protected override bool Less(string i_Value1, string i_Value2)
    {
        return System.Convert.ToInt32(i_Value1) < System.Convert.ToInt32(i_Value2);
    }
}
