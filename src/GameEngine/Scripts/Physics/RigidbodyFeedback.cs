/*
 * Turns collisions into feedback, from both 2D and 3D callbacks. Enter and exit each fire an
 * animator trigger and a UnityEvent, and play a sound only when the relative speed is high enough.
 * Trigger names are hashed once in Awake, and a name left empty is skipped. The body found in
 * Awake is also used by subclasses.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent( typeof( Rigidbody2D ) )]
public class RigidbodyFeedback : MonoBehaviour {
    [System.Serializable] public class Events {
        public UnityEvent onCollisionEnter;
        public UnityEvent onCollisionExit;
    }

    [Header( "Animations" )]
    public Animator anim;
    public string onCollisionEnterTrigger;
    int onCollisionEnterHash;
    public string onCollisionExitTrigger;
    int onCollisionExitHash;

    public SoundEffect sfxOnCollisionEnter;
    public SoundEffect sfxOnCollisionExit;

    [Header( "Events" )]
    public Events events;

    protected Rigidbody2D rb;
    /// <summary>
    /// Hash of an empty name. Any parameter field left empty hashes equal to it, so SetTrigger and
    /// subclasses skip that parameter.
    /// </summary>
    protected int hashNull;

    [Header( "Sound" )]
    public float minimumCollisionForceToSFX = 5f;

    protected virtual void Awake() {
        onCollisionEnterHash = Animator.StringToHash( onCollisionEnterTrigger );
        onCollisionExitHash = Animator.StringToHash( onCollisionExitTrigger );
        hashNull = Animator.StringToHash( string.Empty );

        // GetComponentInParent checks this object first, so the required Rigidbody2D here is found
        // before any parent's.
        rb = GetComponentInParent<Rigidbody2D>();
    }

    /// <summary>
    /// Runs only in the editor, to fill in an Animator from the children as a default.
    /// </summary>
    void Reset() {
        if( anim == null ) {
            anim = GetComponentInChildren<Animator>();
        }
    }

    internal void OnCollisionEnter2D( Collision2D collision ) {
        // The magnitude of the relative velocity serves as the collision force for the sound
        // threshold.
        CollisionEnter( collision.relativeVelocity.magnitude );
    }

    internal void OnCollisionExit2D( Collision2D collision ) {
        CollisionExit( collision.relativeVelocity.magnitude );
    }

    internal void OnCollisionEnter( Collision collision ) {
        CollisionEnter( collision.relativeVelocity.magnitude );
    }

    internal void OnCollisionExit( Collision collision ) {
        CollisionExit( collision.relativeVelocity.magnitude );
    }

    void CollisionEnter( float force ) {
        SetTrigger( onCollisionEnterHash );
        // events can be null, so both it and each event are checked before Invoke.
        if( events != null && events.onCollisionEnter != null ) {
            events.onCollisionEnter.Invoke();
        }

        if( sfxOnCollisionEnter != null && CanPlaySound( force ) ) {
            sfxOnCollisionEnter.PlaySound( transform );
        }
    }

    void CollisionExit( float force ) {
        SetTrigger( onCollisionExitHash );

        if( events != null && events.onCollisionExit != null ) {
            events.onCollisionExit.Invoke();
        }

        if( sfxOnCollisionExit != null && CanPlaySound( force ) ) {
            sfxOnCollisionExit.PlaySound( transform );
        }
    }

    bool CanPlaySound( float force ) {
        return force > minimumCollisionForceToSFX;
    }

    void SetTrigger( int hash ) {
        if( anim != null && hash != hashNull ) {
            anim.SetTrigger( hash );
        }
    }
}
