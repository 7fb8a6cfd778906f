/*
 * Sets the required Text once at start to the prefix, the application version, then the suffix.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
    public string prefix = "Version: ";
    public string sufix = string.Empty;

    private void Start()
    {
        Text txt = GetComponent<Text>();
        txt.text = prefix + Application.version + sufix;
    }
}
