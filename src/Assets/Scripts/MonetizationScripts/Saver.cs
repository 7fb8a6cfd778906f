/*
 * Records in SaveManager that a scene object has died, and on a later load applies a chosen action
 * to objects already recorded. Awake builds a save ID and asks SaveManager whether it exists.
 * Death is saved on the linked HealthContainer's OnDie, on OnDestroy or on OnDisable, each
 * switched by its own flag. The loadedDead flag keeps an object that loaded as dead from being
 * written again. Subclasses override AlreadySaved to change what happens at load time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Saver : MonoBehaviour
{
    public enum WhenDestroy
    {
        Nothing,
        Destroy_GameObject,
        Deactivate_GameObject,
        Use_HealthContainer_Destroy,
        Custom
    }

    [System.Serializable]
    public class Custom
    {
        public UnityEvent onLoadedDead;
        public GameObject[] toDestroy;
        public MonoBehaviour[] toDisable;

        public void DoCustom()
        {
            onLoadedDead.Invoke();

            foreach(var go in toDestroy) Destroy(go);
            foreach(var behavior in toDisable) behavior.enabled = false;
        }
    }

    public HealthContainer link;
    public Saver.Custom customWhatToDo;

    [Header("When to save")]
    public bool saveOnContainerDeath;
    public bool saveOnDestroy;
    public bool saveOnDisable;

    [ReadOnly]
    public string _saveID;
    [SerializeField]
    private string _customSaveID;

    private bool loadedDead;

    public bool temporary = true;

    [Header("If it's already destroyed, what to do?")] 
    public WhenDestroy whatToDoWhenDestroy = WhenDestroy.Destroy_GameObject;

    /// <summary>
    /// Runs on editor reset. It searches the children, inactive ones included, for a
    /// HealthContainer. If one is found, the object saves on its death and uses its Destroy when
    /// reloaded.
    /// </summary>
    private void Reset()
    {
        if(link == null)
        {
            link = GetComponentInChildren<HealthContainer>(true);

            if(link != null)
            {
                saveOnContainerDeath = true;
                whatToDoWhenDestroy = WhenDestroy.Use_HealthContainer_Destroy;
            }
        }
    }

    /// <summary>
    /// The ID must exist before CheckSavedDeath reads it. CheckSavedDeath can call AlreadySaved, so
    /// subclasses must have their fields ready before calling this.
    /// </summary>
    protected virtual void Awake()
    {
        SetUniqueSaveID();
        CheckSavedDeath();
    }

    private void OnEnable()
    {
        if(link != null && saveOnContainerDeath)
        {
            link.OnDie += OnLinkDeath;
        }
    }
    private void OnDisable()
    {
        if(link != null && saveOnContainerDeath)
        {
            link.OnDie -= OnLinkDeath;
        }

        if(saveOnDisable) SaveDeath();
    }

    public void OnDestroy()
    {
        if(saveOnDestroy) SaveDeath();
    }

    private void OnLinkDeath(HealthEffectType type, IHealthContainer health)
    {
        SaveDeath();
    }

    /// <summary>
    /// A custom ID set in the inspector takes precedence. Otherwise the ID is the active scene name
    /// followed by the dotted path from the root; for example, scene Level1 with Coin under Room
    /// gives Level1Room.Coin. Two objects with the same path share one saved entry.
    /// </summary>
    private void SetUniqueSaveID()
    {
        if(_customSaveID != string.Empty)
        {
            _saveID = _customSaveID;
            return;
        }

        string gameObjectName = gameObject.name;

        for(var parent = transform.parent; parent != null; parent = parent.parent)
            gameObjectName = parent.name + "." + gameObjectName;

        _saveID = $"{SceneManager.GetActiveScene().name}{gameObjectName}";
    }

    private string GetUniqueSaveID()
    {
        return _saveID;
    }

    private void SaveDeath()
    {
        // Skipped for objects that loaded as dead. The Destroy or SetActive(false) done by
        // AlreadySaved fires OnDestroy or OnDisable, and without this check the entry would be
        // written again.
        if(!loadedDead) SaveManager.instance.Set(GetUniqueSaveID(), true, temporary);
    }

    private void CheckSavedDeath()
    {
        if(SaveManager.instance.Has(GetUniqueSaveID()))
        {
            loadedDead = true;
            AlreadySaved();
        }
    }

    public virtual void AlreadySaved()
    {
        switch(whatToDoWhenDestroy)
        {
            case WhenDestroy.Nothing:
                break;
            case WhenDestroy.Destroy_GameObject:
                Destroy(gameObject);
                break;
            case WhenDestroy.Deactivate_GameObject:
                gameObject.SetActive(false);
                break;
            // link must be assigned when this option is chosen.
            case WhenDestroy.Use_HealthContainer_Destroy:
                link.Destroy();
                break;
            case WhenDestroy.Custom:
                customWhatToDo.DoCustom();
            break;
        }
    }
}
