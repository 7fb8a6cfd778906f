/*
 * Behavior Designer shared variable types for this game's components and Unity's Rigidbody2D, so
 * behaviour tree tasks can read and write them through the variable system. Each is Serializable
 * so the tree can store it, and each implicit operator wraps a plain value in a new instance,
 * which lets task fields be initialised or assigned directly from a component.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedCheckBounds : SharedVariable<CheckBounds>
{
    public static implicit operator SharedCheckBounds(CheckBounds value) { return new SharedCheckBounds { Value = value }; }
}

[System.Serializable]
public class SharedHealthContainer : SharedVariable<HealthContainer>
{
    public static implicit operator SharedHealthContainer(HealthContainer value) { return new SharedHealthContainer { Value = value }; }
}

[System.Serializable]
public class SharedGun : SharedVariable<Gun>
{
    public static implicit operator SharedGun(Gun value) { return new SharedGun { Value = value }; }
}

[System.Serializable]
public class SharedAudioSourceLoop : SharedVariable<SoundEffectLoop>
{
    public static implicit operator SharedAudioSourceLoop(SoundEffectLoop value) { return new SharedAudioSourceLoop { Value = value }; }
}

/// <summary>
/// Holds the SoundSource asset from Dandara.Audio, not a Unity AudioSource.
/// </summary>
[System.Serializable]
public class SharedAudioSource : SharedVariable<Dandara.Audio.SoundSource>
{
    public static implicit operator SharedAudioSource(Dandara.Audio.SoundSource value) { return new SharedAudioSource { Value = value }; }
}

[System.Serializable]
public class SharedSwitchable : SharedVariable<Switchable>
{
    public static implicit operator SharedSwitchable(Switchable value) { return new SharedSwitchable { Value = value }; }
}

[System.Serializable]
public class SharedEnabler : SharedVariable<Enabler>
{
    public static implicit operator SharedEnabler(Enabler value) { return new SharedEnabler { Value = value }; }
}

/// <summary>
/// Fully qualified because this file imports only BehaviorDesigner.Runtime.
/// </summary>
[System.Serializable]
public class SharedRigidbody2D : SharedVariable<UnityEngine.Rigidbody2D>
{
    public static implicit operator SharedRigidbody2D(UnityEngine.Rigidbody2D value) { return new SharedRigidbody2D { Value = value }; }
}
