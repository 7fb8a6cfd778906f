/*
 * Sets the in-bounds state from 2D trigger enter and exit events on the required collider, and
 * optionally from physics collisions too. The collider's bounds center is used as the check
 * center.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CheckBoundsCollider : CheckBounds {
	Collider2D col;
	[Space]
	public bool useRigidbodyCollisionsToo;

	protected override void Awake() {
		base.Awake();
		col = GetComponent<Collider2D>();
	}

	public override Vector2 GetCenter() {
		return col.bounds.center;
	}

	/// <summary>
	/// The entering collider is not inspected, so any overlap reports inside. Any exit reports
	/// outside, even while another collider still overlaps.
	/// </summary>
	public virtual void OnTriggerEnter2D(Collider2D collision) {
		UpdateInBounds(true);
	}

	public virtual void OnTriggerExit2D(Collider2D collision) {
		UpdateInBounds(false);
	}

	/// <summary>
	/// Collisions are routed through the trigger handlers, so overrides of those handlers in
	/// subclasses apply to collisions as well.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D collision) {
		if (useRigidbodyCollisionsToo)
			OnTriggerEnter2D(collision.collider);
	}

	public void OnCollisionExit2D(Collision2D collision) {
		if (useRigidbodyCollisionsToo)
			OnTriggerExit2D(collision.collider);
	}
}
