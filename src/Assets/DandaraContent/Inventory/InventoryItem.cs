/*
 * Base for a consumable inventory item whose count, maximum and level live in an ItemState
 * persisted in SaveManager. Awake loads the saved state, or the starting state, and writes it
 * straight back. Every later change follows the same order: save first, then raise OnStateUpdated.
 * Subclasses supply ItemEffect, and UseItem spends a unit only when that effect reports success.
 */
using DialogueSystem;
using UnityEngine;
using UnityEngine.Events;

namespace Dandara.Inventory
{
    public abstract class InventoryItem : MonoBehaviour
    {
        [System.Serializable]
        public struct ItemState
        {
            public int itemMax;
            public int itemCount;
            public int level;
        }

        public DialogueCharacter itemCharacter;
        public ItemState startingState;

        [SerializeField]
        private float useCoolDownDuration;

        [ReadOnly]
        public UnityEvent OnStateUpdated;

        [ReadOnly] 
        [SerializeField]
        private ItemState _state;

        /// <summary>
        /// The key depends on itemCharacter's story event, so itemCharacter must be set before
        /// Awake.
        /// </summary>
        private string GetSaveID()
        {
            return "InventoryItem" + itemCharacter.storyEvent.ToString();
        }

        private void Awake()
        {
            GetState();
            // Writes the loaded state back at once, so the save holds an entry for this item from
            // the start.
            StateUpdated();
        }

        protected void StateUpdated()
        {
            if (PersistentSingleton<SaveManager>.instance != null)
                PersistentSingleton<SaveManager>.instance.Set(GetSaveID(), _state);
        }

        /// <summary>
        /// Without a SaveManager, or with no saved entry, startingState is copied in; because
        /// ItemState is a struct, later changes never alter startingState.
        /// </summary>
        private void GetState()
        {
            if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(GetSaveID()))
                _state = (ItemState)PersistentSingleton<SaveManager>.instance.Get(GetSaveID());
            else
                _state = startingState;
        }

        public float GetCoolDownDuration()
        {
            return useCoolDownDuration;
        }

        /// <summary>
        /// Raises only the maximum; the current count is left as it is.
        /// </summary>
        public void IncreaseItemMax(int ammount = 1)
        {
            _state.itemMax += ammount;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public void IncreaseItemLevel()
        {
            _state.level += 1;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        //Refills the item (up to max)
        public void RefillItem(int ammount = 1)
        {
            // Clamped at the maximum: with max 3 and count 2, a refill of 5 gives min(3, 7) = 3.
            _state.itemCount = Mathf.Min(_state.itemMax, _state.itemCount + ammount);
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public void RefillItemToMax()
        {
            _state.itemCount = _state.itemMax;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public bool HasItem()
        {
            return (_state.itemCount > 0);
        }

        public bool CanCarryMore()
        {
            return (_state.itemCount < _state.itemMax);
        }

        public int ItemCount()
        {
            return _state.itemCount;
        }

        public int ItemMax()
        {
            return _state.itemMax;
        }


        public int ItemLevel()
        {
            return _state.level;
        }
           

        public bool UseItem()
        {
            if (!IsCurrentlyAbleToBeUsed())
                return false;

            // The count drops only when the effect succeeds, and never below zero.
            if (ItemEffect())
            {
                _state.itemCount = Mathf.Max(0, _state.itemCount - 1);
                StateUpdated();
                OnStateUpdated.Invoke();
                return true;
            }
            return false;
        }

        //For UI
        public virtual bool IsCurrentlyAbleToBeUsed()
        {
            return HasItem();
        }
        protected abstract bool ItemEffect();
    }
}
