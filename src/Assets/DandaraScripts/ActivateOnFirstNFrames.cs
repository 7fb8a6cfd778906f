/*
 * Swaps two sets of objects for a few frames. Initiate turns objectsToActivate on and
 * objectsToRemainDeactivated off, then a coroutine waits numberOfFrames ends of frame and reverses
 * both.
 */
using UnityEngine;

public class ActivateOnFirstNFrames : MonoBehaviour {

    public GameObject[] objectsToActivate;
    public GameObject[] objectsToRemainDeactivated;

    public bool doItOnEnable = true;
    public int numberOfFrames = 2;
    private int framesWaited;

    private void OnEnable()
    {
        if (doItOnEnable)
            Initiate();
    }



    System.Collections.IEnumerator ActivateAndWait()
    {
        // The do-while waits at least one frame even if numberOfFrames is zero or negative; with
        // 2, it yields twice before Deactivate.
        do
        {
            yield return new WaitForEndOfFrame();
            framesWaited++;
        }
        while (framesWaited < numberOfFrames);
        Deactivate();
    }

    public void Initiate()
    {
        // The counter is shared, so a coroutine still running from an earlier call also counts on
        // from zero.
        framesWaited = 0;
        Activate();
        StartCoroutine(ActivateAndWait());
    }

    void Activate()
    {
        foreach(GameObject go in objectsToRemainDeactivated)
        {
            go.SetActive(false);
        }
        foreach(GameObject go in objectsToActivate)
        {
            go.SetActive(true);
        }
    }

    void Deactivate()
    {
        foreach(GameObject go in objectsToActivate)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in objectsToRemainDeactivated)
        {
            go.SetActive(true);
        }
    }
}
