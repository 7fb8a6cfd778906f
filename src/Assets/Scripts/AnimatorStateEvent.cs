/// <summary>
/// Enter aliases OnEnter: both are the same value and compare equal.
/// </summary>
public enum AnimatorStateEvent
{
    OnEnter,
    OnExit,
    Enter = OnEnter,
}

public delegate void AnimatorStateEventHandler(AnimatorStateEvent e);
