/*
 * Looping particle effect that plays only when told to. Awake turns off play-on-awake and stops
 * the system, and each Stop raises OnFinish.
 */
using UnityEngine;

public class ParticleLoopVFX : ParticleVFX
{
    private FollowTransform follow;

    protected override void Awake()
    {
        base.Awake();

        var main = ParticleSystem.main;
        main.playOnAwake = false;

        // This also raises OnFinish once at startup, before anything has played.
        Stop();
    }

    public override bool IsPlaying()
    {
        return ParticleSystem.isPlaying;
    }

    public override void MakeItReusable()
    {
    }

    public override void Play()
    {
        ParticleSystem.Play();
    }

    public override void Stop()
    {
        ParticleSystem.Stop();
        CallFinishEvent();
    }
}
