/*
 * Tints a set of SpriteRenderers toward a flick colour and back with DOTween, either once or as an
 * endless loop held in the flick sequence. Interrupt completes and kills that loop, snaps every
 * renderer to normalColor and leaves a fresh empty sequence for the next StartFlicking.
 */
using UnityEngine;
using DG.Tweening;

public class FlickerColor : MonoBehaviour
{

    public SpriteRenderer[] toChangeColor;


    Sequence flick;

    public Color normalColor = Color.white;
    public Color weirdColor = Color.white;
    public float flickInTime = 0.5f;
    public float flickOutTime = 0.5f;

    public Ease ease = Ease.InOutCirc;

	public void FlickOnce(Color newWeirdColor, float inTime, float outTime, bool doInterrupt = false)
    {
        if (doInterrupt)
        {
            Interrupt();
        }
        
        foreach (var renderer in toChangeColor)
        {
            Sequence theFlick = DOTween.Sequence();

            // With no in-time the colour is set at once and only the return fade is tweened.
            if (inTime > 0f)
                theFlick.Append(renderer.DOBlendableColor(newWeirdColor, inTime).SetEase(ease));
            else
                renderer.color = newWeirdColor;

            theFlick.Append(renderer.DOBlendableColor(normalColor, outTime).SetEase(ease));

            theFlick.Play();
        }
    }

    public void FlickOnce(float inTime, float outTime, bool doInterrupt = false)
    {
        FlickOnce(weirdColor, inTime, outTime, doInterrupt);
    }

    public void FlickOnce()
    {
        FlickOnce(weirdColor, flickInTime, flickOutTime, true);
    }

    public void StartFlicking()
    {
        Interrupt();

        foreach (var renderer in toChangeColor)
        {
            Sequence theFlick = DOTween.Sequence();
            theFlick.Append(renderer.DOBlendableColor(weirdColor, flickInTime).SetEase(ease));
            theFlick.Append(renderer.DOBlendableColor(normalColor, flickOutTime).SetEase(ease));

            // Each renderer's sub-sequence is inserted at time 0, so all renderers flick in
            // parallel within the looping sequence.
            flick.Insert(0f, theFlick);
        }

        flick.SetLoops(-1);
        flick.Play();
    }

    public void StopFlicking()
    {
        Interrupt();
    }

    private void Interrupt()
    {
        flick.Kill(true);
        ReturnToNormalColor();
        flick = DOTween.Sequence();
    }

    public void ReturnToNormalColor()
    {
        foreach (var renderer in toChangeColor)
        {
            renderer.color = normalColor;
        }
    }

    void OnDestroy()
    {
        // Kills the loop so it stops tweening the renderers once this object is destroyed.
        if (flick != null)
            flick.Kill();
    }
}
