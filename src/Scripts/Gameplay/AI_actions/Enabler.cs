/*
 * Switches a configured group of behaviours, game objects, animator bools and UnityEvents on or
 * off together from one flag, and keeps the last requested state in Enabled. SetActive is only an
 * alias for SetEnabled. AllGameObjects lists the referenced objects, filtered by which group they
 * belong to.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

[System.Serializable]
public class Enabler
{
    /// <summary>
    /// Chooses the groups AllGameObjects yields: Activateable covers gameObjectsToActivate plus the
    /// objects that hold behavioursToEnable, and Deactiateable covers only gameObjectsToDeactivate.
    /// </summary>
    public enum ForeachType {
        All,
        Activateable,
        Deactiateable
    };

    public Behaviour[] behavioursToEnable;
    public GameObject[] gameObjectsToActivate;
    public GameObject[] gameObjectsToDeactivate;
    public AnimatorBoolsSet animatorToSetParameters;
    public Events events;

    [System.Serializable]
    public class Events
    {
        public UnityEvent whenOn;
        public UnityEvent whenOff;

        /// <summary>
        /// A true flag raises whenOn and a false flag raises whenOff; an event that was never
        /// assigned is skipped.
        /// </summary>
        public void Set(bool on)
        {
            if (on)
            {
                if (whenOn != null) whenOn.Invoke();
            }
            else
            {
                if (whenOff != null) whenOff.Invoke();
            }
        }
    }

    public bool Enabled { get; private set; }
    public void SetEnabled(bool set)
    {
        if (behavioursToEnable != null)
        {
            // A null array or a null entry is skipped, so partly filled inspector lists still
            // switch every assigned target.
            foreach (var behavioursToEnable in behavioursToEnable)
            {
                if (behavioursToEnable == null)
                    continue;
                behavioursToEnable.enabled = set;
            }
        }
           
        if (gameObjectsToActivate != null)
        {
            foreach (var gameObjectsToActivate in gameObjectsToActivate)
            {
                if (gameObjectsToActivate == null)
                    continue;
                gameObjectsToActivate.SetActive(set);
            }
        }    

        if (gameObjectsToDeactivate != null)
        {
            foreach (var gameObjectsToDeactivate in gameObjectsToDeactivate)
            {
                if (gameObjectsToDeactivate == null)
                    continue;
                // The flag is inverted for this group, so turning the Enabler on hides these
                // objects and turning it off shows them again.
                gameObjectsToDeactivate.SetActive(!set);
            }
        }
            

        if (animatorToSetParameters != null)
            animatorToSetParameters.SetEnabled(set);

        if (events != null)
            events.Set(set);

        // Set only after every target has been switched, and set even when no targets are
        // assigned.
        Enabled = set;
    }

    public void SetActive(bool set)
    {
        SetEnabled(set);
    }

    /// <summary>
    /// Yields activate objects, then deactivate objects, then the owners of behaviours, in that
    /// order; for All an object listed in several groups is yielded more than once.
    /// </summary>
    public IEnumerable<GameObject> AllGameObjects(ForeachType feach)
    {
        if (feach == ForeachType.Activateable || feach == ForeachType.All)
        {
            foreach (var obj in gameObjectsToActivate)
                yield return obj;
        }

        if (feach == ForeachType.Deactiateable || feach == ForeachType.All)
        {
            foreach (var obj in gameObjectsToDeactivate)
                yield return obj;
        }

        if (feach == ForeachType.Activateable || feach == ForeachType.All)
        {
            foreach (var obj in behavioursToEnable)
                if (obj != null)
                    yield return obj.gameObject;
        }
    }
}
