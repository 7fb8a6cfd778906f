/*
 * Asks the shared VFXManager to play an effect of the chosen type at a transform's position,
 * either on demand or when the component starts or is enabled.
 */
using UnityEngine;

public class VFXDiePlay : MonoBehaviour 
{
    public VFXManager.VFXType type;
    public Transform positionTransform;

    public bool playOnEnabled, playOnStart;

    public void Start()
    {
        if (playOnStart)
            Play();
    }
    
    public void OnEnable()
    {
        if (playOnEnabled)
            Play();
    }

    [Button]
    public void Play()
    {
        // Does nothing while no manager instance exists; the cast to Vector2 drops the z
        // coordinate.
        if (PersistentSingleton<VFXManager>.instance != null)
            PersistentSingleton<VFXManager>.instance.Play((Vector2)positionTransform.position, type);
    }

}
