/*
 * Tweens a material's color toward finalColor and back with DOTween. Awake sets the material to
 * initialColor and keeps that as the color to return to. Coloring starts at Start, on each enable,
 * from the context menu or from ToggleColor, and a still-playing tween is killed before a new one
 * begins. Only the forward tween invokes afterColoring when it completes. Disabling snaps back to
 * initialColor when doItAtEnable is set, and destruction leaves the material opaque white.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class MaterialColorizer : MonoBehaviour
{
    public Material toColor;
    public bool doItAtStart, doItAtEnable;
    public Color initialColor;
    public Color finalColor;
    public Ease easingFunction = Ease.InOutSine;
    [Space(1)]
    public float timeToColor = 1;

    private Color originalColor;
    private Sequence tween;

    public UnityEvent afterColoring;

    /// <summary>
    /// Set by DoTheColoring and cleared by ReturnToOriginalColor, so ToggleColor alternates between
    /// them.
    /// </summary>
    private bool didColor;

    // Use this for initialization
    void Awake()
    {
        if (toColor == null)
        {
            // Disabled so OnEnable and Start do nothing without a material.
            enabled = false;
            return;
        }
        toColor.color = initialColor;
        originalColor = toColor.color;
    }

    void Start()
    {
        if (doItAtStart)
        {
            DoTheColoring();
        }
    }

    private void OnEnable()
    {
        if (doItAtEnable)
        {
            DoTheColoring();
        }
    }

    private void OnDisable()
    {
        if (doItAtEnable)
        {
            toColor.color = initialColor;
        }
    }

    public void OnDestroy()
    {
        toColor.color = new Color(1, 1, 1, 1);
    }

    [ContextMenu("Return")]
    public void ReturnToOriginalColor()
    {
        didColor = false;
        // Only a playing tween is killed; a paused or finished one is simply replaced.
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }
        tween = DOTween.Sequence();
        tween.Insert(0, toColor.DOColor(originalColor, timeToColor));
        tween.Play();
    }

    [ContextMenu("Color")]
    public void DoTheColoring()
    {
        didColor = true;
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }
        tween = DOTween.Sequence();
        if(afterColoring != null)
        {
            tween.OnComplete(afterColoring.Invoke);
        }
        tween.Insert(0, toColor.DOColor(finalColor, timeToColor));
        tween.Play();
    }

    public void ToggleColor()
    {
        if (didColor)
        {
            ReturnToOriginalColor();
        }
        else
        {
            DoTheColoring();
        }
    }
}
