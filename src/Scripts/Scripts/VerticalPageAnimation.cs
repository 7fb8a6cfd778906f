/*
 * Fades the text and shrinks the page's content as its distance grows.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalPageAnimation : MonoBehaviour {
    public Text text;

    public RectTransform rect;
    public RectTransform content;

    public void UpdateBasedOnDistance( float distance ) {
        // Alpha is 1 − 0.35 × distance, clamped to 0.6–1: a distance of 1 gives 0.65, and 2 gives
        // 0.6. Scale uses the same curve clamped to 0.85–1, so a distance of 1 already gives the
        // minimum 0.85.
        text.color = new Color( text.color.r, text.color.g, text.color.b, Mathf.Clamp( 1f - distance * 0.35f, 0.6f, 1f ) );

        float scale = Mathf.Clamp( 1f - distance * 0.35f, 0.85f, 1f );

        content.localScale = new Vector3( scale, scale, scale );
    }
}
