/*
 * Relays the Door component's two C# events to inspector-assigned UnityEvents, dropping the
 * SpawnPoint argument; handlers are attached on enable and detached on disable.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Door))]
public class DoorEvents : MonoBehaviour
{
    private Door door;

    public UnityEvent onOpenDoor;
    public UnityEvent onEnterDoor;

    void Awake()
    {
        door = GetComponent<Door>();
    }

    private void OnEnable()
    {
        // Awake runs before the first OnEnable, so door is already set here.
        door.OnInteractWithDoor += OnOpenDoor;
        door.OnPlayerEnteredDoor += OnEnterDoor;
    }

    private void OnDisable()
    {
        door.OnInteractWithDoor -= OnOpenDoor;
        door.OnPlayerEnteredDoor -= OnEnterDoor;
    }

    void OnOpenDoor(SpawnPoint spawn)
    {
        onOpenDoor.Invoke();
    }

    void OnEnterDoor(SpawnPoint spawn)
    {
        onEnterDoor.Invoke();
    }


}
