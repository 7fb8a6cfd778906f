/*
 * Base for particle effects that can be pooled (IReusable) and toggled (ISwitchable). Every switch
 * method maps onto the abstract Play, Stop and IsPlaying, so the immediate and normal variants
 * behave the same here.
 */
using UnityEngine;
using static Platformer;

public abstract class ParticleVFX : MonoBehaviour, IReusable, ISwitchable
{
    public event IReusableEvent OnFinish;
    protected void CallFinishEvent()
    {
        if(OnFinish != null) OnFinish();
    }

    Transform IReusable.transform
    {
        get { return base.transform; }
    }

    protected static ParticleSystem.MinMaxCurve NoEmission = 0f;

    ParticleSystem _part;

    protected ParticleSystem ParticleSystem
    {
        get
        {
            // Looks up the ParticleSystem on first use and caches it, so it also works from a
            // subclass's Awake.
            if(_part == null)
                _part = GetComponent<ParticleSystem>();

            return _part;
        }

        private set
        {
            _part = value;
        }
    }

    protected virtual void Awake()
    {
    }

    public abstract bool IsPlaying();

    public abstract void MakeItReusable();
    public abstract void Play();
    public abstract void Stop();

    public void TurnOn()
    {
        Play();
    }

    public void TurnOff()
    {
        Stop();
    }

    public void Switch()
    {
        if(IsPlaying()) Stop();
        else Play();
    }

    public void TurnOnImmediate()
    {
        Play();
    }

    public void TurnOffImmediate()
    {
        Stop();
    }
}
