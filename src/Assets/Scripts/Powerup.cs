/*
 * Tracks the unlock progress of one powerup. StartState must be called exactly once before any
 * other call: it fixes the current state, copies the starting limits into it and saves through
 * PowerupManager. Unlock checks the count against maxCount and, when given an ID, rejects an ID it
 * already holds. It then unlocks the character's story event, invokes onUnlockPowerup, raises the
 * count and saves again. IsUnlocked reads StoryManager's flag for that event rather than the
 * count.
 */
using DialogueSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Powerup : MonoBehaviour
{
	[Serializable]
	public class State
	{
		public List<string> unlockIds;
		public bool countsForLevel;
		public bool countsAsChest;
		public int maxCount;
		public int currentCount;
	}

	public DialogueCharacter character;

	[Space]
	public bool startsUnlocked;

	[Space]
	public UnityEvent onUnlockPowerup;

	[Space]
	[SerializeField]
	private State _startingState;

	[ReadOnly]
	[SerializeField]
	private State _currentState;

	public bool addsToGlossary = true;

	private bool _started;

	private void Start()
	{
		if (character == null)
		{
			Debug.LogError("Powerup with no character set!");
		}
		else
		{
			if (character.storyEvent == StoryEvent.None)
			{
				Debug.LogError("Powerup character has no story event!");
			}

			// The story event is unlocked at Start only for powerups marked startsUnlocked; this
			// still runs when the event is None, after the error is logged.
			if (!startsUnlocked) return;
			PersistentSingleton<StoryManager>.instance.UnlockEvent(character.storyEvent);
		}
	}

	private void Save()
	{
		PersistentSingleton<PowerupManager>.instance.SavePowerupState(this, _currentState);
	}

	public void StartState()
	{
		StartState(_startingState);
	}

	public bool CountsAsChest()
	{
		return _startingState.countsAsChest;
	}

	public int StartingMaxCount
	{
		get
		{
			return _startingState.maxCount;
		}
	}

	/// <summary>
	/// A state passed in, such as a loaded save, keeps its unlockIds and currentCount, but maxCount
	/// and countsForLevel are always replaced with the starting values. For example, a saved
	/// maxCount of 3 with a starting maxCount of 5 becomes 5, and the saved count is kept.
	/// </summary>
	public void StartState(State state)
	{
		if (_started)
		{
			Debug.LogWarning("Starting powerup that has been started already");
			return;
		}
		_started = true;
		// The state is stored by reference, not copied. The parameterless overload passes
		// _startingState itself, so later unlocks then change the starting state as well.
		_currentState = state;
		_currentState.maxCount = _startingState.maxCount;
		_currentState.countsForLevel = _startingState.countsForLevel;
		Save();
	}

	private void Effect()
	{
		onUnlockPowerup.Invoke();
	}

	public int MaxCount()
	{
		return _currentState.maxCount;
	}

	public int CurrentCount()
	{
		return _currentState.currentCount;
	}

	public bool CountsForLevel()
	{
		return _currentState.countsForLevel;
	}

	public bool IsUnlocked(string unlockID)
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		return IsUnlocked() && _currentState.unlockIds.Contains(unlockID);
	}

	public bool IsUnlocked()
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		return PersistentSingleton<StoryManager>.instance.GetEvent(character.storyEvent);
	}

	public bool CanUnlock(string unlockID)
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		if (CanUnlock())
		{
			return !_currentState.unlockIds.Contains(unlockID);
		}
		return false;
	}

	public bool CanUnlock()
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		// A powerup is maxed when its count reaches maxCount: with maxCount 3 and currentCount 3,
		// this returns false.
		return _currentState.currentCount < _currentState.maxCount;
	}

	public bool Unlock(string unlockID)
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		if (!CanUnlock(unlockID))
		{
			Debug.LogWarning("Unlocking powerup that has been MAXED or with ID that has been used already!");
			return false;
		}
		// CanUnlock(unlockID) has already confirmed that the count is below the maximum, so the
		// Unlock call that follows passes its own check once the ID is recorded.
		_currentState.unlockIds.Add(unlockID);
		return Unlock();
	}

	public bool Unlock()
	{
		if (!_started)
		{
			Debug.LogWarning("Using powerup that hasnt started");
			return false;
		}
		if (!CanUnlock())
		{
			Debug.LogWarning("Unlocking powerup that reached MAX");
			return false;
		}
		// The bool cast uses Unity's existence check. Without a StoryManager the story event is
		// skipped, but the effect, the count increase and the save still happen.
		if ((bool)PersistentSingleton<StoryManager>.instance)
		{
			PersistentSingleton<StoryManager>.instance.UnlockEvent(character.storyEvent);
		}
		Effect();
		_currentState.currentCount++;
		// Saving after the increment makes the stored state include this unlock.
		Save();
		return true;
	}
}
