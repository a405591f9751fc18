/// <summary>
/// Star objective for good snacks eaten that compares the values as integers, so "12" counts as
/// more than "9".
/// </summary>
public class EatGoodSnacksStar : StarObjective
{
    protected override bool MoreOrEqual(string i_Value1, string i_Value2)
    {
        return System.Convert.ToInt32(i_Value1) >= System.Convert.ToInt32(i_Value2);
    }

    protected override bool Less(string i_Value1, string i_Value2)
    {
        return System.Convert.ToInt32(i_Value1) < System.Convert.ToInt32(i_Value2);
    }
}
