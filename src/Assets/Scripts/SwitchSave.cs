/*
 * Keeps one SwitchSave alive across scene loads through the static inst field: the first Awake
 * claims it and marks its object DontDestroyOnLoad, and any later copy destroys its own object at
 * once. Delete and Save return without acting unless hasInitilized is true; Exist reports true for
 * any name and Load returns null.
 */
using UnityEngine;

public class SwitchSave : MonoBehaviour
{
    static SwitchSave inst;

    private bool hasInitilized;

    public static SwitchSave Instance()
    {
        return inst;
    }

    void Awake()
    {
        if (inst != null) {
            DestroyImmediate(gameObject);
            return;
        }

        inst = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (inst.gameObject == gameObject) {
        }
    }

    public void Delete(string fileName)
    {
        if (!hasInitilized)
            return;
    }

    public bool Exist(string fileName)
    {
        return true;
    }

    public void Copy(string fileName, string newFileName)
    {
    }

    public void Save(byte[] saveData, string fileName)
    {
        if (!hasInitilized)
            return;
    }

    public byte[] Load(string fileName)
    {
        return null;
    }
}
