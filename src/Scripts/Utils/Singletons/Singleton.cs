using UnityEngine;

// A scene-local singleton: the instance is the scene's object of type T, found when first asked for, null when there is none.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    public static T instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected void AssignInstance(T newInstance) {
        _instance = newInstance;
    }
}
