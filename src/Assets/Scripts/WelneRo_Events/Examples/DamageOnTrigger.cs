/*
 * Applies a fixed amount to this object's own HealthContainer whenever something on one of the
 * chosen layers enters its trigger or collides with it.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class DamageOnTrigger : MonoBehaviour
{

    public int damage = 1;
    public LayerMask layer;

    HealthContainer container;

    private void Awake()
    {
        container = GetComponent<HealthContainer>();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (layer.Contains(collision.gameObject.layer))
        {
            // No HealthChanger origin is passed, so the change carries no source.
            container.Change(damage, HealthEffectType.Damage, null);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Collisions reuse the trigger path through the other collider, so both get the same layer
        // check.
        OnTriggerEnter2D(collision.collider);
    }
}
