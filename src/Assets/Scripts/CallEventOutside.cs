using UnityEngine;

// Put on an animator state: tells the scripts outside (Switchable, AnimatorGun, menus...) when the state is entered and left.
// They find it by eventID or eventName through Animator.GetBehaviours<CallEventOutside>() (see AnimatorEventsGetter).
public class CallEventOutside : StateMachineBehaviour
{
    public int eventID;
    public string eventName = string.Empty;

    private event AnimatorStateEventHandler OnAnimatorStateEvent;

    public void AddEventListener(AnimatorStateEventHandler listener)
    {
        OnAnimatorStateEvent += listener;
    }

    public void RemoveEventListener(AnimatorStateEventHandler listener)
    {
        OnAnimatorStateEvent -= listener;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimatorStateEvent != null)
            OnAnimatorStateEvent(AnimatorStateEvent.OnEnter);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimatorStateEvent != null)
            OnAnimatorStateEvent(AnimatorStateEvent.OnExit);
    }
}
