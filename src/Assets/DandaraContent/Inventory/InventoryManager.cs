/*
 * Indexes the InventoryItem components on this object by their character's story event, so items
 * can be fetched one at a time or all refilled at once.
 */
using DialogueSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Dandara.Inventory
{
    public class InventoryManager : MonoBehaviour
    {
        [ReadOnly]
        [SerializeField]
        private InventoryItem[] _itemsArray;

        private Dictionary<StoryEvent, InventoryItem> _itemsDic;

        

        public void Awake()
        {
            _itemsArray = GetComponents<InventoryItem>();
            _itemsDic = new Dictionary<StoryEvent, InventoryItem>(_itemsArray.Length);
            foreach (InventoryItem x in _itemsArray)
            {
                // If two items share a story event, only the later one stays in the dictionary.
                _itemsDic[x.itemCharacter.storyEvent] = x;
            }
        }

        public void RefillAllToMax()
        {
            foreach (var KeyValueInventoryPair in _itemsDic)
            {
                KeyValueInventoryPair.Value.RefillItemToMax();
            }
        }



        public InventoryItem GetItem(StoryEvent e)
        {
            // An unknown story event throws KeyNotFoundException.
            return _itemsDic[e];
        }
    }

}
