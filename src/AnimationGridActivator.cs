/*
 * Shows one configured set of objects at a time, chosen by the integer part of a tracked object's
 * local position on one axis. Awake hides every object in m_Objects and builds a lookup from
 * parameter value to State. Each Update reads the parameter, and when it has changed and a State
 * exists for it, SetState activates the objects whose indices that State lists and deactivates the
 * rest. Values with no State leave the current selection as it is.
 */
using System.Collections.Generic;

using UnityEngine;

public class AnimationGridActivator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ParameterObject = null;
    [SerializeField]
    private ParameterAxis m_ParameterAxis = ParameterAxis.X;
    [SerializeField]
    private GameObject[] m_Objects = null;
    [SerializeField]
    private State[] m_StatesInfo = null;

    /// <summary>
    /// Built from m_StatesInfo in InitDictionary; the first State with a given m_Parameter is kept
    /// and later duplicates are ignored.
    /// </summary>
    private Dictionary<int, State> m_States = new Dictionary<int, State>();
    /// <summary>
    /// Parameter of the last applied State; starting at -1 lets any other matching value be applied
    /// on the first Update.
    /// </summary>
    private int m_CurrentParameter = -1;

    /**************************************/
    void Awake()
    {
        if( m_Objects == null )
        {
            m_Objects = new GameObject[ 0 ];
        }

        if( m_StatesInfo == null )
        {
            m_StatesInfo = new State[ 0 ];
        }

        for( int i = 0; i < m_Objects.Length; ++i )
        {
            m_Objects[ i ].SetActive( false );
        }

        InitDictionary();
    }

    /**************************************/
    void Update()
    {
        UpdateState();
    }

    /**************************************/
    void InitDictionary()
    {
        for( int i = 0; i < m_StatesInfo.Length; i++ )
        {
            // A null list becomes an empty one so that SetState can call Contains; a State with no
            // indices hides every object.
            if( m_StatesInfo[ i ].m_ActivatedObjects == null )
            {
                m_StatesInfo[ i ].m_ActivatedObjects = new List<int>();
            }

            if( !m_States.ContainsKey( m_StatesInfo[ i ].m_Parameter ) )
            {
                m_States[ m_StatesInfo[ i ].m_Parameter ] = m_StatesInfo[ i ];
            }
        }
    }

    /**************************************/
    void UpdateState()
    {
        int parameter = GetParameter();

        if( m_CurrentParameter != parameter && m_States.ContainsKey( parameter ) )
        {
            SetState( m_States[ parameter ] );
        }
    }

    /**************************************/
    int GetParameter()
    {
        if( m_ParameterObject != null )
        {
            int parameter = -1;

            if( m_ParameterAxis == ParameterAxis.X )
            {
                // The cast truncates toward zero, so 2.9 gives 2 and -0.5 gives 0.
                parameter = ( int )m_ParameterObject.transform.localPosition.x;
            }
            else if( m_ParameterAxis == ParameterAxis.Y )
            {
                parameter = ( int )m_ParameterObject.transform.localPosition.y;
            }
            else if( m_ParameterAxis == ParameterAxis.Z )
            {
                parameter = ( int )m_ParameterObject.transform.localPosition.z;
            }

            return parameter;
        }
        else
        {
            return -1;
        }
    }

    /**************************************/
    void SetState( State i_State )
    {
        if( i_State != null &&
            m_StatesInfo != null )
        {
            for( int i = 0; i < m_Objects.Length; ++i )
            {
                // Indices refer to positions in m_Objects; a list of [0, 2] activates the first
                // and third objects and deactivates all others.
                m_Objects[ i ].SetActive( i_State.m_ActivatedObjects.Contains( i ) );
            }
        }

        m_CurrentParameter = i_State.m_Parameter;
    }

    /**************************************/
    public enum ParameterAxis
    {
        X, Y, Z
    }
    [System.Serializable]
    public class State
    {
        public int m_Parameter = -1;
        public List<int> m_ActivatedObjects = new List<int>();
    }
}
