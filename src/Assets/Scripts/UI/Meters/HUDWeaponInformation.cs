/*
 * Keeps a HUD panel in step with the player's equipped weapon and ammo. Start subscribes to the
 * gun's ammo-change event and to the weapon set's weapon-change event. The ammo subscription is
 * made only when an ammo bar is assigned. Start then calls each handler once, so the panel is
 * correct before any event fires. A null weapon blanks the icon, title and info text.
 */
using UnityEngine;
using UnityEngine.UI;
using DialogueSystem;

public class HUDWeaponInformation : MonoBehaviour
{

    [Header("HUD Weapon")]
    public Image img;
    public Text title;
    public Text info;
    public HUDFillBar ammoFill;
    public DialogueCharacter.IconStyle whichIcon;

    private void Start()
    {
        if (ammoFill != null)
        {
            PersistentSingleton<GameManager>.instance.GetPlayer().Gun.OnAmmoChange += UpdateAmmoInfo;

            UpdateAmmoInfo(PersistentSingleton<GameManager>.instance.GetPlayer().Gun);
        }

        PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.OnWeaponChange += UpdateWeaponInfo;
        
        // CurrentEquippedWeapon can be null when nothing is equipped, so null is passed through
        // rather than dereferenced.
        var weapon = PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.CurrentEquippedWeapon;
        UpdateWeaponInfo(weapon == null ? null : weapon.character);
    }

    void UpdateAmmoInfo(AmmoGun gun)
    {
        if (gun == null)
            return;
        // Border units come from maxAmmo before the fill rate is set.
        ammoFill.SetBorderUnits(gun.maxAmmo);
        ammoFill.SetRate(gun.ammo / gun.maxAmmo, true);
    }

    void UpdateWeaponInfo(DialogueCharacter character)
    {
        
        if (img != null)
        {
            img.sprite = character == null ? null : GetIcon(character);
        }

        if (title != null)
        {
            title.text = character == null ? null : character.characterName;
        }


        if (info != null)
        {
            info.text = character == null ? null : character.characterInfo;
        }
        
        // The secondary-shot cost is read from the gun again on every weapon change rather than
        // cached.
        if (ammoFill != null)
        {
            ammoFill.SetCostShow(PersistentSingleton<GameManager>.instance.GetPlayer().Gun.GetAmmoCostForSecondaryShots());
        }
    }

    Sprite GetIcon(DialogueCharacter character)
    {
        return character.GetIcon(whichIcon);
    }
}
