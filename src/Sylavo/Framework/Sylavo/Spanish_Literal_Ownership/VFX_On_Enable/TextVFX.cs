/*
 * Play reactivates the object, restores the text colour and starts one sequence. That sequence
 * moves the object by movement and fades the text out, both over duration. When it ends, or Stop
 * cuts it short, Finish deactivates the object and raises OnFinish so the pool can take it back.
 * MakeItReusable only kills the sequence and resets the colour.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// A floating text, pooled by TextVFXSystem: shows its text, drifts and fades out, then is free to be reused.
public class TextVFX : MonoBehaviour, IReusable
{
    public Text text;
    public float duration = 1f;
    public Vector3 movement = new Vector3(0f, 1f, 0f);
    public Ease movementEase = Ease.OutCubic;
    public Ease fadeEase = Ease.InCubic;

    private Color _originalColor;
    private Sequence _sequence;

    public event IReusableEvent OnFinish;

    private void Awake()
    {
        if (text == null)
        {
            text = GetComponentInChildren<Text>(true);
        }
        // Stored once, so each reuse starts from the full colour and not the faded one.
        _originalColor = text.color;
    }

    public void SetText(string toShow)
    {
        text.text = toShow;
    }

    public bool IsPlaying()
    {
        // True only between Play and Finish, since every ending path nulls the sequence.
        return _sequence != null;
    }

    public void MakeItReusable()
    {
        KillSequence();
        text.color = _originalColor;
    }

    public void Play()
    {
        KillSequence();
        gameObject.SetActive(true);
        text.color = _originalColor;

        _sequence = DOTween.Sequence();
        // The movement is relative to where the object stands when Play runs.
        _sequence.Append(transform.DOMove(transform.position + movement, duration).SetEase(movementEase));
        _sequence.Join(text.DOFade(0f, duration).SetEase(fadeEase));
        _sequence.OnComplete(Finish);
    }

    public void Stop()
    {
        // Only a text that is playing finishes, so OnFinish is not raised twice for one play.
        if (_sequence != null)
        {
            KillSequence();
            Finish();
        }
    }

    private void Finish()
    {
        _sequence = null;
        gameObject.SetActive(false);
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    private void KillSequence()
    {
        if (_sequence != null)
        {
            _sequence.Kill();
            _sequence = null;
        }
    }

    Transform IReusable.transform => transform;
}
