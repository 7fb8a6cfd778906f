/*
 * Shows the player gun's ammo as a bar whose border height is pixelsPerAmmo times maxAmmo. Awake
 * takes the gun from the game manager, and the handler listens only while the component is
 * enabled, so the bar updates only on ammo change events.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDAmmo : Switchable {

    public Image border;
    public Image fill;

    private AmmoGun playerGun;

    protected override void Awake() {
        base.Awake();
        playerGun = PersistentSingleton<GameManager>.instance.GetPlayer().Gun;
    }

    public float pixelsPerAmmo;

    public override void OnEnable() {
        base.OnEnable();
        playerGun.OnAmmoChange += OnAmmoChange;
    }

    public override void OnDisable() {
        base.OnDisable();
        playerGun.OnAmmoChange -= OnAmmoChange;
    }

    private void OnAmmoChange(AmmoGun gun) {
        SetMaxAmmo(gun);
        SetAmmo(gun);
    }

    private void SetMaxAmmo(AmmoGun gun) {
        border.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pixelsPerAmmo * gun.maxAmmo);
    }

    private void SetAmmo(AmmoGun gun) {
        // The fill is one minus the ammo ratio, so a full gun shows an empty fill.
        fill.fillAmount = 1f - (gun.ammo / gun.maxAmmo);
    }

}
