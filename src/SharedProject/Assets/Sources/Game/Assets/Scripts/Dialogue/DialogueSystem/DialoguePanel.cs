/*
 * Three dialogue panel positions; Top, being first, is the default value zero.
 */
namespace DialogueSystem
{

    public enum DialoguePanelID
    {
        Top, Bottom, Center
    }
}
