// Scene content for the shared effects of a play session: the ObjectPoolingManager that pooled effects come from, and the
// VFXManager with one VFXSystem per effect type (placeholder effects: a blank sprite shown for half a second).
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        public static VFXManager BuildEffectManagers()
        {
            Build.Object("ObjectPoolingManager").AddComponent<ObjectPoolingManager>();

            GameObject go = Build.Object("VFXManager");
            go.SetActive(false);
            var manager = go.AddComponent<VFXManager>();
            var types = (VFXManager.VFXType[])System.Enum.GetValues(typeof(VFXManager.VFXType));
            var vfxs = new VFXManager.VFXOfType[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                GameObject prefab = PlayerLoop.CreatePrefab("VFX_" + types[i]);
                prefab.AddComponent<SpriteRenderer>().sprite = Build.Sprite("VFX_" + types[i]);
                Build.Set(prefab.AddComponent<VFX>(), "duration", 0.5f);

                var system = Build.Object(types[i].ToString(), go.transform).AddComponent<VFXSystem>();
                system.vfxs = new[] { new VFXSystem.VFXandTimes { vfxPrefab = prefab, sfx = new SoundEffect() } };
                vfxs[i] = new VFXManager.VFXOfType { type = types[i], system = system };
            }
            Build.Set(manager, "vfxs", vfxs);
            go.SetActive(true);
            return manager;
        }
    }
}
