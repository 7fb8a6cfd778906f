/*
 * Logs, then quits the application; also exposed as an inspector button.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour {

    [Button]
    public void Exit()
    {
        Debug.Log("Quiting Game");
        Application.Quit();
    }
}
