/*
 * Resolves what an AI action aims at: the serialized transform, or, when targetPlayer is set and
 * none is assigned, the player's transform fetched lazily from the GameManager and cached there.
 * Player stays null until Transform has been read.
 */
using UnityEngine;

[System.Serializable]
public class AI_Target
{
    public bool targetPlayer = true;
    [SerializeField]
    private Transform nonPlayerTarget;

    private PlayerController _player;

    public Transform Transform
    {
        get
        {
            if (targetPlayer && nonPlayerTarget == null && PersistentSingleton<GameManager>.instance != null)
            {
                _player = PersistentSingleton<GameManager>.instance.GetPlayer();
                if (_player != null)
                    nonPlayerTarget = _player.transform;
            }
            

            return nonPlayerTarget;
        }
    }
    public PlayerController Player
    {
        get
        {
            return _player;
        }
    }
    public Vector2 GetDistance(Transform from)
    {
        // Reading Transform here runs the lazy player lookup, so nonPlayerTarget is filled for the
        // next line; with no target at all the distance is zero.
        if (Transform == null) return Vector2.zero;

        return nonPlayerTarget.position - from.position;
    }
}
