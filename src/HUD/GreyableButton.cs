using UnityEngine;
using UnityEngine.UI;

// A Button that can be greyed out: it passes the state on to the greyable images and texts it holds
// (the button keeps working; its users decide what a press does while it is grey).
public class GreyableButton : Button, IGreyable {
    private IGreyable[] _greyables = new IGreyable[0];

    protected override void Awake() {
        base.Awake();
        _greyables = GetComponentsInChildren<IGreyable>();
    }

    public void SetGrayed(bool grayed) {
        foreach (IGreyable greyable in _greyables) {
            if (!ReferenceEquals(greyable, this)) {
                greyable.SetGrayed(grayed);
            }
        }
    }
}
