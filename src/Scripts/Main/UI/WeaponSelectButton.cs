using UnityEngine;
using UnityEngine.UI;

// One button of the weapon selection: shows an unlocked weapon and gives it to the player when pressed.
public class WeaponSelectButton : Dandara.Inventory.WeaponChanger
{
	[SerializeField] private Button _button;

	void Awake()
	{
		if (_button == null)
			_button = GetComponent<Button>();
		if (_button != null)
			_button.onClick.AddListener(GiveWeapon);
	}

	public void SetChar(DialogueSystem.DialogueCharacter c)
	{
		SetCharacter(c);
	}
}
