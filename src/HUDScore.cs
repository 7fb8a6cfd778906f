/*
 * Displays an integer score that counts toward each new value with DOTween, plus an optional adder
 * text that flashes the signed change and fades out. _scoreNow is the number on screen, while
 * _targetScore is the last value requested, so each change is measured against the target rather
 * than the mid-count display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HUDScore : MonoBehaviour
{
    public Text score;
    public Text adder;

    public bool waitForAdderToAppear;
    
    private Tweener scoreTweener;
    private Sequence adderTweener;
    private int _scoreNow;
    private int _targetScore;
    /// <summary>
    /// Change still shown by a fading adder, added to the next change so rapid updates accumulate:
    /// +50 and then +30 before the fade ends reads +80.
    /// </summary>
    private int _differenceBefore;

    [Space(10)] 

    public Color colorHighlight = Color.white;
    public Color colorScore = Color.white;
    public Color colorAdder = Color.white;
    public Color colorTransparent = Color.white;

    [Space(10)]
    
    public float timeShowingAdderIn = 0.25f;
    public float timeShowingAdderOut = 3f;
    public float scoreVelocityPerSecond = 100;
    public float maxShowDuration = 5f;

    public int Score
    {
        set
        {
            _scoreNow = value;
            score.text = _scoreNow.ToString();
        }
        get
        {
            return _scoreNow;
        }
    }

    [Space(10)]

    public int debugScore;
    
    private void Awake()
    {
        score.color = colorScore;
        
        if (adder != null)
        {
            adder.color = colorTransparent;
        }
    }

    public void UpdateScoreImmediate(int value)
    {
        if(adderTweener != null && adderTweener.IsPlaying())
            adderTweener.Kill();
        Score = value;
        _targetScore = value;
    }

    public void UpdateScore(int value)
    {
        // Count time grows with the gap to the displayed score and is capped. At 100 per second
        // from 0, reaching 250 takes 2.5 s, and reaching 1000 is capped at 5 s.
        float timeToScore = Mathf.Min(Mathf.Abs(value - _scoreNow) / scoreVelocityPerSecond, maxShowDuration);
        if (!waitForAdderToAppear)
        {
            if(scoreTweener != null)
                scoreTweener.Kill();
            scoreTweener = TweenScore(value, timeToScore);
        }
        
        if (adder != null)
        {
            int difference = value - _targetScore;
            if (adderTweener != null && adderTweener.IsPlaying())
            {
                adderTweener.Kill();
                difference += _differenceBefore;
            }

            if (difference > 0)
            {
                adder.text = "+" + difference;
            }
            else if(difference < 0) {
                adder.text = "-" + Mathf.Abs(difference);
            }
            else if (difference == 0)
            {
                // A net change of zero starts no adder sequence and clears the running total.
                _differenceBefore = 0;
                return;
            }
            
            adderTweener = DOTween.Sequence();
            adderTweener.Append(adder.DOColor(colorHighlight, timeShowingAdderIn).SetEase(Ease.OutSine));

            // The count is appended after the fade-in, so it starts once the adder is fully
            // highlighted. The fade-out is inserted at that same moment so it runs alongside the
            // count, and the score tween lives inside this sequence.
            if (waitForAdderToAppear)
            {
                adderTweener.Append(TweenScore(value, timeToScore));
                adderTweener.Insert(timeShowingAdderIn, adder.DOColor(colorTransparent, timeShowingAdderOut).SetEase(Ease.InSine));
            }
            else
            {
                adderTweener.Append(adder.DOColor(colorTransparent, timeShowingAdderOut).SetEase(Ease.InSine));
            }

            adderTweener.OnComplete(ResetAdder);
            adderTweener.Play();
            
            _differenceBefore = difference;
        }
        
        _targetScore = value;
    }
    
    private Tweener TweenScore(int value, float duration, Ease ease = Ease.OutCubic)
    {
        // Writes through Score so the text refreshes on every tween step.
        return DOTween.To(() => _scoreNow, (x) => Score = x, value, duration).SetEase(ease);
    }
    
    /// <summary>
    /// Runs when the adder has fully faded, so the next change starts from zero.
    /// </summary>
    private void ResetAdder()
    {
        _differenceBefore = 0;
    }
    
    [Button]
    public void UpdateScoreDebug()
    {
        UpdateScore(debugScore);
    }
}
