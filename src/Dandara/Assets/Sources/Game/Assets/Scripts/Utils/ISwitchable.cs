using UnityEngine;

/// <summary>
/// Turns on or off, toggles, or changes state immediately without transition.
/// </summary>
public interface ISwitchable
{
    void TurnOn();

    void TurnOff();

    void Switch();

    void TurnOnImmediate();

    void TurnOffImmediate();
}
