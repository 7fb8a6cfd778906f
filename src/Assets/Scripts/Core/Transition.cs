/*
 * Runs one screen transition as a coroutine. It muffles the sound and fades a CanvasGroup to
 * opaque, then keeps the player through the room change and loads the named scene in Single mode.
 * It reports the black screen to ScreenTransitionManager and then to the caller, waits, restores
 * the audio, fades back out and calls onEnd. The waits and the tween run on real time, so the
 * sequence also runs with the time scale at zero. With the defaults it takes 0.5 + 0.2 + 0.5 = 1.2
 * seconds plus the loading time.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dandara.Audio;

// One style of screen transition (door, death, game over, sleep) of the ScreenTransitionManager: fades its black screen in
// (muffling the sound), loads the room scene by name behind it, tells everyone the screen is black, then fades back out.
public class Transition : MonoBehaviour
{
    public delegate void DelTransitionEvent();

    [SerializeField] private CanvasGroup _blackScreen;
    [SerializeField] private float _fadeInTime = 0.5f;
    [SerializeField] private float _timeOnBlack = 0.2f;
    [SerializeField] private float _fadeOutTime = 0.5f;
    [SerializeField] private SoundFXManager.MuffleSoundStyle _muffleStyle = SoundFXManager.MuffleSoundStyle.Normal;

    private Tweener _fadeTween;

    public void IN(string scene, DelTransitionEvent onBlackScreen, DelTransitionEvent onEnd)
    {
        // Starting again cancels a transition in flight, whose onEnd then never runs; its fade
        // tween keeps going until the next Fade kills it.
        StopAllCoroutines();
        StartCoroutine(DoTransition(scene, onBlackScreen, onEnd));
    }

    private IEnumerator DoTransition(string scene, DelTransitionEvent onBlackScreen, DelTransitionEvent onEnd)
    {
        if (PersistentSingleton<SoundFXManager>.instance != null)
        {
            PersistentSingleton<SoundFXManager>.instance.MuffleSoundToChangeScene(_muffleStyle, _fadeInTime);
        }

        _blackScreen.gameObject.SetActive(true);
        _blackScreen.blocksRaycasts = true;
        Fade(1f, _fadeInTime);
        yield return new WaitForSecondsRealtime(_fadeInTime);

        GameManager gameManager = PersistentSingleton<GameManager>.instance;
        PlayerController player = gameManager != null ? gameManager.GetPlayer() : null;
        if (player != null)
        {
            player.KeepThroughRoomChange();
        }
        // Single mode unloads everything not marked DontDestroyOnLoad, which is why the player is
        // kept through the room change just before.
        AsyncOperation loading = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
        while (!loading.isDone)
        {
            yield return null;
        }

        if (PersistentSingleton<ScreenTransitionManager>.instance != null)
        {
            // The manager hears of the black screen before the caller's onBlackScreen.
            PersistentSingleton<ScreenTransitionManager>.instance.BlackScreenHappened(scene);
        }
        if (onBlackScreen != null)
        {
            onBlackScreen();
        }

        yield return new WaitForSecondsRealtime(_timeOnBlack);

        if (PersistentSingleton<AudioManager>.instance != null)
        {
            PersistentSingleton<AudioManager>.instance.TransitionToNormal(_fadeOutTime);
        }
        Fade(0f, _fadeOutTime);
        yield return new WaitForSecondsRealtime(_fadeOutTime);

        // Raycasts are blocked only while the screen is up, so UI beneath cannot be clicked during
        // the transition.
        _blackScreen.blocksRaycasts = false;
        _blackScreen.gameObject.SetActive(false);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    private void Fade(float alpha, float time)
    {
        if (_fadeTween != null)
        {
            _fadeTween.Kill();
        }
        // The previous tween is killed so two fades never fight over the alpha; SetUpdate(true)
        // makes the fade ignore the time scale.
        _fadeTween = _blackScreen.DOFade(alpha, time).SetUpdate(true);
    }
}
