/*
 * Shakes a target transform's position with a DOTween shake and puts it back at a remembered local
 * position when the shake ends. Start records that position and marks the component as started. A
 * shake before Start, such as one from OnEnable on first activation, records the position itself,
 * or is skipped when onlyShakeAfterStart is set.
 */
using DG.Tweening;
using UnityEngine;

public class Shaker : MonoBehaviour
{
    public Transform toShake;

    [Space(10)]
    public bool shakeOnEnable;

    public bool shakeOnStart;
    public bool onlyShakeAfterStart;
    
    public Vector3 strength = Vector3.one;
    public Ease ease = Ease.OutSine;
    public float duration = 1f;
    public int vibrato = 30;
    public float randomness = 90f;

    private bool started;
    private Tween tween;

    [ReadOnly]
    [SerializeField]
    private Vector3 originalLocalPosition;

    private void Awake()
    {
        // With no target assigned, the shake acts on this object's own transform.
        if (toShake == null)
        {
            toShake = transform;
        }
    }

    private void OnEnable()
    {
        if (shakeOnEnable)
        {
            ShakeTransform();
        }
    }

    private void Start()
    {
        originalLocalPosition = toShake.localPosition;
        started = true;
        
        if (shakeOnStart)
        {
            ShakeTransform();
        }
    }

    public void ShakeTransform()
    {
        // Completing a running shake fires its OnComplete, which restores the resting position, so
        // the new shake starts from rest.
        if (tween != null && tween.IsPlaying())
        {
            tween.Complete();
        }

        if (!started)
        {
            if (onlyShakeAfterStart)
            {
                return;
            }
            // This is the first position seen; Start overwrites it later.
            originalLocalPosition = toShake.localPosition;
        }
        
        tween = toShake.DOShakePosition(duration, strength, vibrato, randomness).SetEase(ease).OnComplete(BackToPositionZero);
    }

    private void BackToPositionZero()
    {
        toShake.localPosition = originalLocalPosition;
    }
}
