/*
 * Plays a Unity particle system as a one-shot burst and raises the finish event either immediately
 * or after the longest possible start lifetime, timed with a DOTween delayed call. Stop and Pause
 * pass the withChildren flag through to the particle system.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleBurstVFX : ParticleVFX
{
    public bool withChildren = true;
    public bool callFinishWhenLifeTimeEnds = true;

    public ParticleSystemStopBehavior stopBehaviour = ParticleSystemStopBehavior.StopEmitting;

    public override bool IsPlaying()
    {
        return ParticleSystem.isPlaying;
    }

    public override void MakeItReusable()
    {
    }

    public override void Play()
    {
        ParticleSystem.Play(withChildren);

        if(callFinishWhenLifeTimeEnds)
        {
            // Because ignoreTimeScale is true, the delay runs in real time, so the event still
            // fires while the time scale is zero.
            DOVirtual.DelayedCall(GetDuration(), CallFinishEvent, ignoreTimeScale: true);
        }
        else
        {
            CallFinishEvent();
        }
    }

    /// <summary>
    /// Returns the upper bound of the start lifetime; with two constants 1 and 3 it returns 3.
    /// </summary>
    private float GetDuration()
    {
        var main = ParticleSystem.main;
        var lifetime = main.startLifetime;

        switch(lifetime.mode)
        {
            case ParticleSystemCurveMode.Constant:
                return lifetime.constant;
            case ParticleSystemCurveMode.Curve:
                // The peak key value is scaled by the multiplier; a peak of 0.5 with multiplier 4
                // gives 2.
                return GetCurveMax(lifetime.curve) * lifetime.curveMultiplier;
            case ParticleSystemCurveMode.TwoCurves:
                return GetCurveMax(lifetime.curveMax) * lifetime.curveMultiplier;
            case ParticleSystemCurveMode.TwoConstants:
                return lifetime.constantMax;
        }

        return lifetime.constant;
    }

    private float GetCurveMax(AnimationCurve curve)
    {
        float max = float.NegativeInfinity;

        // Only keyframe values are compared, not points between keys.
        foreach(var key in curve.keys)
        {
            if(key.value > max) max = key.value;
        }

        // A curve with no keys leaves this at negative infinity.
        return max;
    }

    public override void Stop()
    {
        ParticleSystem.Stop(withChildren, stopBehaviour);
    }

    public void Pause()
    {
        ParticleSystem.Pause(withChildren);
    }
}
