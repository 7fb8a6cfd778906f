/*
 * While enabled, listens to the launcher on the same object and spawns helper prefabs and plays a
 * sound at each launch.
 */
using UnityEngine;

[RequireComponent(typeof(RigidbodyLauncher))]
public class RigidbodyLauncherFeedback : MonoBehaviour {
    public InstantiatePrefabsHelper toInstantiate;
    public SoundEffect sfx_onLaunch;

    RigidbodyLauncher launcher;

    void Awake() {
        launcher = GetComponent<RigidbodyLauncher>();

    }

    void OnEnable() {
        // Subscribing here and unsubscribing in OnDisable keeps one handler per enable, so
        // re-enabling adds no duplicates.
        launcher.OnLaunch += OnLaunch;
    }

    void OnDisable() {
        launcher.OnLaunch -= OnLaunch;
    }

    void OnLaunch() {
        toInstantiate.Instantiate( transform );
        sfx_onLaunch.PlaySound( transform );
    }
}
