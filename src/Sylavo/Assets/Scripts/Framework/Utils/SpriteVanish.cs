/*
 * Fades a list of sprite renderers to transparent and back with DOTween, remembering each sprite's
 * alpha before its first fade so that a reappear restores it. Enabling or disabling the object can
 * each trigger a vanish, a reappear or nothing. Each fade builds one sequence in which all sprite
 * tweens start together. The sequence's start and completion callbacks raise the public delegates,
 * turn the listed animators off when a vanish starts, and turn them back on when a reappear
 * completes.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;

public class SpriteVanish : MonoBehaviour
{
    public delegate void DelSpriteVanishEvent();
    public DelSpriteVanishEvent OnBeforeVanish, OnAfterVanish, OnBeforeAppear, OnAfterAppear;

    [Serializable]
    public class VanishedEntity
    {
        public SpriteRenderer sprite;
        /// <summary>
        /// The flag is set once and never cleared, so the first alpha read is kept for good. A null
        /// sprite marks it set and leaves the default of 1.
        /// </summary>
        private bool alphaSetted;
        private float initialAlpha = 1f;

        public void SetInitialAlpha()
        {
            if (sprite == null)
            {
                alphaSetted = true;
            }

            if (alphaSetted)
                return;
            initialAlpha = sprite.color.a;
            alphaSetted = true;
        }

        public bool IsValid()
        {
            return sprite != null;
        }

        /// <summary>
        /// Reading the property captures the alpha on the spot if no fade has done so yet.
        /// </summary>
        public float InitialAlpha
        {
            get
            {
                if (!alphaSetted)
                {
                    SetInitialAlpha();
                }

                return initialAlpha;
            }
        }
    }

    public VanishedEntity[] toVanish;
    public Animator[] animatorsToLock;
    public Behaviour doOnEnable, doOnDisable;

    [Header("Default values")]
    public float vanishTime = 1f;
    public Ease vanishEase = Ease.OutCubic;

    public enum Behaviour
    {
        Nothing = 0,
        Vanish = 1,
        Reappear = 2
    };

    private Tween vanishTween;

    void OnEnable()
    {
        DoBehaviour(doOnEnable);
    }

    void OnDisable()
    {
        DoBehaviour(doOnDisable);
    }

    /// <summary>
    /// Editor context-menu helper. It builds one entry per SpriteRenderer on this object and its
    /// active children, and collects their Animators the same way.
    /// </summary>
    [ContextMenu("Get from children")]
    void GetFromChildren()
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        toVanish = new VanishedEntity[renderers.Length];
        int i = 0;
        foreach (SpriteRenderer renderer in renderers)
        {
            toVanish[i] = new VanishedEntity();
            toVanish[i].sprite = renderer;
            i++;
        }

        animatorsToLock = GetComponentsInChildren<Animator>();
    }

    public void DoBehaviour(Behaviour behaviour)
    {
        switch (behaviour)
        {
            case Behaviour.Nothing:
                break;
            case Behaviour.Vanish:
                Vanish();
                break;
            case Behaviour.Reappear:
                Reappear();
                break;
        }
    }

    [Button]
    public void Vanish()
    {
        Vanish(vanishTime, vanishEase);
    }

    [Button]
    public void Reappear()
    {
        Reappear(vanishTime, vanishEase);
    }

    public void Vanish(float time, Ease ease)
    {
        // Every tween is inserted at time 0, so they run in parallel. For example, three sprites
        // with time 1 all reach zero alpha together after one second.
        Sequence sequence = DOTween.Sequence();
        foreach (VanishedEntity entity in toVanish)
        {
            if (!entity.IsValid())
                continue;

            // Capturing here, before the fade toward 0, lets Reappear restore the right alpha. A
            // sprite first captured partway through a fade keeps that partial value.
            entity.SetInitialAlpha();
            sequence.Insert(0, entity.sprite.DOFade(0, time).SetEase(ease));
        }

        sequence.OnStart(WhenBeforeVanish);
        sequence.OnComplete(WhenAfterVanish);
        vanishTween = sequence;
    }

    public void Reappear(float time, Ease ease)
    {
        Sequence sequence = DOTween.Sequence();
        foreach (VanishedEntity entity in toVanish)
        {
            if (!entity.IsValid())
                continue;

            entity.SetInitialAlpha();
            // Fades back to the captured alpha: a sprite recorded at 0.6 returns to 0.6, not to 1.
            sequence.Insert(0, entity.sprite.DOFade(entity.InitialAlpha, time).SetEase(ease));
        }

        sequence.OnStart(WhenBeforeAppear);
        sequence.OnComplete(WhenAfterAppear);
        vanishTween = sequence;
    }

    private void SetAnimatorsOn(bool value)
    {
        foreach (Animator animator in animatorsToLock)
        {
            Debug.Log("Enabling animator " + animator.name + " as " + value);
            animator.enabled = value;
        }
    }

    private void WhenBeforeVanish()
    {
        if (OnBeforeVanish != null)
            OnBeforeVanish();
        // The animators stay disabled after the vanish completes and are re-enabled only when a
        // reappear sequence completes.
        LockAnimators();
    }

    private void WhenAfterVanish()
    {
        if (OnAfterVanish != null) OnAfterVanish();
    }

    private void WhenBeforeAppear()
    {
        if (OnBeforeAppear != null) OnBeforeAppear();
    }

    private void WhenAfterAppear()
    {
        if (OnAfterAppear != null)
            OnAfterAppear();
        UnlockAnimators();
    }

    private void LockAnimators()
    {
        SetAnimatorsOn(false);
    }

    private void UnlockAnimators()
    {
        SetAnimatorsOn(true);
    }


}
