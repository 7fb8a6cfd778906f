/*
 * Turns a Gun's shots into animator, visual and sound feedback. After each frame's updates it also
 * rotates a chosen transform to match the gun's aim. The shot handler is subscribed only while
 * this component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class GunFeedback : MonoBehaviour {

    private Gun gun;

    [Header("Rotation to gun's direction")]
    public Transform transformToRotate;
    public float offsetZRotation;

    [Header("Animations")]
    public Animator animator;
    public string shootTrigger = "Shoot";
    private int shootTriggerHash;

    [Header("FX")]
    public VFX vfx;
    public SoundEffect sfx;

    private void Awake() {
        gun = GetComponent<Gun>();
        shootTriggerHash = Animator.StringToHash(shootTrigger);
    }

    public void OnEnable() {
        gun.OnShoot += OnShoot;
    }

    public void OnDisable() {
        gun.OnShoot -= OnShoot;
    }

    private void LateUpdate() {
        if (transformToRotate != null) {
            // Converts the aim vector to degrees and adds the offset. An aim of (0,1) gives 90
            // plus offsetZRotation.
            transformToRotate.rotation = Quaternion.Euler(0f, 0f,
                offsetZRotation + (Mathf.Atan2(gun.AimDirection.y, gun.AimDirection.x) * Mathf.Rad2Deg));
        }
    }

    /// <summary>
    /// Each feedback piece is optional and skipped when unassigned.
    /// </summary>
    private void OnShoot(Gun gun) {
        if (animator != null) { animator.SetTrigger(shootTriggerHash); }
        if (vfx != null) { vfx.Play(); }
        if (sfx != null) { sfx.PlaySound(transform); }

    }

}
