/*
 * Stores a player ID and controller tag as inspector data.
 */
using UnityEngine;

public class SwitchCustomController : MonoBehaviour
{
    public int playerId;
    public string controllerTag = "Switch";
}
