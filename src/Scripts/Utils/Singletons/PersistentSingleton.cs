using UnityEngine;

// A singleton that survives scene loads: the first instance is kept, later duplicates destroy themselves.
public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    public static T instance {
        get {
            if(_instance == null) {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake() {
        if(_instance == null || _instance == this) {
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }
}
