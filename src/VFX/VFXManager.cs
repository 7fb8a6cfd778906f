using System;
using UnityEngine;

// The game's shared effects, played anywhere by type (deaths, pickups...). Each type is a VFXSystem of the manager,
// which reuses its finished instances.
public class VFXManager : PersistentSingleton<VFXManager> {

    public enum VFXType {
        Radius2
    }

    [Serializable]
    public class VFXOfType {
        public VFXType type;
        public VFXSystem system;
    }

    [SerializeField]
    private VFXOfType[] vfxs;

    public void Play(Vector2 position, VFXType type) {
        if (vfxs == null) {
            return;
        }
        foreach (VFXOfType vfx in vfxs) {
            if (vfx.type == type && vfx.system != null) {
                vfx.system.transform.position = position;
                vfx.system.Play();
                return;
            }
        }
    }
}
