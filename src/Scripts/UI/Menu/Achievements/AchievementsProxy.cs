/*
 * Listens for achievement unlocks and shows their ids on a panel that fades out over seven seconds
 * and then hides itself. An unlock that arrives while a fade is still playing is added to the same
 * text, and the fade restarts from full opacity.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class AchievementsProxy : MonoBehaviour {

	public CanvasGroup canvasGroup;
	public Text text;

	private Tweener tween;

	void Start() {

		if (PersistentSingleton<AchievementsManager>.instance != null) {
			PersistentSingleton<AchievementsManager>.instance.onAchievementUnlock.AddListener(OnAchievementUnlocked);
		}

		if (canvasGroup) {
			canvasGroup.gameObject.SetActive(false);
		}
	}

	void OnAchievementUnlocked(AchievementsManager.AchievementInGameID inGameID) {
		ShowAchievement(inGameID);
	}

	/// <summary>
	/// Shows an achievement.
	/// </summary>
	void ShowAchievement(AchievementsManager.AchievementInGameID inGameID) {
		
		Debug.Log("Achievement Unlocked: " + inGameID.ToString());

		if (!canvasGroup || !text) return;

		canvasGroup.gameObject.SetActive(true);
		canvasGroup.alpha = 1;

		// A running fade means the panel is still visible, so the new id is appended and the old
		// tween killed before its OnComplete can hide the panel.
		if (tween != null && tween.IsPlaying()) {
			text.text += "\n" + inGameID.ToString();
			tween.Kill();
		}
		else {
			text.text = "Achievement Unlocked:";
			text.text += "\n" + inGameID.ToString();
		}

		tween = canvasGroup.DOFade(0, 7.0f)
			.OnComplete(
				delegate() {
					canvasGroup.gameObject.SetActive(false);
				}
			);
	}
}
