/*
 * Drives a list of animator bool parameters together, writing the same value to each named one and
 * skipping null or empty names.
 */
using UnityEngine;

[System.Serializable]
public class AnimatorBoolsSet
{
    public Animator animator;
    public string[] animatorParametersBool;

    public void SetEnabled(bool set)
    {
        if (animator != null)
            foreach (var parameter in animatorParametersBool)
                if(parameter != null && parameter != string.Empty)
                    animator.SetBool(parameter, set);
    }
}
