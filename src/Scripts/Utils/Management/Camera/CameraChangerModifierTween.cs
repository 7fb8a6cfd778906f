using UnityEngine;
using DG.Tweening;

/// <summary>
/// Change the modifier of this camera based on a trigger.
/// </summary>
public class CameraChangerModifierTween : CameraChangerModifier, ISwitchable {
    /// <summary>
    /// Value of the property if the test ran by the receiver is negative.
    /// Also value of the property at Start if <see cref="onStart"/> is set to WhatToDo.SetOff.
    /// </summary>
    public float offValue;
    /// <summary>
    /// Value of the property if the test ran by the receiver is positive.
    /// Also value of the property at Start if <see cref="onStart"/> is set to WhatToDo.SetOn.
    /// </summary>
    public float onValue;
    /// <summary>
    /// Ease of how the value will change from one point to another.
    /// </summary>
    public Ease ease = Ease.InOutCirc;
    /// <summary>
    /// Time that each tween will take.
    /// </summary>
    public float duration;

    [Space]
    public WhatToDo onStart;

    private void Start() {
        Do(onStart);
    }

    /// <summary>
    /// Variable used to define the kind of action this script is going to do.
    /// </summary>
    public enum WhatToDo {
        SetOn,
        SetOff,
        Do_Nothing
    }

    /// <summary>
    /// Does the action indicated by parameter.
    /// </summary>
    /// <param name="thing">Action to be done.</param>
    public void Do(WhatToDo thing) {
        switch (thing) {
            case WhatToDo.SetOn:
                ModifyFloat(onValue);
                break;
            case WhatToDo.SetOff:
                ModifyFloat(offValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Tweens the value of the float to a new value.
    /// </summary>
    /// <param name="value">Value that would be the target of the tween.</param>
    public void TweenTo(float value) {
        DOTween.To(GetFloat, ModifyFloat, value, duration).SetEase(ease);
    }

    /// <summary>
    /// Tweens the value of the float corresponding to <see cref="WhatToDo"/>.
    /// </summary>
    /// <param name="thing"><see cref="WhatToDo"/> of what should be the object of the tween.</param>
    public void TweenTo(WhatToDo thing) {
        switch (thing) {
            case WhatToDo.SetOn:
                TweenTo(onValue);
                break;
            case WhatToDo.SetOff:
                TweenTo(offValue);
                break;
        }
    }


    public void TurnOn() {
        TweenTo(WhatToDo.SetOn);
    }

    public void TurnOff() {
        TweenTo(WhatToDo.SetOff);
    }

    public void Switch() {
        
    }

    public void TurnOnImmediate() {
        Do(WhatToDo.SetOn);
    }

    public void TurnOffImmediate() {
        Do(WhatToDo.SetOff);
    }
}
