/*
 * On Awake, builds the gun's ignore list from every descendant of the listed roots that has a
 * Collider2D and whose layer passes onlyAddIfIs. The list it assigns replaces whatever the gun
 * held before. The roots themselves are not included, and null entries are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Gun))]
public class GunIgnoreAdder : MonoBehaviour {

    public GameObject[] addAllChildren;
    public LayerMask onlyAddIfIs;

    private void Reset() {
        // -1 sets every bit, so by default no layer is filtered out.
        onlyAddIfIs.value = -1;
    }

    void Awake() {

        Gun g = GetComponent<Gun>();
        LinkedList<GameObject> objsToAdd = new LinkedList<GameObject>();

        foreach (GameObject go in addAllChildren) {

            if (go == null) continue;

            foreach (Transform child in GetAllChildren(go.transform)) {
                if (child.GetComponent<Collider2D>() != null && onlyAddIfIs.Contains(child.gameObject.layer)) {
                    objsToAdd.AddLast(child.gameObject);
                }
            }
        }

        g.objsForProjectilesToIgnore = objsToAdd.ToArray();
    }

    /// <summary>
    /// Walks the hierarchy depth-first, yielding each child before its own descendants, lazily, to
    /// any depth.
    /// </summary>
    IEnumerable<Transform> GetAllChildren(Transform t) {
        foreach (Transform child in t) {
            yield return child;
            foreach (Transform grandChild in GetAllChildren(child)) {
                yield return grandChild;
            }
        }
    }
}
