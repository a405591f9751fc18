// Stand-in for the Unity engine (UnityEngine.Animator and its parameter/state types): keeps parameters; a state change completes at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        [SerializeField] private string m_Name = "";
        [SerializeField] private AnimatorControllerParameterType m_Type = AnimatorControllerParameterType.Trigger;
        [SerializeField] private float m_DefaultFloat;
        [SerializeField] private int m_DefaultInt;
        [SerializeField] private bool m_DefaultBool;

        public string name { get { return m_Name; } set { m_Name = value; } }
        public AnimatorControllerParameterType type { get { return m_Type; } set { m_Type = value; } }
        public float defaultFloat { get { return m_DefaultFloat; } set { m_DefaultFloat = value; } }
        public int defaultInt { get { return m_DefaultInt; } set { m_DefaultInt = value; } }
        public bool defaultBool { get { return m_DefaultBool; } set { m_DefaultBool = value; } }
        public int nameHash { get { return Animator.StringToHash(m_Name); } }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPathHash;
        internal float m_Length;

        public int fullPathHash { get { return m_FullPathHash; } }
        // No clips play here: the current state is always at its end.
        public float normalizedTime { get { return 1f; } }
        public float length { get { return m_Length; } }
    }

    // A controller asset: its parameters, the behaviours on its states, and the animation events
    // its clips would send (a function sent to the animator's object on the frame after its trigger;
    // with no trigger, the default state's clip, started when the animator is enabled).
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class TriggerEvent
        {
            public string m_Trigger = "";
            public string m_Function = "";
        }

        [SerializeField] internal AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];
        [SerializeField] internal StateMachineBehaviour[] m_Behaviours = new StateMachineBehaviour[0];
        [SerializeField] internal TriggerEvent[] m_Events = new TriggerEvent[0];

        public RuntimeAnimatorController() { }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;

        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private int m_StateHash;
        private readonly List<string> m_PendingEvents = new List<string>();

        public static int StringToHash(string name)
        {
            // Stable across runs (string.GetHashCode is not).
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (m_Controller == null || m_Controller.m_Parameters == null) return new AnimatorControllerParameter[0];
                return (AnimatorControllerParameter[])m_Controller.m_Parameters.Clone();
            }
        }

        private AnimatorControllerParameter Declared(string name)
        {
            if (m_Controller == null || m_Controller.m_Parameters == null) return null;
            foreach (AnimatorControllerParameter p in m_Controller.m_Parameters)
                if (p != null && p.name == name) return p;
            return null;
        }

        public float GetFloat(string name)
        {
            float v;
            if (m_Floats.TryGetValue(name, out v)) return v;
            AnimatorControllerParameter p = Declared(name);
            return p != null ? p.defaultFloat : 0f;
        }

        public int GetInteger(string name)
        {
            int v;
            if (m_Ints.TryGetValue(name, out v)) return v;
            AnimatorControllerParameter p = Declared(name);
            return p != null ? p.defaultInt : 0;
        }

        public bool GetBool(string name)
        {
            bool v;
            if (m_Bools.TryGetValue(name, out v)) return v;
            AnimatorControllerParameter p = Declared(name);
            return p != null && p.defaultBool;
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        // The trigger is consumed by the state change it causes, which completes at once.
        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            ChangeState(StringToHash(name));
            m_Triggers.Remove(name);
            QueueEvents(name);
        }

        public void ResetTrigger(string name) { m_Triggers.Remove(name); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (stateNameHash != m_StateHash) ChangeState(stateNameHash);
        }

        public void Play(string stateName)
        {
            ChangeState(StringToHash(stateName));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_FullPathHash = m_StateHash;
            info.m_Length = 1f;
            return info;
        }

        public bool IsInTransition(int layerIndex) { return false; }

        private void ChangeState(int hash)
        {
            StateMachineBehaviour[] behaviours = m_Controller != null ? m_Controller.m_Behaviours : null;
            AnimatorStateInfo old = GetCurrentAnimatorStateInfo(0);
            m_StateHash = hash;
            if (behaviours == null || behaviours.Length == 0) return;
            AnimatorStateInfo now = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in behaviours)
                if (b != null) b.OnStateExit(this, old, 0);
            foreach (StateMachineBehaviour b in behaviours)
                if (b != null) b.OnStateEnter(this, now, 0);
        }

        // Enabled, the animator starts in its default state: that clip's events come as a trigger's.
        private void OnEnable()
        {
            QueueEvents("");
        }

        // Animation events of the clip a trigger starts: sent on the next frame (see Update).
        private void QueueEvents(string trigger)
        {
            if (m_Controller == null || m_Controller.m_Events == null) return;
            foreach (RuntimeAnimatorController.TriggerEvent e in m_Controller.m_Events)
                if (e != null && e.m_Trigger == trigger && !string.IsNullOrEmpty(e.m_Function))
                    m_PendingEvents.Add(e.m_Function);
        }

        // The engine's animation step (a message of the frame loop, like a script's Update): the
        // events of clips started before this frame reach the object's scripts; a stopped
        // animator (speed 0) holds them.
        private void Update()
        {
            if (m_PendingEvents.Count == 0 || m_Speed == 0f) return;
            string[] now = m_PendingEvents.ToArray();
            m_PendingEvents.Clear();
            foreach (string function in now)
                if (this != null && gameObject.activeInHierarchy) gameObject.SendMessage(function);
        }
    }
}
