/*
 * Plays a particle burst and a sound where this object is struck, and shapes the particles to the
 * side of the object that was hit. Awake merges the bounds of every child Collider2D into one box,
 * stored relative to the transform so it follows the object. The collision and trigger callbacks
 * pass a point to DoEffect, gated by the enter, exit and trigger flags. DoEffect finds the struck
 * side through GetCollisionEdge. It then spreads the emitter along that side or puts a small
 * circle emitter at the point, and plays it.
 */
using System;
using UnityEngine;

public partial class CollisionEffects : MonoBehaviour {
	public enum KindOfShape {
		Edge,
		Point
	}

	private enum Edge {
		Top = 0,
		Bottom = 1,
		Right = 2,
		Left = 3
	}

	public KindOfShape shape;
	public ParticleSystem particles;
	public ScreenShake shake;
	public SoundEffect sfx;
	public bool doOnEnter = true;
	public bool doOnExit;
	public bool doOnTrigger;

	/// <summary>
	/// Centred on the offset from the transform, not in world space; CollisionCentroid adds the
	/// current position back.
	/// </summary>
	private Rect collisionBox;
	private Vector2 collisionOffset;
	private float collisionRadius;
	private Vector2 CollisionCentroid {
		get {
			return collisionOffset + (Vector2)transform.position;
		}
	}

	void Awake() {
		GetCollisionData();
	}

	void GetCollisionData() {
		Collider2D[] cols = GetComponentsInChildren<Collider2D>();
		int len = cols.Length;
		collisionBox.min = transform.position;
		collisionBox.max = transform.position;
		if(len > 0) {
			Vector3 center = cols[0].bounds.center;
			collisionBox.min = cols[0].bounds.min;
			collisionBox.max = cols[0].bounds.max;
			for(int i = 1; i < len; i++) {
				Collider2D col = cols[i];
				collisionBox.min = Vector2.Min(collisionBox.min, col.bounds.min);
				collisionBox.max = Vector2.Max(collisionBox.max, col.bounds.max);
			}
			// Example: merged bounds from (1,1) to (3,2) on an object at (0,0) give offset
			// (2,1.5), and the box is re-centred on that offset.
			collisionOffset = collisionBox.center - (Vector2)transform.position;
			collisionBox.center = collisionOffset;
			collisionRadius = (collisionBox.max - collisionBox.min).magnitude * 0.5f;
		}
	}

	void OnDrawGizmosSelected() {
		// Recomputed here so the gizmo follows colliders edited in the editor, where Awake has not
		// run.
		GetCollisionData();
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(CollisionCentroid, collisionBox.size);
	}

	public void DoEffect(Vector2 whereFrom) {
		switch(shape) {
			case KindOfShape.Edge:
				MakeEdgeParticles(whereFrom);
				break;
			case KindOfShape.Point:
				MakePointParticles(whereFrom);
				break;
			default:
				break;
		}
		
		// The seed changes only when the system is idle, so a burst already under way is not
		// reshuffled. The cast to uint wraps negative seeds into the upper range.
		if(!particles.isPlaying) {
			particles.randomSeed = (uint)UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		}
		particles.Play();

		sfx.PlaySound(whereFrom);
	}

	void MakePointParticles(Vector2 whereFrom) {
		ParticleSystem.ShapeModule particlesShape = particles.shape;

		particlesShape.shapeType = ParticleSystemShapeType.Circle;
		particlesShape.radius = 0.1f;

		Vector2 stub = new Vector2();
		Vector2 stub2, stub3;
		GetCollisionEdge(whereFrom, out stub2, out stub3, out stub);

		particles.transform.position = whereFrom;
		particles.transform.up = stub;
	}

	void MakeEdgeParticles(Vector2 whereFrom) {
		Transform particleT = particles.transform;

		Vector2 edgeA, edgeB, up;
		GetCollisionEdge(whereFrom, out edgeA, out edgeB, out up);
		
		Debug.DrawLine(edgeA, edgeB, Color.yellow, 1.0f);
		Debug.DrawLine((edgeA + edgeB) * 0.5f, (edgeA + edgeB) * 0.5f + up, Color.red, 1.0f);

		AttachParticlesToEdge(particleT, particles.shape, edgeA, edgeB, -up);
	}

	/// <summary>
	/// Splits the plane into quadrants around the box centre. In each quadrant, a 45-degree line
	/// through that quadrant's corner picks one of the two adjacent sides. Example: a 4 by 2 box
	/// centred at (0,0) is hit at (2.5,0.8), in the upper right. The line through (2,1) with slope
	/// 1 is at y 1.5 when x is 2.5. 0.8 lies below it, so Right is chosen.
	/// </summary>
	void GetCollisionEdge(Vector2 whereFrom, out Vector2 edgeA, out Vector2 edgeB, out Vector2 up) {
		Vector2 localPosition = whereFrom - CollisionCentroid;
		// Rect is a struct, so only this copy moves to world space; the stored relative box is
		// untouched.
		Rect collisionBoxMoved = collisionBox;
		collisionBoxMoved.center = CollisionCentroid;

		if(localPosition.x > 0) {
			if(localPosition.y > 0) {
				if(OnTopOfCornerLine(whereFrom, collisionBoxMoved.max, 1)) {
					GetEdge(collisionBoxMoved, Edge.Top, out edgeA, out edgeB, out up);
				} else {
					GetEdge(collisionBoxMoved, Edge.Right, out edgeA, out edgeB, out up);
				}
			} else {
				if (OnTopOfCornerLine(whereFrom, new Vector2(collisionBoxMoved.xMax, collisionBoxMoved.yMin), -1)) {
					GetEdge(collisionBoxMoved, Edge.Right, out edgeA, out edgeB, out up);
				} else {
					GetEdge(collisionBoxMoved, Edge.Bottom, out edgeA, out edgeB, out up);
				}
			}
		} else {
			if(localPosition.y < 0) {
				if(OnTopOfCornerLine(whereFrom, collisionBoxMoved.min, 1)) {
					GetEdge(collisionBoxMoved, Edge.Left, out edgeA, out edgeB, out up);
				} else {
					GetEdge(collisionBoxMoved, Edge.Bottom, out edgeA, out edgeB, out up);
				}
			} else {
				if (OnTopOfCornerLine(whereFrom, new Vector2(collisionBoxMoved.xMin, collisionBoxMoved.yMax), -1)) {
					GetEdge(collisionBoxMoved, Edge.Top, out edgeA, out edgeB, out up);
				} else {
					GetEdge(collisionBoxMoved, Edge.Left, out edgeA, out edgeB, out up);
				}
			}
		}
	}

	/// <summary>
	/// Builds y = m x + b through the corner with slope lineMultiplier, where b = corner.y -
	/// corner.x * m. Returns true when the point is on or above that line.
	/// </summary>
	bool OnTopOfCornerLine(Vector2 whereFrom, Vector2 corner, float lineMultiplier) {
		DrawDebugPoint(whereFrom, Color.blue, 1.5f);

		float b = corner.y - (corner.x * lineMultiplier);
		DrawDebugPoint(new Vector2(whereFrom.x, whereFrom.x * lineMultiplier + b), Color.magenta, 2.0f);
		return whereFrom.y >= (whereFrom.x * lineMultiplier + b);
	}

	/// <summary>
	/// ShapeModule is a handle onto the particle system, so writes through this parameter copy
	/// still reach the emitter.
	/// </summary>
	void AttachParticlesToEdge(Transform particleTransform, ParticleSystem.ShapeModule shape, Vector2 a, Vector2 b, Vector2 up) {
		particleTransform.position = (a + b) * 0.5f;
		particleTransform.up = up;
		shape.shapeType = ParticleSystemShapeType.SingleSidedEdge;
		shape.radius = (b - a).magnitude;
	}

	public void OnCollisionEnter2D(Collision2D collision) {
		if(doOnEnter) {
			foreach (var contact in collision.contacts) {
				DoEffect(contact.point);
			}
		}
	}

	public void OnCollisionExit2D(Collision2D collision) {
		if(doOnExit) {
			foreach (var contact in collision.contacts) {
				DoEffect(contact.point);
			}
		}
	}

	void DrawDebugPoint(Vector2 point, Color color, float duration) {
		Vector2 otherD = new Vector2(1, -1);
		Debug.DrawLine(point - Vector2.one, point + Vector2.one, color, duration);
		Debug.DrawLine(point - otherD, point + otherD, color, duration);
	}

	public void OnTriggerEnter2D(Collider2D collider) {
		if(doOnTrigger && doOnEnter) {
			DoEffect(collider.bounds.center);
		}
	}

	public void OnTriggerExit2D(Collider2D collider) {
		if(doOnTrigger && doOnExit) {
			DoEffect(collider.bounds.center);
		}
	}
}
