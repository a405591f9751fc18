/*
 * Moves a transform with random wandering: each Manipulation draws a random target for position,
 * rotation or scale and applies it at once in Init; when looping, it draws a new target every
 * m_Time seconds and eases toward it each frame. Awake and PoolOnStart both run Init, which
 * captures the current local position and rotation as the base. Non-looping manipulations never
 * change after that first jump.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManipulation : MonoBehaviour
{
    [System.Serializable]
    public class Manipulation
    {
        public enum Type
        {
            /// <summary>
            /// None matches no case in Init or Update, leaving the transform untouched.
            /// </summary>
            None = -1,
            Position,
            Rotation,
            Scale
        }

        /// <summary>
        /// Single-axis bits; the combined values are their ORs, so RandomVector's bit tests find
        /// each included axis.
        /// </summary>
        [System.Flags]
        public enum Axis
        {
            X_Axis = 1 << 0,
            Y_Axis = 1 << 1,
            Z_Axis = 1 << 2,

            XY_Axis = (1 << 0) | (1 << 1),
            XZ_Axis = (1 << 0) | (1 << 2),
            YZ_Axis = (1 << 1) | (1 << 2),

            XYZ_Axis = (1 << 0) | (1 << 1) | (1 << 2)
        }

        public Type m_Type;
        public bool m_Loop;
        public bool m_Sway;
        public Axis m_Axis = Axis.XYZ_Axis;

        /// <summary>
        /// With m_Sway on, each draw flips this so targets alternate between m_Range1 and m_Range2;
        /// without it, m_Range1 is always used.
        /// </summary>
        private bool m_FirstRange = true;

        /// <summary>
        /// Each range holds the minimum in x and the maximum in y for Random.Range.
        /// </summary>
        public Vector2 m_Range1;
        public Vector2 m_Range2;

        public float m_Time;
        public float m_Speed;

        private float m_Timer;

        private Vector2 m_TempRange;
        private Vector3 m_RandomVector;
        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;

        private Transform m_Object;

        public void Init(Transform i_Object)
        {
            m_Object = i_Object;
            m_InitialPosition = m_Object.localPosition;
            m_InitialRotation = m_Object.localRotation;

            // Starts the interval clock now so the first new target comes m_Time seconds after
            // Init.
            if (m_Loop)
            {
                m_Timer = Time.time;
            }
            RandomVector();

            switch (m_Type)
            {
                case Type.Position:
                    // Position is an offset from the captured start, while rotation and scale are
                    // set to the drawn values directly.
                    m_Object.localPosition = m_InitialPosition + m_RandomVector;
                    break;
                case Type.Rotation:
                    m_Object.localRotation = Quaternion.Euler(m_RandomVector);
                    break;
                case Type.Scale:
                    m_Object.localScale = m_RandomVector;
                    break;
            }
        }

        public void Update()
        {
            // With m_Time at 0 or below, a new target is drawn every frame.
            if (Time.time - m_Timer >= m_Time)
            {
                RandomVector();
                m_Timer = Time.time;
            }

            switch (m_Type)
            {
                case Type.Position:
                    // Each frame covers the fraction m_Speed × deltaTime of the remaining gap:
                    // speed 3 at 60 fps closes 5% per frame, slowing near the target; Lerp clamps
                    // the fraction at 1, which snaps.
                    m_Object.localPosition = Vector3.Lerp(m_Object.localPosition, m_InitialPosition + m_RandomVector, m_Speed * Time.deltaTime);
                    break;
                case Type.Rotation:
                    m_Object.localRotation = Quaternion.Lerp(m_Object.localRotation, m_InitialRotation * Quaternion.Euler(m_RandomVector), m_Speed * Time.deltaTime);
                    break;
                case Type.Scale:
                    m_Object.localScale = Vector3.Lerp(m_Object.localScale, m_RandomVector, m_Speed * Time.deltaTime);
		    break;
            }
        }

        private void RandomVector()
        {
            // Each enabled axis is drawn independently; disabled axes get 0, meaning no offset or
            // extra angle.
            if (m_Type == Type.Position || m_Type == Type.Rotation)
            {
                m_TempRange = m_FirstRange == true ? m_Range1 : m_Range2;
                if (m_Sway)
                {
                    m_FirstRange = !m_FirstRange;
                }
                float x = 0;
                float y = 0;
                float z = 0;

                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
                {
                    x = Random.Range(m_TempRange.x, m_TempRange.y);
                }

                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
                {
                    y = Random.Range(m_TempRange.x, m_TempRange.y);
                }

                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
                {
                    z = Random.Range(m_TempRange.x, m_TempRange.y);
                }

                m_RandomVector.x = x;
                m_RandomVector.y = y;
                m_RandomVector.z = z;
            }
            else
            {
                // Scale draws one value shared by all enabled axes, and disabled axes keep 1:
                // XY_Axis with range (0.8, 1.2) and a draw of 1.1 gives (1.1, 1.1, 1).
                m_TempRange = m_FirstRange == true ? m_Range1 : m_Range2;
                if (m_Sway)
                {
                    m_FirstRange = !m_FirstRange;
                }

                m_RandomVector = Vector3.one;
                float random = Random.Range(m_TempRange.x, m_TempRange.y);


                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
                {
                    m_RandomVector.x = random;
                }

                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
                {
                    m_RandomVector.y = random;
                }

                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
                {
                    m_RandomVector.z = random;
                }
            }
        }
    }

    private Transform m_Transform;

    public List<Manipulation> m_Manipulations = new List<Manipulation>();

    void Awake()
    {
        m_Transform = transform;

        foreach (Manipulation manipulation in m_Manipulations)
        {
            manipulation.Init(m_Transform);
        }

    }

    /// <summary>
    /// Re-runs Init for reuse, re-capturing the current pose as the base and restarting each loop
    /// timer.
    /// </summary>
    void PoolOnStart()
    {
        foreach (Manipulation manipulation in m_Manipulations)
        {
            manipulation.Init(m_Transform);
        }
    }

    void Update()
    {
        foreach (Manipulation manipulation in m_Manipulations)
        {
            if (manipulation.m_Loop)
            {
                manipulation.Update();
            }
        }
    }

}
