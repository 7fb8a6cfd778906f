/*
 * Base class for collectible objects. When a collider under a PlayerController touches the pickup,
 * by trigger or by collision, it plays its sound and applies the subclass Effect. It then destroys
 * itself, or deactivates through Stop when dieAfterGet is off.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public abstract class Pickup : MonoBehaviour, IReusable
{
    public SoundEffect sfxOnPickup;

    public event IReusableEvent OnFinish;

    public abstract void Effect(PlayerController player);

    public string playerTag = "Player";
    public bool dieAfterGet = true;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Collisions are forwarded, so solid and trigger colliders behave the same.
        OnTriggerEnter2D(collision.collider);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {        
        PlayerController player = collision.GetComponentInParent<PlayerController>();

        if(player != null)
        {
            if (sfxOnPickup != null)
                sfxOnPickup.PlaySound(transform);

            Effect(player);

            if (dieAfterGet == true)
                Destroy(gameObject);
            else Stop();
        }
    }

    public void Play()
    {
        this.gameObject.SetActive(true);
    }

    public void Stop()
    {
        // Deactivating raises OnFinish so listeners can take the object back, and Play reactivates
        // it.
        this.gameObject.SetActive(false);
        if (OnFinish != null)
            OnFinish();
    }

    public bool IsPlaying()
    {
        return this.gameObject.activeSelf;
    }

    public void MakeItReusable()
    {
    }

    Transform IReusable.transform
    {
        get
        {
            return this.transform;
        }
    }
}
