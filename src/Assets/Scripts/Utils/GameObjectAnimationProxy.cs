/*
 * Deactivates its own GameObject; also exposed as an inspector button.
 */
using UnityEngine;

public class GameObjectAnimationProxy : MonoBehaviour {

    [Button]
    public void DisableGameObject()
    {
        gameObject.SetActive(false);
    }
}
