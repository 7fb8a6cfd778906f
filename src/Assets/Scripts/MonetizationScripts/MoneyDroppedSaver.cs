/*
 * Changes the sibling MoneyDropRandom when the object was already saved as dead. By default the
 * object is left alive with a smaller drop.
 */
using UnityEngine;

[RequireComponent(typeof(MoneyDropRandom))]
public class MoneyDroppedSaver : Saver
{
    private MoneyDropRandom moneyDrop;

    [Header("It saved its destruction. What are the new values?")]
    [Range(0, 1)]
    public float newChanceWhenAlreadyDead = 0.05f;

    public int newAmount = 3;
    public int newRandomAmountVariance = 2;

    [Space(10f)]
    public bool overrideWhatToDoWhenDestroy = true;

    protected override void Awake()
    {
        // Assigned before base.Awake because base.Awake may call AlreadySaved, which writes to
        // moneyDrop.
        moneyDrop = GetComponent<MoneyDropRandom>();
        base.Awake();
    }

    public override void AlreadySaved()
    {
        // With the override off, the base action still runs first, such as destroying the object,
        // and the drop values below are written anyway.
        if(!overrideWhatToDoWhenDestroy) base.AlreadySaved();

        moneyDrop.amount = newAmount;
        moneyDrop.randomAmountVariance = newRandomAmountVariance;
        moneyDrop.chanceToDrop = newChanceWhenAlreadyDead;
    }
}
