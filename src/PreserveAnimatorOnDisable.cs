/*
 * Keeps an Animator's Int, Float and Bool parameter values across a disable: OnAnimDisable must be
 * called before the object is disabled to snapshot them, and OnEnable writes them back and empties
 * the list. Trigger parameters are neither saved nor restored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreserveAnimatorOnDisable : MonoBehaviour {

    class AnimParam
    {
        public AnimatorControllerParameterType type;
        public string paramName;
        /// <summary>
        /// Boxed value, unboxed in OnEnable with a cast matching type; stays null for Trigger
        /// parameters.
        /// </summary>
        private object data;

        public AnimParam(Animator anim, string paramName, AnimatorControllerParameterType type)
        {
            this.type = type;
            this.paramName = paramName;
            switch (type)
            {
                case AnimatorControllerParameterType.Int:
                    data = anim.GetInteger(paramName);
                    break;
                case AnimatorControllerParameterType.Float:
                    data = anim.GetFloat(paramName);
                    break;
                case AnimatorControllerParameterType.Bool:
                    data = anim.GetBool(paramName);
                    break;
            }
        }

        public object getData()
        {
            return data;
        }
    }

    private Animator anim;
    private List<AnimParam> parms = new List<AnimParam>();

	void Awake ()
    {
        anim = GetComponent<Animator>();
    }

    public void OnAnimDisable()
    {
        // Appends without clearing, so two calls before OnEnable restore each parameter twice, the
        // later snapshot last.
        for (int i = 0; i < anim.parameters.Length; i++)
        {
            AnimatorControllerParameter parm = anim.parameters[i];
            AnimParam newParam = new AnimParam(anim, parm.name, parm.type);
            parms.Add(newParam);
        }
    }

    void OnEnable()
    {
        foreach (AnimParam parm in parms)
        {
            // Without a snapshot the list is empty and enabling changes nothing.
            switch (parm.type)
            {
                case AnimatorControllerParameterType.Int:
                    anim.SetInteger(parm.paramName, (int)parm.getData());
                    break;
                case AnimatorControllerParameterType.Float:
                    anim.SetFloat(parm.paramName, (float)parm.getData());
                    break;
                case AnimatorControllerParameterType.Bool:
                    anim.SetBool(parm.paramName, (bool)parm.getData());
                    break;
            }
        }

        // Clearing makes each snapshot apply to one enable only.
        parms.Clear();
    }

}
