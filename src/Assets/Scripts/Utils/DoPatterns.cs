/*
 * Runs staged groups of event patterns. Invoking a group picks its next pattern, fires that
 * pattern's DoEvent list and activates its Enabler. Invoke always acts on the group at the stored
 * index. NextGroup, NextGroupLooping or NextGroupAndInvoke move the index on, and each of them
 * deactivates the group being left first. Awake switches every pattern off, so nothing is active
 * until Invoke runs from code, the inspector button, InvokeEvent or OnEnable with
 * invokeCurrentOnEnable set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DoPatterns : MonoBehaviour, IEvent
{
    [Serializable]
    public class Pattern
    {
        [SerializeField]
        private Enabler whatToDo;
        [SerializeField]
        private List<DoEvent> theEvents = new List<DoEvent>();

        /// <summary>
        /// Fires every event in list order before activating the Enabler; a null Enabler is
        /// skipped, so a pattern can be events only.
        /// </summary>
        public void Invoke()
        {
            foreach (var theEvent in theEvents)
            {
                theEvent.InvokeEvent();
            }

            if (whatToDo != null)
            {
                whatToDo.SetActive(true);
            }
        }

        public void Disable()
        {
            if (whatToDo != null)
            {
                whatToDo.SetActive(false);
            }
        }

        public void AddEvent (DoEvent item)
        {
            theEvents.Add(item);
        }

    }

    [Serializable]
    public class PatternGroup
    {
        public enum PatternGroupStyle { Random, Loop }
        public PatternGroupStyle style;

        public List<Pattern> patterns = new List<Pattern>();

        /// <summary>
        /// Index of the pattern last invoked; it starts at 0, so with Loop style the first Invoke
        /// runs pattern 1, not pattern 0.
        /// </summary>
        private int _current;

        public void Invoke()
        {
            if (patterns.Count <= 0)
                return;
            // The previous pattern is switched off before the next is chosen and enabled; Random
            // may pick the same index again.
            patterns[_current].Disable();
            switch (style)
            {
                case PatternGroupStyle.Random:
                    _current = UnityEngine.Random.Range(0, patterns.Count);
                    break;
                case PatternGroupStyle.Loop:
                    // Loop wraps: with 3 patterns and _current 2, the next index is (2+1)%3 = 0.
                    _current = (_current + 1) % patterns.Count;
                    break;
            }

            patterns[_current].Invoke();
        }

        public void DisableCurrent()
        {
            patterns[_current].Disable();
        }

        public void DisableAll()
        {
            foreach (var pattern in patterns)
            {
                pattern.Disable();
            }
        }
    }

    public event DelIEventCalled OnEventInvoked;

    public enum LevelStyle { StopsAtMaximum, Loop }

    public bool invokeCurrentOnEnable;
    [ReadOnly, SerializeField]
    private int _currentGroup;

    public List<PatternGroup> patternGroups = new List<PatternGroup>();

    public void DeactivateCurrentGroup()
    {
        patternGroups[_currentGroup].DisableAll();
    }

    public void NextGroupAndInvoke(bool looping)
    {
        if (looping)
        {
            NextGroupLooping();
        }
        else
        {
            NextGroup();
        }
        
        Invoke();
    }

    public void NextGroup()
    {
        DeactivateCurrentGroup();

        // Clamped at the last group: with 3 groups at index 2 the index stays 2, the group is
        // still deactivated and can then be invoked again.
        if (_currentGroup < (patternGroups.Count - 1))
        {
            _currentGroup += 1;
        }
    }

    public void NextGroupLooping()
    {
        DeactivateCurrentGroup();

        _currentGroup = (_currentGroup + 1) % patternGroups.Count;
    }

    [Button]
    public void Invoke()
    {
        patternGroups[_currentGroup].Invoke();
        if (OnEventInvoked != null)
        {
            OnEventInvoked();
        }
    }

    void Awake()
    {
        foreach (var patternGroup in patternGroups)
        {
            patternGroup.DisableAll();
        }
    }


    void OnEnable()
    {
        if (invokeCurrentOnEnable)
        {
            Invoke();
        }
    }

    void OnDisable()
    {
        DeactivateCurrentGroup();
    }

    [Button]
    public void ChildrenAsPattern()
    {
        // Replaces every existing group with one group holding one pattern built from the direct
        // children; children without a DoEvent are skipped and no Enabler is set.
        patternGroups = new List<PatternGroup>();
        PatternGroup myPatternGroup = new PatternGroup();
        Pattern myPattern = new Pattern();

        foreach (Transform child in this.transform)
        {
            FillPatternFromTransform(myPattern, child);
        }

        myPatternGroup.patterns.Add(myPattern);
        patternGroups.Add(myPatternGroup);
    }

    void FillPatternFromTransform(Pattern pat, Transform child)
    {
        var theEvent = child.GetComponent<DoEvent>();
        if (theEvent != null)
        {
            pat.AddEvent(theEvent);
        }
    }

    public void InvokeEvent()
    {
        Invoke();
    }
}
