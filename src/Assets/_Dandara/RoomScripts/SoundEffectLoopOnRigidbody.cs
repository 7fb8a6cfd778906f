/*
 * Drives the sibling loop's volume and pitch each frame from a Rigidbody2D's velocity through a
 * SoundMaterial, muting the source at Awake so it starts silent.
 */
using UnityEngine;
using Dandara.Audio;

public class SoundEffectLoopOnRigidbody : SoundEffectLoopChanger {
    
    [Header("From rigidbody to sound, gets from Parent if null")]
    public Rigidbody2D body;
    [Space]
    public SoundMaterial bodyProprieties;
	public SoundMaterial.Rigidbody2DVelocityStyle kindOfVelocity = SoundMaterial.Rigidbody2DVelocityStyle.Magnitude;

    private void Reset()
    {
        if (body == null)
        {
            body = GetComponentInParent<Rigidbody2D>();
        }
    }

    protected override void Awake()
    {
		// Same parent lookup as Reset, for instances whose body was left empty.
		if (body == null) {
			body = GetComponentInParent<Rigidbody2D> ();
		}

        base.Awake();
        if (Source != null) {Source.volume = 0;}
    }

    private void Update()
    {
        if (Source == null || body == null || !Source.enabled) { return; }
		bodyProprieties.Apply(body, Source, kindOfVelocity);
    }
}
