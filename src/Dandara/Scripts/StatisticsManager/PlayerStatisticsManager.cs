/*
 * Persistent singleton that lists statistic kinds and accepts a statistic type with a float value.
 */
using UnityEngine;
using Dandara.Analytics;

public class PlayerStatisticsManager : PersistentSingleton<PlayerStatisticsManager> {

    public enum StatisticType {
        CountJumps,
        CountDeaths,
        AmmountSaltSpent = 10
    }

    public void AddStat(StatisticType type, float val) {
    }
}
