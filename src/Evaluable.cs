/*
 * Generic MonoBehaviour base that compares two values of type T using an OperationType. Evaluate
 * dispatches to one protected virtual per operation, each returning true until a subclass
 * overrides it, and returns false for a value outside the enum. The enum numbers are chosen so
 * that negation gives the opposite comparison.
 */
using UnityEngine;

public class Evaluable< T > : MonoBehaviour
{
    public enum OperationType
    {
        Equal = 1
        , NotEqual = -1
        , MoreOrEqual = 2
        , More = 3
        , LessOrEqual = -3
        , Less = -2
    }

    public bool Evaluate( OperationType i_Operation, T i_Value1, T i_Value2 )
    {
        if( i_Operation == OperationType.Equal )
        {
            return Equal( i_Value1, i_Value2 );
        }
        else if( i_Operation == OperationType.NotEqual )
        {
            return NotEqual( i_Value1, i_Value2 );
        }
        else if( i_Operation == OperationType.More )
        {
            return More( i_Value1, i_Value2 );
        }
        else if( i_Operation == OperationType.MoreOrEqual )
        {
            return MoreOrEqual( i_Value1, i_Value2 );
        }
        else if( i_Operation == OperationType.Less )
        {
            return Less( i_Value1, i_Value2 );
        }
        else if( i_Operation == OperationType.LessOrEqual )
        {
            return LessOrEqual( i_Value1, i_Value2 );
        }

        return false;
    }

    public OperationType GetInvertOperation( OperationType i_Operation )
    {
        // Negation maps Equal 1 to NotEqual -1, More 3 to LessOrEqual -3 and MoreOrEqual 2 to Less
        // -2, so each inverse is the logical negation.
        return ( OperationType )( -( int )i_Operation);
    }

    protected virtual bool Equal( T i_Value1, T i_Value2 ) { return true; }
    protected virtual bool NotEqual( T i_Value1, T i_Value2 ) { return true; }

    protected virtual bool MoreOrEqual( T i_Value1, T i_Value2 ) { return true; }
    protected virtual bool More( T i_Value1, T i_Value2 ) { return true; }

    protected virtual bool LessOrEqual( T i_Value1, T i_Value2 ) { return true; }
    protected virtual bool Less( T i_Value1, T i_Value2 ) { return true; }
}
