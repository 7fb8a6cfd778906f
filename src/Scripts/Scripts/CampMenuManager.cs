using Rewired;
using UnityEngine;

// The camp's menu (rest, teleport to the discovered camps with the TeleportList): opened at a camp, it locks the player
// and turns on the camp menu's actions; Back, its leave button or a teleport (TeleportList.Sleep) close it again.
[RequireComponent(typeof(Switchable))]
public class CampMenuManager : PersistentSingleton<CampMenuManager>
{
    private const string CampLockID = "Camp";

    private Switchable _switchable;

    protected override void Awake()
    {
        base.Awake();
        _switchable = GetComponent<Switchable>();
    }

    private void OnEnable()
    {
        ReInput.players.GetPlayer(0).AddInputEventDelegate(OnBack, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.Back);
    }

    private void OnDisable()
    {
        if (ReInput.isReady)
        {
            ReInput.players.GetPlayer(0).RemoveInputEventDelegate(OnBack);
        }
    }

    private void OnBack(InputActionEventData data)
    {
        TurnOff();
    }

    public bool IsOn()
    {
        return _switchable.IsOn();
    }

    public void TurnOn()
    {
        if (_switchable.IsOn())
        {
            return;
        }
        PersistentSingleton<GameManager>.instance.GetPlayer().Lock(CampLockID, false, false);
        PersistentSingleton<GameManager>.instance.GetPlayer().SetExchangingMoney(true);
        PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.MenuCamp);
        _switchable.TurnOn();
    }

    public void TurnOff()
    {
        if (!_switchable.IsOn())
        {
            return;
        }
        _switchable.TurnOff();
        PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.MenuCamp);
        PersistentSingleton<GameManager>.instance.GetPlayer().Unlock(CampLockID);
        PersistentSingleton<GameManager>.instance.GetPlayer().SetExchangingMoney(false);
    }
}
