/*
 * Asset describing a dialogue speaker: translated name and info, portrait sprites by index, icons
 * in four sizes, per-speed letter delays and the sound played while talking. The static
 * FindTalkSpeed turns a TalkSpeed choice into seconds between letters. It uses the character's own
 * values when a character is given and the defaults otherwise.
 */
using Dandara.Audio;
using UnityEngine;

namespace DialogueSystem {
    public class DialogueCharacter : ScriptableObject {
        public enum IconStyle { Normal, Mini, Medium, Big };

        const float DEFAULT_TALK_SPEED_INSTANT = 0f;
        /// <summary>
        /// Delays are seconds per letter, so smaller is faster: 0.05 is about 20 letters a second
        /// and 0.02 about 50.
        /// </summary>
        const float DEFAULT_TALK_SPEED_VERY_SLOW = 0.05f;
        const float DEFAULT_TALK_SPEED_SLOW = 0.042f;
        const float DEFAULT_TALK_SPEED_NORMAL = 0.035f;
        const float DEFAULT_TALK_SPEED_FAST = 0.028f;
        const float DEFAULT_TALK_SPEED_VERY_FAST = 0.02f;


        /// <summary>
        /// Unlocked through StoryManager each time a Dialogue-mode line with this speaker starts.
        /// </summary>
        public StoryEvent storyEvent;
        [TranslationID]
        public string characterNameID;
        [TranslationID]
        public string characterInfoID;
        public Sprite[] sprites;

        [Space]
        public Sprite miniIcon;
        public Sprite normalIcon;
        public Sprite mediumIcon;
        public Sprite bigIcon;


        [Header("Talk Speeds")]
        public float talkSpeedVerySlow = DEFAULT_TALK_SPEED_VERY_SLOW;
        public float talkSpeedSlow = DEFAULT_TALK_SPEED_SLOW;
        public float talkSpeedNormal = DEFAULT_TALK_SPEED_NORMAL;
        public float talkSpeedFast = DEFAULT_TALK_SPEED_FAST;
        public float talkSpeedVeryFast = DEFAULT_TALK_SPEED_VERY_FAST;

        [Header("Audio")]
        public UISoundID dialogueSound = UISoundID.Dialogue_Misc;

        /// <summary>
        /// Translated on every read rather than stored.
        /// </summary>
        public string characterName { get {
                return Translate.Get(characterNameID, "CharName");
            }
        }

        public string characterInfo { get {
                return Translate.Get(characterInfoID, "CharInfo");
            }
        }

        /// <summary>
        /// Instant always gives 0, whatever the character, and a 0 delay makes DialogueLine print
        /// the whole text at once. Unknown modes fall back to Normal. Example: Slow with no
        /// character gives 0.042.
        /// </summary>
        public static float FindTalkSpeed(TalkSpeed speedMode, DialogueCharacter character = null) {
            switch(speedMode) {
                case TalkSpeed.Normal: return character != null ? character.talkSpeedNormal : DEFAULT_TALK_SPEED_NORMAL;
                case TalkSpeed.Instant: return 0;
                case TalkSpeed.VerySlow: return character != null ? character.talkSpeedVerySlow : DEFAULT_TALK_SPEED_VERY_SLOW;
                case TalkSpeed.Slow: return character != null ? character.talkSpeedSlow : DEFAULT_TALK_SPEED_SLOW;
                case TalkSpeed.Fast: return character != null ? character.talkSpeedFast : DEFAULT_TALK_SPEED_FAST;
                case TalkSpeed.VeryFast: return character != null ? character.talkSpeedVeryFast : DEFAULT_TALK_SPEED_VERY_FAST;

                default: return character != null ? character.talkSpeedNormal : DEFAULT_TALK_SPEED_NORMAL;
            }   
        }

        /// <summary>
        /// An id at or past the array end gives null; ids must be zero or more.
        /// </summary>
        public Sprite GetSprite(int id) {
            if(sprites.Length > id) {
                return sprites[id];
            }
            return null;
        }

        public Sprite GetIcon(IconStyle whichIcon) {
            switch(whichIcon) {
                case IconStyle.Normal: return GetIconNormal();
                case IconStyle.Mini: return GetIconMini();
                case IconStyle.Medium: return GetIconMedium();
                case IconStyle.Big: return GetIconBig();
                default:
                    return null;
            }
        }

        public Sprite GetIconMini() {
            return miniIcon;
        }

        public Sprite GetIconNormal() {
            return normalIcon;
        }

        public Sprite GetIconMedium() {
            return mediumIcon;
        }

        public Sprite GetIconBig() {
            return bigIcon;
        }
    }
}
