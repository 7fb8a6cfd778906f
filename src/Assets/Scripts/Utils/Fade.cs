/*
 * Tweens the colour and alpha of whichever Image, SpriteRenderer and CanvasGroup are present,
 * moving them between outColor and inColor with DOTween. Awake and OnEnable can snap to a start
 * colour, and Start and OnEnable can begin a fade in. The ISwitchable methods map on, off and
 * switch to fade in, fade out and toggle. The faded flag records the last direction requested and
 * decides what ToggleFade does. An optional list of child Fades is told to follow each fade.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Fade : MonoBehaviour, ISwitchable
{
    public enum AwakingMode { IN, OUT, DO_NOTHING }

    public float defaultDuration = 1;

    public Color outColor = Color.black;
    public Color inColor = Color.white;

    [Tooltip("Signal the children containing the fade component to fade too. It is enough for only one fade to call this.")]
    public bool signalsToChildFades;

    public Image img;
    public SpriteRenderer rend;
    public CanvasGroup canvasGroup;
    /// <summary>
    /// True after a fade in or an IN start mode, and false after a fade out or an OUT start mode;
    /// ToggleFade reads it to choose the next direction.
    /// </summary>
    bool faded;

    public Ease easingFunction = Ease.InOutCubic;

    public bool fadeInOnStart;
    public bool fadeInOnEnable;

    public bool disableImageAfterFadeOut;
    public AwakingMode awakeMode = AwakingMode.OUT;
    public AwakingMode enableMode = AwakingMode.DO_NOTHING;


    public bool loop;

    /// <summary>
    /// Filled in Awake only when signalsToChildFades is set. It also contains this component
    /// itself, which the fade loops skip so a fade does not call itself again.
    /// </summary>
    Fade[] childFades;

    /// <summary>
    /// Holds only the last tween created by FadeIn or FadeOut, so Complete, looping and the
    /// completion callback act on that one tween. With both an Image and a CanvasGroup, the
    /// CanvasGroup tween is the one kept.
    /// </summary>
    Tween _t;

    void Awake()
    {
        // Only img and rend are looked up on the same GameObject; canvasGroup is used only when
        // assigned.
        if (img == null)
        {
            img = GetComponent<Image>();
        }

        if (rend == null)
        {
            rend = GetComponent<SpriteRenderer>();
        }

        if (signalsToChildFades)
        {
            childFades = GetComponentsInChildren<Fade>();
        }

        // DO_NOTHING leaves the renderers at their current colour and leaves faded false.
        if (awakeMode == AwakingMode.DO_NOTHING)
            return;

        switch (awakeMode)
        {
            case AwakingMode.IN:
                faded = true;
                break;
            case AwakingMode.OUT:
                faded = false;
                break;
        }

        SetColor(GetAwakingColor(awakeMode));
    }

    void OnEnable()
    {
        if (enableMode != AwakingMode.DO_NOTHING)
        {
            switch (enableMode)
            {
                case AwakingMode.IN:
                    faded = true;
                    break;
                case AwakingMode.OUT:
                    faded = false;
                    break;
            }

            SetColor(GetAwakingColor(enableMode));
        }

        if (fadeInOnEnable)
        {
            FadeIn();
        }
    }

    public void SetColor(Color c)
    {
        if (img != null)
        {
            img.color = c;
        }

        if (rend != null)
        {
            rend.color = c;
        }

        if (canvasGroup != null)
        {
            canvasGroup.alpha = c.a;
        }
    }

    Color GetAwakingColor(AwakingMode mode)
    {
        switch (mode)
        {
            case AwakingMode.IN:
                return inColor;
                
            case AwakingMode.OUT:
                return outColor;
        }

        return img.color;
    }

    // Use this for initialization
    void Start()
    {
        if (fadeInOnStart)
        {
            FadeIn();
        }
    }

    public void FadeIn()
    {
        FadeIn(defaultDuration);
    }

    public void FadeIn(float duration)
    {
        // A running tween is forced to its end value first, so the new fade does not run alongside
        // the old one on the same target.
        if (_t != null && _t.IsPlaying())
        {
            _t.Complete();
        }

        // Renderers switched off by an earlier fade out are switched back on; without this the
        // fade in would tween a hidden component.
        if (disableImageAfterFadeOut)
        {
            SetEnabledImage(true);
        }

        if (img != null)
            _t = img.DOColor(inColor, duration).SetEase(easingFunction);

        if (rend != null)
            _t = rend.DOColor(inColor, duration).SetEase(easingFunction);

        if (canvasGroup != null)
            _t = canvasGroup.DOFade(inColor.a, duration).SetEase(easingFunction);

        // The endless yoyo loop swings back and forth between the starting colour and inColor, for
        // example black to white and back.
        if (loop)
        {
            _t.SetLoops(-1, LoopType.Yoyo);
        }


        // Children fade over their own defaultDuration, not the duration passed here.
        if (childFades != null)
        {
            foreach (var fade in childFades)
            {
                if (fade != this)
                {
                    fade.FadeIn();
                }
            }
        }

        faded = true;
    }

    public void FadeOut()
    {
        FadeOut(defaultDuration);
    }

    public void FadeOut(float duration)
    {
        if (_t != null && _t.IsPlaying())
        {
            _t.Complete();
        }

        if (img != null)
            _t = img.DOColor(outColor, duration).SetEase(easingFunction);

        if (rend != null)
            _t = rend.DOColor(outColor, duration).SetEase(easingFunction);

        if (canvasGroup != null)
            _t = canvasGroup.DOFade(outColor.a, duration).SetEase(easingFunction);

        // The callback disables img and rend once the kept tween finishes, and FadeIn turns them
        // back on.
        if (disableImageAfterFadeOut)
        {
            _t.OnComplete(OnCompleteDisable);
        }

        if (childFades != null)
        {
            foreach (var fade in childFades)
            {
                if (fade != this)
                {
                    fade.FadeOut();
                }
            }
        }

        faded = false;
    }

    void SetEnabledImage(bool set)
    {
        if (img != null)
        {
            img.enabled = set;
        }

        if (rend != null)
        {
            rend.enabled = set;
        }
    }

    void OnCompleteDisable()
    {
        SetEnabledImage(false);
    }

    /// <summary>
    /// For example, after Awake with awakeMode IN, faded is true, so the first toggle fades out.
    /// </summary>
    public void ToggleFade(float duration)
    {
        if (faded)
        {
            FadeOut(duration);
        }
        else
        {
            FadeIn(duration);
        }
    }

    public void ToggleFade()
    {
        ToggleFade(defaultDuration);
    }

    public void TurnOn()
    {
        FadeIn();
    }

    public void TurnOff()
    {
        FadeOut();
    }

    public void Switch()
    {
        ToggleFade();
    }

    /// <summary>
    /// Zero duration still goes through the tween path, so the faded flag updates and child fades
    /// still run at their own default duration.
    /// </summary>
    public void TurnOnImmediate()
    {
        FadeIn(0f);
    }

    public void TurnOffImmediate()
    {
        FadeOut(0f);
    }
}
