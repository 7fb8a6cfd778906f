/*
 * Shows the run picked by type: scene and chest completion percentages go into texts and score
 * counters whenever StatisticsManager signals a change, and the run time refreshes every frame. In
 * cheat mode, raw counts are shown as well.
 */
using System;
using Dandara.Cheat;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsShow : MonoBehaviour {
	public StatisticsManager.RunType type;
	public Text timeText;
    public Text scenesText;
	public Text chestsText;

    public Text scenesDevTex;
    public Text chestsDevText;

    public HUDScoreStarter scenesScore;
    public HUDScoreStarter chestsScore;

	public StatisticsManager.RunState Run {
		get {
			return PersistentSingleton<StatisticsManager>.instance.GetRun(type);
		}
	}

	void Start () {
        // It subscribes first and then renders once, so the UI is filled before any change event
        // arrives.
        PersistentSingleton<StatisticsManager>.instance.onStatisticsChanged.AddListener(OnUpdateStatistics);
        OnUpdateStatistics();
    }

    void OnUpdateStatistics() {
        if (chestsText != null) {
            // The ratio is truncated, not rounded: 0.876 gives 87, shown as "87%". The #00 format
            // pads to two digits, so 0.05 shows "05%".
            chestsText.text = string.Format("{0:#00}%", (int) (Run.ChestsRatio*100f));
        }

        if (scenesText != null) {
            scenesText.text = string.Format("{0:#00}%", (int) (Run.ScenesRatio*100));
        }

        if(chestsScore != null)
        {
            chestsScore.scoreToSet = (int)(Run.ChestsRatio * 100f);
        }

        if (scenesScore != null)
        {
            scenesScore.scoreToSet = (int) (Run.ScenesRatio * 100);
        }

        if (CheatMode.IsInCheatMode)
        {
            //UI dev info
            if (this.chestsDevText != null)
            {
                this.chestsDevText.text = String.Format("({0}/{1})", Run.NChests, Run.MaxChests); ;
            }

            if (this.scenesDevTex != null)
            {
                this.scenesDevTex.text = String.Format("({0}/{1})", Run.NScenes, Run.MaxScenes); ;
            }
        }

       

    }

    void Update () {
        if (!timeText) {
			return;
		}

		TimeSpan t = TimeSpan.FromSeconds(Run.time);

        if (timeText != null)
        {
            // For example, 3725 seconds shows 1:02:05.
            timeText.text = string.Format("{0:D1}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }

    }
}
