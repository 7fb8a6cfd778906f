/*
 * Inspector-set preload lists of TextAssets and resource names, plus extra capacity for the
 * preload dictionary.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    public class RumbleLoader : MonoBehaviour
    {
        public TextAsset[] bnvibsPreloaded;
        public string[] bnvibPreloadResources;
        public int extraSpaceInPreloadDictionary;
    }
}
