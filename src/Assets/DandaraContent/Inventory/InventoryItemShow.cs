/*
 * Inventory panel for one item. SetCharacter looks up the InventoryItem for the character's story
 * event in the player's inventory and subscribes ResetInfo to its state changes, so counts, level
 * and the use button's greyed state refresh whenever the item changes. The use button spends one
 * unit and plays a success or warning sound. It may also run a cooldown that fills the icon and
 * greys the button meanwhile.
 */
using DialogueSystem;
using Dandara.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace Dandara.Inventory
{
    public class InventoryItemShow : CharacterInfoShow
    {
        [Header("Inventory Item")]
        public GreyableButton useButton;
        public GreyableButton buyButton;

        [Space]
        public Text refillTitle;
        public Text refillDescription;

        //To update
        [Space]
        public Text countBarMax;
        public Text count;
        public Text maxCount;
        public Text level;

        private InventoryItem _item;
        private Color _countDefaultColor;
        private Color _countMaxDefaultColor;
        private Color _countBarMaxDefaultColor;

        public UISoundID sfxOnSuccess;
        [Space]
        public Color buyProblemColor = Color.red;
        public UISoundID sfxOnFailure = UISoundID.Warning;

        /// <summary>
        /// Caches the colours the count texts start with.
        /// </summary>
        void Awake()
        {
            if (count != null )
            {
                _countDefaultColor = count.color;
            }
            if (maxCount != null)
            {
                _countMaxDefaultColor = maxCount.color;
            }
            if (countBarMax != null)
            {
                _countBarMaxDefaultColor = countBarMax.color;
            }
        }

        protected override void Start()
        {
            base.Start();

            if (useButton != null)
            {
                useButton.onClick.AddListener(UseItem);
            }
        }


        public void UseItem()
        {
            if (_item.UseItem())
            {
                StartCoolDown();
                if (PersistentSingleton<SoundFXManager>.instance)
                    PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnSuccess);
            }
            else
            {
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnFailure);
            }
        }

        private void StartCoolDown()
        {
            // _item.UseItem has already raised OnStateUpdated, so ResetInfo has set the button;
            // with no cooldown that state stands.
            if (_item.GetCoolDownDuration() <= 0f)
                return;
            if (useButton != null)
            {
                useButton.SetGrayed(true);
                // The icon fill runs from 0 to 1 over the cooldown duration; for example, a
                // 2-second cooldown is half filled after one second.
                icon.fillAmount = 0;
                icon.DOFillAmount(1f, _item.GetCoolDownDuration()).OnComplete(OnCoolDownComplete);
            }
        }

        private void OnCoolDownComplete()
        {
            if (useButton != null)
            {
                // After the cooldown the button stays greyed only if no units remain.
                useButton.SetGrayed(!_item.HasItem());
            }
        }

        public override void SetCharacter(DialogueCharacter c)
        {
            if (_item != null)
            {
                // Detaches from the previous item first, so its later updates no longer redraw
                // this panel.
                _item.OnStateUpdated.RemoveListener(ResetInfo);
            }
            // A null character returns here, leaving the texts as they were and skipping
            // base.SetCharacter.
            if (c == null)
            {
                return;
            }
            _item = PersistentSingleton<GameManager>.instance.GetPlayer().inventoryManager.GetItem(c.storyEvent);
            if(_item == null)
            {
                Debug.LogError("Character given to inventory Item Show is not an item");
            }
            else
            {
                _item.OnStateUpdated.AddListener(ResetInfo);
            }

            base.SetCharacter(c);
        }

        protected override void ResetInfo()
        {
            base.ResetInfo();
            if (_item == null)
                return;


            if (count != null)
            {
                // Each text is optional; any left unassigned is skipped.
                count.text = "" + _item.ItemCount();
            }
            if (countBarMax != null)
            {
                // Shows count over maximum, such as "2/3".
                countBarMax.text = "" + _item.ItemCount() + "/" + _item.ItemMax();
            }
            if (maxCount != null)
            {
                maxCount.text = "" + _item.ItemMax();
            }

            if (level != null)
            {
                level.text = "" + _item.ItemLevel();
            }

            if (useButton != null)
            {
                useButton.SetGrayed(!_item.HasItem());
            }

        }
    }
}
