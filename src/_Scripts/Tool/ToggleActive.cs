/*
 * Flips the enabled flag of listed behaviours and the active flag of listed objects each time
 * ToggleEverything runs, optionally forcing them all off in Awake or Start first. A private bool,
 * seeded from startsOn, flips with each toggle so ToggleValue can skip calls that already match
 * it. After each toggle it may instantiate prefabs at this transform, then disables or destroys
 * itself or its object as afterTrigger says.
 */
using UnityEngine;

public class ToggleActive : MonoBehaviour
{
    [HeaderAttribute("Objects")]
    public Behaviour[] behavioursToToggle;
    public GameObject[] objectsToToggle;

    [HeaderAttribute("Deactivate objects/behaviours?")]
    public bool OnAwake;
    public bool OnStart;

    public enum AfterwardsStyle
    {
        NOTHING,
        DEACTIVATE_OBJECT,
        DEACTIVATE_SCRIPT,
        DELETE_SCRIPT,
        DELETE_OBJECT
    }

    [HeaderAttribute("If needs to use booleans")]
    
    private bool state;

    public bool startsOn;
    
    [Space(10)]
    public InstantiatePrefabsHelper instantiateOnToggle;

    public AfterwardsStyle afterTrigger;
    
    protected virtual void Awake()
    {
        state = startsOn;
        if (OnAwake)
        {
            for (int i = 0, c = behavioursToToggle.Length; i < c; i++)
            {
                if (behavioursToToggle[i] == null)
                {
                    continue;
                }
            
                behavioursToToggle[i].enabled = false;
            }
            for (int i = 0, c = objectsToToggle.Length; i < c; i++)
            {
                if (objectsToToggle[i] == null)
                {
                    continue;
                }
            
                objectsToToggle[i].SetActive(false);
            }
        }
    }

    public void Start()
    {
        if (OnStart)
        {
            for (int i = 0, c = behavioursToToggle.Length; i < c; i++)
            {
                if (behavioursToToggle[i] == null)
                {
                    continue;
                }
            
                behavioursToToggle[i].enabled = false;
            }
            for (int i = 0, c = objectsToToggle.Length; i < c; i++)
            {
                if (objectsToToggle[i] == null)
                {
                    continue;
                }
            
                objectsToToggle[i].SetActive(false);
            }
        
        }
    }

    /// <summary>
    /// Toggles only when value differs from the tracked state. Example: state false,
    /// ToggleValue(true) flips everything and sets state true; a second ToggleValue(true) does
    /// nothing.
    /// </summary>
    public void ToggleValue(bool value)
    {
        if (value != state)
        {
            ToggleEverything();
        }
    }
    
    /// <summary>
    /// Each target is inverted from its own current state rather than set to state, so targets that
    /// started out of step stay out of step.
    /// </summary>
    public void ToggleEverything()
    {
        state = !state;
        for (int i = 0, c = behavioursToToggle.Length; i < c; i++)
        {
            if (behavioursToToggle[i] == null)
            {
                continue;
            }
            
            Toggle(behavioursToToggle[i]);
        }
        for (int i = 0, c = objectsToToggle.Length; i < c; i++)
        {
            if (objectsToToggle[i] == null)
            {
                continue;
            }
            
            Toggle(objectsToToggle[i]);
        }
        
        if (instantiateOnToggle != null)
        {
            instantiateOnToggle.Instantiate(transform);
        }

        Afterwards();
    }

    /// <summary>
    /// Runs after every toggle. DEACTIVATE_SCRIPT only stops Unity callbacks, so direct calls to
    /// ToggleEverything still work, while DELETE_OBJECT destroys this whole object.
    /// </summary>
    private void Afterwards()
    {
        switch (afterTrigger)
        {
            case AfterwardsStyle.NOTHING: break;
            case AfterwardsStyle.DEACTIVATE_SCRIPT: enabled = false; break;
            case AfterwardsStyle.DEACTIVATE_OBJECT: gameObject.SetActive(false);
                break;
            case AfterwardsStyle.DELETE_SCRIPT: Destroy(this);
                break;
            case AfterwardsStyle.DELETE_OBJECT: Destroy(gameObject);
                break;
        }
    }

    private void Toggle(GameObject obj)
    {
        // Uses activeSelf, so an object that is inactive only through a parent is still treated as
        // active and gets switched off.
        if (!obj.activeSelf)
        {
            obj.SetActive(true);
        }
        else
        {
            obj.SetActive(false);
        }
    }

    private void Toggle(Behaviour obj)
    {
        if (!obj.enabled)
        {
            obj.enabled = true;
        }
        else
        {
            obj.enabled = false;
        }
    }
    
    
}
