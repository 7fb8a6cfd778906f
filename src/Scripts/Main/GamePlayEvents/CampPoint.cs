using UnityEngine;

/// <summary>
/// A camp's spawn point and teleport point: the player appears here when she comes in through the Camp spawn ID
/// (sleeping, a game over, a warp), and resting at the camp's flag subscribes the room as a place to sleep to.
/// </summary>
public class CampPoint : TeleportPoint
{
}
