/*
 * Loads the scene after the active one in build order, synchronously, when Launch or
 * LaunchGameNormally is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitGame : MonoBehaviour {
    private bool _going;

    void Awake() {
        _going = false;
    }

    public void Launch() {
        LaunchGameNormally();
    }

    public void LaunchGameNormally() {
        _going = true;
        // Needs a scene at the next build index in the build settings.
        SceneManager.LoadScene(
        SceneManager.GetActiveScene().buildIndex + 1);
    }
}
