using UnityEngine;

public class GameInit : MonoBehaviour {

    public bool enableLogInDevAndEditorBuilds = true;

	void Awake() {
        Application.targetFrameRate = 60;

        Debug.logger.logEnabled = false;
    }

    #if UNITY_EDITOR || UNITY_DEVELOPMENT
    void Start() {
        if(enableLogInDevAndEditorBuilds) {
            LoggingView lv = new GameObject("LoggingView").AddComponent<LoggingView>();
            DontDestroyOnLoad(lv.gameObject);
        }
    }
    #endif
}
