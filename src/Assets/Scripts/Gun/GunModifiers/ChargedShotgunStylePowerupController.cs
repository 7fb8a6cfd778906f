/*
 * Gathers the shell lists from ChargedShotgunStyleLevel components in its children, in hierarchy
 * order, and returns the list for the selected level.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargedShotgunStylePowerupController : MonoBehaviour {
	
	protected Level[] Levels {
		get {
			// Gathered once on first access and then cached, so children added later are not
			// included.
			if (_levels == null) {
				var levelsComps = GetComponentsInChildren<ChargedShotgunStyleLevel>();
				_levels = new Level[levelsComps.Length];
				for (int i = 0, count = levelsComps.Length; i < count; ++i) {
					_levels[i] = levelsComps[i].level;
				}
			}
			return _levels;
		}
	}
	private Level[] _levels;

	[System.Serializable]
	public class Level {
		public List<ChargedShotgunStyle.Shell> chargeSteps;
	}

	[Header("Getting levels from children.")]
	[SerializeField]
	private int currentLevel;
	
	public List<ChargedShotgunStyle.Shell> GetCurrentShellList() {
		return Levels[currentLevel].chargeSteps;
	}

	public int GetLevel() {
		return currentLevel;
	}

	public void SetLevel(int level) {
		// Keeps the index within the gathered levels; for example, 5 with three levels becomes 2.
		currentLevel = Mathf.Clamp(level, 0, Levels.Length - 1);
	}

}
