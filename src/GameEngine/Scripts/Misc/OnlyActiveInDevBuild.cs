/*
 * At start, enables the Enabler in development builds and disables it otherwise.
 */
using UnityEngine;

public class OnlyActiveInDevBuild : MonoBehaviour {
    public Enabler enabledOnDevBuild;

    void Start() {
        enabledOnDevBuild.SetEnabled( Debug.isDebugBuild );
    }
}
