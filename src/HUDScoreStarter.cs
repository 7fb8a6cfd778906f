/*
 * On Start and/or each enable, depending on its flags, sets the sibling HUDScore to startScore
 * instantly and then animates it to scoreToSet; with the defaults that is 0 to 100 on Start.
 */
using UnityEngine;

[RequireComponent(typeof(HUDScore))]
public class HUDScoreStarter : MonoBehaviour
{
    public int startScore;
    public int scoreToSet = 100;
    public bool doOnStart = true;
    public bool doOnEnable;
    private HUDScore _hudScore;

    private void Start()
    {
        if(_hudScore == null)
            _hudScore = GetComponent<HUDScore>();
        if (doOnStart)
        {
            _hudScore.UpdateScoreImmediate(startScore);
            _hudScore.UpdateScore(scoreToSet);
        }
    }

    private void OnEnable()
    {
        // Fetched here too because OnEnable runs before Start.
        if(_hudScore == null)
            _hudScore = GetComponent<HUDScore>();
        if (doOnEnable)
        {
            _hudScore.UpdateScoreImmediate(startScore);
            _hudScore.UpdateScore(scoreToSet);
        }
    }
}
