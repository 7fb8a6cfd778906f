using UnityEngine;

/// <summary>
/// Represents a possible point for Dandara to spawn at.
/// Used on triggers like spawns and deaths, but also on 
/// the map information
/// </summary>
public enum SpawnID
{
    AnyDoor = 0,
    None = AnyDoor,
    Camp = 1,
    D1 = 2,
    D2 = 3,
    D3 = 4,
    D4 = 5,
    D5 = 6,
   
    Same = 30
}
