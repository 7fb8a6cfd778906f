/*
 * Drives one timed effect. Play zeroes the timer and restarts every Animator (through Rebind) and
 * every ParticleSystem under the object; if the object is inactive, Play only activates it. Update
 * adds frame time while _playing and calls Finish once the time reaches duration. Finish can be
 * reached from Update or from Stop, and it raises OnFinish before any deactivation.
 */
using UnityEngine;

// One visual effect on its own object (sprite animation and/or particles). Play shows it from the start; after its
// duration it finishes and hides itself. Reusable, so VFXSystem and the object pool can play it again.
public class VFX : MonoBehaviour, IReusable {

    [SerializeField]
    private float duration = 1f;
    [SerializeField]
    private bool playOnEnable = true;
    [SerializeField]
    private bool deactivateOnFinish = true;
    [Header("Leave null to use the first one in children")]
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    private bool _playing;
    private float _timePlaying;

    public event IReusableEvent OnFinish;

    private void OnEnable() {
        if (playOnEnable && !_playing) {
            Play();
        }
    }

    private void OnDisable() {
        // Clearing the flag here means a later activation with playOnEnable starts the effect
        // afresh through OnEnable.
        _playing = false;
    }

    private void Update() {
        if (!_playing) {
            return;
        }
        _timePlaying += Time.deltaTime;
        // With duration 1 and frames of 0.4 s, the sum reaches 1.2 on the third frame, which
        // finishes the effect.
        if (_timePlaying >= duration) {
            Finish();
        }
    }

    public void Play() {
        _playing = true;
        _timePlaying = 0;
        // Activating the object runs OnEnable, where _playing is already true, so Play is not
        // entered again and the Animator and particle restarts below are skipped.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
            return;
        }
        foreach (Animator animator in GetComponentsInChildren<Animator>()) {
            animator.Rebind();
        }
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>()) {
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            particles.Play(true);
        }
    }

    public void Stop() {
        if (_playing) {
            Finish();
        }
    }

    private void Finish() {
        _playing = false;
        if (OnFinish != null) {
            OnFinish();
        }
        if (deactivateOnFinish) {
            gameObject.SetActive(false);
        }
    }

    public bool IsPlaying() {
        return _playing;
    }

    public void MakeItReusable() {
        _timePlaying = 0;
    }

    public void CopyRenderer(Sprite sprite, Color color) {
        if (spriteRenderer == null) {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
        }
        if (spriteRenderer == null) {
            return;
        }
        spriteRenderer.sprite = sprite;
        spriteRenderer.color = color;
    }

    Transform IReusable.transform { get { return transform; } }
}
