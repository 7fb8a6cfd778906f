/*
 * ResetInfo copies the character's name, description and icon, the latter in iconStyle, into
 * whichever of the three UI fields are assigned. It runs on Start, on each OnEnable and on
 * SetCharacter, so a page shown again or given a new character refreshes. Subclasses build on
 * these virtual methods.
 */
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

// Shows a character's name, description and icon: a glossary page, and the base of the powerup, item and weapon shows.
public class CharacterInfoShow : MonoBehaviour, ICharacterSetHandler
{
    [Header("Character")]
    public DialogueCharacter character;
    public DialogueCharacter.IconStyle iconStyle = DialogueCharacter.IconStyle.Normal;

    [Header("Info")]
    public Text characterName;
    public Text characterInfo;
    public Image icon;

    protected virtual void Start()
    {
        ResetInfo();
    }

    protected virtual void OnEnable()
    {
        ResetInfo();
    }

    public virtual void SetCharacter(DialogueCharacter c)
    {
        character = c;
        ResetInfo();
    }

    protected virtual void ResetInfo()
    {
        // With no character nothing is written, so the fields keep their earlier text and sprite.
        if (character == null)
        {
            return;
        }

        if (characterName != null)
        {
            characterName.text = character.characterName;
        }
        if (characterInfo != null)
        {
            characterInfo.text = character.characterInfo;
        }
        if (icon != null)
        {
            icon.sprite = character.GetIcon(iconStyle);
        }
    }
}
