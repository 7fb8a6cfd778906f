/*
 * Plays a sound in three parts: an optional one-shot at the start, a looping source, and an
 * optional one-shot at the end. The loop's AudioSource is created once by PlayLoop and kept in
 * LoopSource, and later starts revive that same source. Ending a loop either disables the source
 * at once or fades its volume to zero and then disables it. Starting again kills any running fade
 * first. _isPlaying records the last start or end request, not whether audio is actually audible.
 */
using System;
using DG.Tweening;
using Dandara.Audio;
using UnityEngine;

[Serializable]
public class SoundEffectLoop
{
    public SoundSource onBegin;
    public SoundSource loop;
    public SoundSource onEnd;
    
    public AudioSource LoopSource { get; protected set; }

    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    private bool _isPlaying;
    private Tweener fadeOutTween;

    public void SetSound(bool isSounding, Transform place)
    {
        if (isSounding)
        {
            BeginSound(place);
        }
        else
        {
            EndSound(place);
        }
    }
    
    public void BeginSound(Transform where)
    {
        if (onBegin != null)
        {
            onBegin.Play(where);
        }

        BeginOnlyLoop(where);
    }

    public void EndSound(Transform where)
    {
        if (onEnd != null)
        {
            onEnd.Play(where);
        }

        EndLoop(where);
    }
    public void EndSound(Transform where, float fadeOutTime)
    {
        if (onEnd != null)
        {
            onEnd.Play(where);
        }

        EndLoop(where, fadeOutTime);
    }

    public void BeginOnlyLoop(Transform where)
    {
        _isPlaying = true;
        
        if (fadeOutTween != null && fadeOutTween.IsPlaying())
        {
            // Kill(false) does not fire the fade's OnComplete, so the old fade cannot disable the
            // loop that is being revived.
            fadeOutTween.Kill(false);
        }

        if (LoopSource != null)
        {
            loop.ReviveLoop(LoopSource, where);
        }
        else if (loop != null)
        {
            LoopSource = loop.PlayLoop(where, true);
        }
    }

    public void EndLoop(Transform where)
    {
        _isPlaying = false;

        // A positive FadeOutTime on the loop sound selects a fade; otherwise the source is
        // switched off immediately.
        if (loop != null && loop.FadeOutTime > 0f)
        {
            EndLoop(where, loop.FadeOutTime);
        }
        else 
            if (LoopSource != null)
        {
            LoopSource.enabled = false;
        }
        
    }

    public void EndLoop(Transform where, float fadeOutTime)
    {
        if (LoopSource != null)
        {
            // The local copy is captured by the callback, so the fade disables the source it
            // started on.
            AudioSource source = LoopSource;
            // Only one fade runs at a time; a newer end request replaces an older fade.
            if (fadeOutTween != null && fadeOutTween.IsActive())
            {
                fadeOutTween.Kill(false);
            }

            fadeOutTween = LoopSource.DOFade(0f, fadeOutTime).OnComplete(() =>
            {
                if (source != null)
                {
                    source.enabled = false;
                }
            });
        }
    }

    /// <summary>
    /// Same behaviour as SetSound.
    /// </summary>
    public void Enable(Transform where, bool play)
    {
        if (play)
        {
            BeginSound(where);
        }
        else
        {
            EndSound(where);
        }
    }
}
