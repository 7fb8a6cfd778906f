/*
 * Each method fetches the player's inventory item matching the item story event and forwards one
 * call to it. This lets one item be used, levelled, enlarged or refilled without holding a
 * reference to it.
 */
using DialogueSystem;
using UnityEngine;

namespace Dandara.Inventory
{
    public class InventoryProxy : MonoBehaviour
    {
        public StoryEvent item;

        [Button]
        public void UseItem()
        {
            // The success result of UseItem is discarded.
            PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(item).UseItem();
        }

        [Button]
        public void IncreaseLevel()
        {
            PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(item).IncreaseItemLevel();
        }

        [Button]
        public void IncreaseItemMax()
        {
            // Uses the default amount of 1, as RefillItemOne below does.
            PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(item).IncreaseItemMax();
        }

        [Button]
        public void RefillItemOne()
        {
            PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(item).RefillItem();
        }

        [Button]
        public void RefillItemMax()
        {
            PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(item).RefillItemToMax();
        }
    }
}
