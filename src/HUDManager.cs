/*
 * The HUD is one CanvasGroup faded by FadeHUD, which keeps a single tween, so a new Show or Hide
 * replaces one still running. Each of the three banners owns its own sequence in the same way: it
 * fades in, holds and fades out. HideImmediate clears the HUD and every banner at once. All these
 * fades use unscaled time, so they keep running while the time scale is zero.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The in-game HUD: shows and hides it, shows the banner texts (small, big, a boss's name and description),
// holds the boss health bar and the icons shown over interactables.
public class HUDManager : PersistentSingleton<HUDManager>
{
    public enum InteractIconID
    {
        Check,
        Door,
        Talk
    }

    [Serializable]
    public class InteractIcon
    {
        public InteractIconID id;
        public Sprite icon;
    }

    /// <summary>
    /// A text that fades in, stays a while and fades out.
    /// </summary>
    [Serializable]
    public class Banner
    {
        public CanvasGroup group;
        public Text title;
        public Text subtitle;
        public float fadeTime = 0.5f;
        /// <summary>
        /// The banner stays about fadeTime * 2 + showTime on screen, for example 0.5 + 3 + 0.5 = 4
        /// s.
        /// </summary>
        public float showTime = 3f;

        private Sequence _sequence;

        public void Show(string titleText, string subtitleText = null)
        {
            // Without a group nothing happens, not even the text change.
            if (group == null)
            {
                return;
            }

            if (title != null)
            {
                title.text = titleText;
            }
            if (subtitle != null)
            {
                // A null subtitle clears the old one, so an earlier banner's subtitle does not
                // linger.
                subtitle.text = subtitleText ?? string.Empty;
            }

            if (_sequence != null)
            {
                // Killing the running sequence lets a new message fade in from the current alpha
                // instead of two fades fighting over it.
                _sequence.Kill();
            }
            _sequence = DOTween.Sequence();
            _sequence.Append(group.DOFade(1f, fadeTime));
            _sequence.AppendInterval(showTime);
            _sequence.Append(group.DOFade(0f, fadeTime));
            _sequence.SetUpdate(true);
        }

        public void HideImmediate()
        {
            if (_sequence != null)
            {
                _sequence.Kill();
                _sequence = null;
            }
            if (group != null)
            {
                group.alpha = 0f;
            }
        }
    }

    [Header("HUD")]
    [SerializeField]
    private CanvasGroup _hud;
    [SerializeField]
    private float _fadeTime = 0.3f;
    public HUDBossInfo bossHealthInfo;

    [Header("Banners")]
    [SerializeField]
    private Banner _smallText = new Banner();
    [SerializeField]
    private Banner _bigText = new Banner();
    [SerializeField]
    private Banner _bossText = new Banner();

    [Header("Interact icons")]
    [SerializeField]
    private InteractIcon[] _interactIcons;

    /// <summary>
    /// The running HUD fade, kept so the next FadeHUD call can kill it.
    /// </summary>
    private Tween _hudTween;

    #region Show and hide
    public void Show()
    {
        FadeHUD(1f, _fadeTime);
    }

    public void Hide()
    {
        FadeHUD(0f, _fadeTime);
    }

    public void HideImmediate()
    {
        FadeHUD(0f, 0f);
        _smallText.HideImmediate();
        _bigText.HideImmediate();
        _bossText.HideImmediate();
    }

    private void FadeHUD(float alpha, float time)
    {
        if (_hud == null)
        {
            return;
        }

        if (_hudTween != null)
        {
            _hudTween.Kill();
            _hudTween = null;
        }

        // Any alpha above zero makes the HUD take input at once, even while it is still fading in.
        // A fade out stops input immediately.
        bool visible = alpha > 0f;
        _hud.interactable = visible;
        _hud.blocksRaycasts = visible;

        // A zero time sets the alpha directly, which HideImmediate relies on.
        if (time <= 0f)
        {
            _hud.alpha = alpha;
        }
        else
        {
            _hudTween = _hud.DOFade(alpha, time).SetUpdate(true);
        }
    }
    #endregion

    #region Texts
    public void ShowSmallText(string text)
    {
        _smallText.Show(text);
    }

    public void ShowBigText(string text)
    {
        _bigText.Show(text);
    }

    public void ShowBossText(string bossName, string bossInfo)
    {
        _bossText.Show(bossName, bossInfo);
    }
    #endregion

    /// <summary>
    /// Linear search. The first entry with the id wins, and null comes back when none matches or
    /// the array is unassigned.
    /// </summary>
    public Sprite GetInteractIcon(InteractIconID id)
    {
        if (_interactIcons != null)
        {
            foreach (InteractIcon interactIcon in _interactIcons)
            {
                if (interactIcon.id == id)
                {
                    return interactIcon.icon;
                }
            }
        }
        return null;
    }
}
