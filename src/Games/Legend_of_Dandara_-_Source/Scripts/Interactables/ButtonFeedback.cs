/*
 * Plays a pressed animation and a sound when OnPressed is called, and clears the pressed state in
 * OnUnpress.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ButtonFeedback : MonoBehaviour
{
    private Animator anim;
    private int hashPressed;

    public SoundEffect sfx;

    public string pressedAnimBool = "Pressed";
    
    void Start()
    {
        anim = GetComponent<Animator>();

        // The parameter hash is computed once in Start, so changing pressedAnimBool later has no
        // effect.
        hashPressed = Animator.StringToHash(pressedAnimBool);
    }

    public void OnPressed()
    {
        anim.SetBool(hashPressed, true);
        sfx.PlaySound(transform);
    }

    public void OnUnpress()
    {
        anim.SetBool(hashPressed, false);
    }
}
