/*
 * Caches the required ParticleSystem in Awake, alongside the inherited event.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemEvent : GeneralUnityEvent {
    ParticleSystem part;
    private void Awake()
    {
        part = GetComponent<ParticleSystem>();
    }
}
