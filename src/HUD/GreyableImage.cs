/*
 * Greys a UI Image by swapping its sprite: imageOnDisabled when grayed, imageOnEnabled otherwise.
 * The Image is cached in Awake, so SetGrayed needs Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GreyableImage : MonoBehaviour, IGreyable {
    private Image img;

    public Sprite imageOnEnabled;
    public Sprite imageOnDisabled;

    private void Awake() {
        img = GetComponent<Image>();
    }

    public void SetGrayed(bool grayed) {
        if (grayed) {
            img.sprite = imageOnDisabled;
        } else {
            img.sprite = imageOnEnabled;
        }
    }
}
