/*
 * Moves this object back and forth along a cosine curve between its starting local position and
 * that position plus finalPosition. In the editor it draws both ends as gizmos.
 */
using UnityEngine;

public class OscillatorPosition : MonoBehaviour {
	public Vector3 finalPosition;

	public float time;

	public float timeFactor = 1;
	Vector3 startPosition;

	public void OnDrawGizmosSelected()
	{
		Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
		// Needs at least one Collider2D in the hierarchy; the union of all their bounds sizes the
		// gizmo boxes.
		Bounds rectBounds = colliders[0].bounds;
		if (Application.isPlaying == false)
		{
			// Outside play mode the start is the world position, while Awake stores the local one.
			startPosition = transform.position;
		}
		foreach (Collider2D c in colliders)
		{
			rectBounds.min = Vector3.Min(rectBounds.min, c.bounds.min);
			rectBounds.max = Vector3.Max(rectBounds.max, c.bounds.max);
		}


		Color color = Color.gray;
		color.a = 0.5f;
		Gizmos.color = color;

		Gizmos.DrawCube(GetCurrentPosition() + (rectBounds.center - transform.position), rectBounds.size);

		Gizmos.DrawCube(startPosition + finalPosition + (rectBounds.center - transform.position), rectBounds.size);
	}
	private void Awake()
	{
		startPosition = transform.localPosition;
		transform.localPosition = GetCurrentPosition();
	}

	void FixedUpdate () {
		time += Time.fixedDeltaTime * timeFactor;
		transform.localPosition = GetCurrentPosition();
	}

	Vector3 GetCurrentPosition()
	{
		// At time 0, percentage is 1 and the offset is zero; at time 1 it is 0 and the offset is
		// finalPosition. A full cycle takes 2 time units, scaled by timeFactor.
		float percentage = Mathf.InverseLerp(-1, 1, Mathf.Cos(time * Mathf.PI));
		return startPosition + Vector3.Lerp(finalPosition, Vector3.zero, percentage);
	}
}
