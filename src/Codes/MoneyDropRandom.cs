/*
 * With probability chanceToDrop, asks MoneyManager to spawn money whose amount varies around the
 * base amount.
 */
using UnityEngine;

public class MoneyDropRandom : MoneyDrop {
    [Header("Chance logic")]
	[Range(0f, 1f)] public float chanceToDrop = 1f;
    public int randomAmountVariance = 0;

    protected override void GetMoney() {
		if(Random.Range(0f, 1f) < chanceToDrop) {
			MoneyManager m = PersistentSingleton<MoneyManager>.instance;
			// The int overload of Random.Range excludes its max. For example, amount 10 with
			// variance 5 truncates half to 2, giving Range(8, 12), which returns 8 to 11.
			m.InstanceMoney(Random.Range(amount-(int)(randomAmountVariance*0.5f), amount+(int)(randomAmountVariance*0.5f)), health, 1f);
		}
    }
}
