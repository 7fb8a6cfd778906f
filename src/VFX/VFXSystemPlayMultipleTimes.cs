/*
 * Plays the sibling VFXSystem several times in a row, waiting timeBetweenThem seconds after each
 * play. Each call starts its own coroutine, so overlapping calls run side by side.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(VFXSystem))]
public class VFXSystemPlayMultipleTimes : MonoBehaviour {
    private VFXSystem vfx;

    public int numberOfTimes = 3;

    public float timeBetweenThem = 0.5f;

    public bool doOnEnable;

    private void Awake() {
        vfx = GetComponent<VFXSystem>();
    }

    private void OnEnable() {
        if (doOnEnable) {
            PlayMultipleTimes();
        }
    }

    [Button]
    public void PlayMultipleTimes() {
        StartCoroutine(PlayMultipleTimesRoutine(numberOfTimes));
    }

    public void PlayMultipleTimes(int specificAmount) {
        StartCoroutine(PlayMultipleTimesRoutine(specificAmount));
    }

    IEnumerator PlayMultipleTimesRoutine(int amountOfTimes) {
        int amount = amountOfTimes;
        // A count of zero or less plays nothing, and three plays at 0.5 s take about 1.5 s,
        // because the loop also waits after the last play.
        while (amount > 0) {

            vfx.Play();
            yield return new WaitForSeconds(timeBetweenThem);
            amount--;
        }
    }
}
