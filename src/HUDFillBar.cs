/*
 * Drives a UI Image fill as a 0–1 rate with DOTween animation, and sizes a border, division bars
 * and a cost marker in proportion to ammo amounts. One pixels-per-ammo rate links the sizing
 * parts: it is measured once from the border's size and divided by a fixed maximum of 100, and
 * SetBorderUnits, the division bars and SetCostShow all multiply ammo by it. SetRate works only on
 * the fill image and never uses that rate.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class HUDFillBar : MonoBehaviour
{
    #region Rate Fill Behaviour

    [Header("Required")]
    public Image fillImg;
    public Color fillColor = Color.red;
    public Color highlightColor = Color.white;
    public float startRate;

    [Header("Fill Rate setup")]
    public bool inverted = true;
    public Ease easing = Ease.InOutCubic;
    //Change Down and Up durations are inverted between semantic and function for visual results
    public float changeDownDuration = 0.2f;
    public float changeUpDuration = 1f;
    public float highlightDuration = 0.1f;

    /// <summary>
    /// Kept so the next SetRate can complete it before starting another tween.
    /// </summary>
    private Tween _fillTween;

    #endregion

    #region Border Behaviour

    public RectTransform borderArea;
    [Header("Border setup")]
    public RectTransform.Axis borderAxisGrowth = RectTransform.Axis.Vertical;
    /// <summary>
    /// For example, a 200 px tall border on the vertical axis gives 200 / 100 = 2 px per ammo.
    /// </summary>
    [ReadOnly, SerializeField] private float _ammoToPixelRate;
    private float _maxPossibleSize;
    private const float DEFAULT_MAX_AMMO = 100;

    #endregion

    #region Subdivistions Behaviour

    [Header("Subdivisions setup")]
    public LayoutElement divisionBarTemplate;
    public RectTransform divisionsContainer;
    public float ammoPerDivision;
    public int numberOfDivisionsOffset;
    private List<LayoutElement> divisions = new List<LayoutElement>(9);

    #endregion

    #region Cost Behaviour

    [Header("Cost Show Setup")]
    public RectTransform costObject;
    public float minumumCostToAppear = 2;

    #endregion

    private bool _initialized;

    private void Awake()
    {
        // Applies the starting rate instantly, with no tween or highlight.
        SetRate(startRate, false);
    }

    private void Start()
    {
        InitializeRates();
    }

    private void InitializeRates()
    {
        // The rate is measured only once, so SetBorderUnits resizing the border afterwards does
        // not change the pixels-per-ammo value.
        if(_initialized)
            return;
        
        _initialized = true;
        _maxPossibleSize = GetInitialMaxSize();
        _ammoToPixelRate = _maxPossibleSize / GetMaxAmmo();
    }

    private float GetInitialMaxSize()
    {
        switch (borderAxisGrowth)
        {
            case RectTransform.Axis.Horizontal:
                return borderArea.rect.width;
            case RectTransform.Axis.Vertical:
                return borderArea.rect.height;
            default:
                return borderArea.rect.size.magnitude;
        }
    }

    private float GetMaxAmmo()
    {
        return DEFAULT_MAX_AMMO;
    }

    public float GetCurrentShownRate()
    {
        return inverted? 1 - fillImg.fillAmount : fillImg.fillAmount;
    }

    public void SetRate(float value, bool tweens = true)
    {
        // Direction is judged from the fill currently shown, which may be mid-tween because the
        // running tween is completed only afterwards; an equal value counts as down.
        bool down = GetCurrentShownRate() >= value;
        var duration = down? changeDownDuration : changeUpDuration;
        if (tweens && duration > 0)
        {
            // Snapping the previous tween to its end keeps two tweens from driving fillAmount at
            // once.
            if(_fillTween != null && _fillTween.IsPlaying())
                _fillTween.Complete();
            
            // Flashes the highlight colour, then fades back to fillColor; skipped when the two
            // colours match.
            if (highlightColor != fillColor)
            {
                fillImg.color = highlightColor;
                fillImg.DOColor(fillColor, highlightDuration);
            }
                
            _fillTween = fillImg.DOFillAmount(inverted? 1 - value : value, duration).SetEase(easing);
        } 
        else
        {
            fillImg.fillAmount = inverted? 1 - value : value;
        }
    }

    public void SetCostShow(float cost)
    {
        if(costObject == null)
            return;
        
        // Shown only when the cost strictly exceeds the threshold, so with the default of 2 a cost
        // of 2 is hidden and 2.5 is shown. The size is set either way: a cost of 5 at 2 px per
        // ammo gives 10 px.
        costObject.gameObject.SetActive(cost > minumumCostToAppear);
        costObject.SetSizeWithCurrentAnchors(borderAxisGrowth, _ammoToPixelRate * cost);
    }

    public void SetBorderUnits(float currentMaxAmmo)
    {
        if(borderArea == null)
            return;

        // Ensures the rate exists even if this runs before Start.
        InitializeRates();
        borderArea.SetSizeWithCurrentAnchors(borderAxisGrowth, _ammoToPixelRate * currentMaxAmmo);

        if (divisionsContainer != null && divisionBarTemplate != null)
        {
            float sizeOfDivision = _ammoToPixelRate * ammoPerDivision;

            // Example: at 2 px per ammo, a max ammo of 45 with 10 ammo per division and an offset
            // of 1 gives 1 + 4 = 5 bars of 20 px each, and a 90 px border.
            int divisionsToHave = numberOfDivisionsOffset +
                                  Mathf.FloorToInt(currentMaxAmmo / ammoPerDivision);
            

            // Only newly created bars get a size, so bars already in the list keep the size they
            // were given when made.
            while (divisions.Count > divisionsToHave)
            {
                Destroy(divisions.Pop().gameObject);
            }

            while (divisions.Count < divisionsToHave)
            {
                var pi = Instantiate(divisionBarTemplate);
                pi.transform.SetParent(divisionsContainer);
                // SetParent keeps world scale by default, so local scale is reset to one; the bar
                // is then activated in case the template is inactive.
                pi.transform.localScale = Vector3.one;
                switch (borderAxisGrowth)
                {
                    case RectTransform.Axis.Horizontal:
                        pi.preferredWidth = _ammoToPixelRate * ammoPerDivision;
                        break;
                    case RectTransform.Axis.Vertical:
                        pi.preferredHeight = _ammoToPixelRate * ammoPerDivision;
                        break;
                }
                pi.gameObject.SetActive(true);
                divisions.Add(pi);
            }
        }
    }
}
