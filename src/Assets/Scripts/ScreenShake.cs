using System;
using UnityEngine;
using DG.Tweening;

// Settings of a camera shake, as CameraMovement.ScreenShake(strength, duration, ease) takes them.
[Serializable]
public class ScreenShake
{
    public Vector3 strength = new Vector3(0.2f, 0.2f, 0);
    public float duration = 0.2f;
    public Ease ease = Ease.OutQuad;
}
