using UnityEngine;
using UnityEngine.UI;

// A Button that can be greyed out: it passes the state on to the greyable images and texts it holds
// (the button keeps working; its users decide what a press does while it is grey).
public class GreyableButton : Button, IGreyable {
    private IGreyable[] _greyables;

    public void SetGrayed(bool grayed) {
        if (_greyables == null) {
            _greyables = GetComponentsInChildren<IGreyable>(true);
        }
        foreach (IGreyable greyable in _greyables) {
            if (!ReferenceEquals(greyable, this)) {
                greyable.SetGrayed(grayed);
            }
        }
    }
}
