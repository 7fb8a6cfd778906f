/*
 * Spawns a set amount of money through the money manager at a drop point, with a force multiplier.
 * The drop point falls back to this object's transform when left empty, both at runtime and when
 * the component is reset in the editor.
 */
using UnityEngine;

public class MoneyDropCommand : MonoBehaviour {
    public Transform dropMoneyPosition;
    public int amount = 150;
    public float forceMultiplier = 1f;

    public void Awake() {
        if( dropMoneyPosition == null ) {
            dropMoneyPosition = transform;
        }
    }

    public void Reset() {
        if( dropMoneyPosition == null ) {
            dropMoneyPosition = transform;
        }
    }

    public void DropMoney() {
        var money = PersistentSingleton<MoneyManager>.instance;

        money.InstanceMoney( amount, dropMoneyPosition.position, forceMultiplier );
    }
}
