/*
 * Every 2D trigger or collision contact goes through TryChange when it starts, and again on each
 * stay while _changeWhileTouching is set. TryChange finds an IHealthContainer on the collider or
 * its parents, filters it, and calls its Change with _amount and _type. OnHit is raised only when
 * Change returns true. OnParried is raised when the container calls Parried back during that same
 * Change, so a parried hit raises OnParried and not OnHit.
 */
using System.Collections.Generic;
using UnityEngine;

// The damage dealer of projectiles and hazards: what it touches through the physics pass has its health changed,
// unless it is on the same side (allied to the player or not) or one of the objects to ignore (e.g. the shooter).
public class HealthChanger : MonoBehaviour
{
    public delegate void DelHealthChangerEvent(HealthChanger damager, IHealthContainer damaged);

    [Header("Effect")]
    [SerializeField]
    private int _amount = 1;
    [SerializeField]
    private HealthEffectType _type = HealthEffectType.Damage;
    [Tooltip("Containers on the same side are spared.")]
    [SerializeField]
    private bool _alliedToPlayer;

    [Header("Contact")]
    [Tooltip("Keeps changing health while touching (hazards); otherwise only when the contact starts.")]
    [SerializeField]
    private bool _changeWhileTouching;
    [SerializeField]
    private List<GameObject> _objectsToIgnore = new List<GameObject>();

    public event DelHealthChangerEvent OnHit;
    public event DelHealthChangerEvent OnParried;

    //---------------------------------------------
    // Physics
    //---------------------------------------------
    void OnTriggerEnter2D(Collider2D other) {
        TryChange(other);
    }

    void OnTriggerStay2D(Collider2D other) {
        // Stay messages come every physics step while touching, so the container's own
        // invincibility window is what spaces out repeated hits.
        if (_changeWhileTouching) { TryChange(other); }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        TryChange(collision.collider);
    }

    void OnCollisionStay2D(Collision2D collision) {
        if (_changeWhileTouching) { TryChange(collision.collider); }
    }

    //---------------------------------------------
    // Public
    //---------------------------------------------
    public void AddObjectsToIgnore(GameObject[] objs) {
        // A null array adds nothing; null entries and objects already in the list are skipped, so
        // each object appears at most once.
        if (objs == null) { return; }
        foreach (GameObject obj in objs) {
            if (obj != null && !_objectsToIgnore.Contains(obj)) {
                _objectsToIgnore.Add(obj);
            }
        }
    }

    // Called by the container that parried this change.
    public void Parried(IHealthContainer damaged) {
        if (OnParried != null) { OnParried(this, damaged); }
    }

    //---------------------------------------------
    // Logic
    //---------------------------------------------
    void TryChange(Collider2D other) {
        // The collider's own object is checked here; the container's object is checked again below
        // because the container may sit on a parent.
        if (!isActiveAndEnabled || other == null || IsIgnored(other.gameObject)) { return; }

        IHealthContainer health = other.GetComponentInParent<IHealthContainer>();
        if (health == null || IsIgnored(health.gameObject)) { return; }
        // Containers on any layer in GameManager's objectsThatNeverTakeDamage are skipped; without
        // a GameManager instance this check is passed over.
        if (GameManager.instance != null && GameManager.instance.objectsThatNeverTakeDamage.Contains(health.gameObject.layer)) { return; }
        // Only opposite sides go on: a changer with _alliedToPlayer true hits containers whose
        // IsAlliedToPlayer is false, and skips the player's side.
        if (health.IsAlliedToPlayer() == _alliedToPlayer) { return; }

        if (health.Change(_amount, _type, this)) {
            if (OnHit != null) { OnHit(this, health); }
        }
    }

    bool IsIgnored(GameObject obj) {
        return _objectsToIgnore.Contains(obj);
    }
}
