/*
 * Caches GetComponent<T> from gameObject, looking it up once until SetGameObject clears the cache.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class ComponentCatcher<T> {
	public GameObject gameObject;
	public T obj;
	bool got;

	public T Get() {
		if (!got)
			obj = gameObject.GetComponent<T>();
		got = true;
		return obj;
	}

	public Transform transform { get { return gameObject.transform; } }

	public bool IsNull() {
		if (!got) Get();
		// Equals(null) also catches destroyed Unity objects, which compare equal to null although
		// the reference is not null.
		return obj == null || obj.Equals(null);
	}

	public void SetGameObject(GameObject obj) {
		gameObject = obj;
		got = false;
	}
}
