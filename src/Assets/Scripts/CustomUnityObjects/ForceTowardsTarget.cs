/*
 * Pulls a Rigidbody2D toward a target object every physics step, with optional sine waves along
 * and across the line to it. Awake may pick the player as target, then SetTarget caches the
 * target's HealthContainer, and GetTargetPosition prefers that container's point over the object's
 * position. The wave clock starts at a random 0 to 10 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ForceTowardsTarget : MonoBehaviour
{
	[Header("Object Setup")]
	public bool autoGetPlayer;
	public bool searchHealthContainer = true;
	public GameObject obj;

	[Header("Force Setup")]
	public float force = 1;
	public float perpendicularSinForce;
	public float perpendicularSinFrequency = 1;
	public float tangentSinForce;
	public float tangentSinFrequency = 1;

	Rigidbody2D _rb;
	HealthContainer _healthContainer;
	float _t;

	private void Awake()
	{
		_rb = GetComponent<Rigidbody2D>();
		if (autoGetPlayer && GameManager.instance != null)
			obj = GameManager.instance.GetPlayer().gameObject;

		_t = Random.value * 10;
		SetTarget(obj);
	}

	public void FixedUpdate()
	{
		if (obj == null)
			return;

		_t += Time.fixedDeltaTime;
		Vector2 targetPosition = GetTargetPosition();
		Vector2 direction = (targetPosition - (Vector2)transform.position).normalized;
		Vector2 modifiedDirection = direction;
		// This turned direction is the axis for the perpendicular wave.
		modifiedDirection = modifiedDirection.Rotate(90);

		Vector2 finalForce = Vector2.zero;
		if (force > 0)
		{
			finalForce = direction * force;
		}
		if (tangentSinForce > 0)
		{
			// The tangent wave can reverse the pull: with force 1 and tangentSinForce 2, the net
			// pull swings from -1 to 3.
			finalForce += direction * tangentSinForce * Mathf.Sin(tangentSinFrequency * _t);
		}
		if (perpendicularSinForce > 0)
		{
			finalForce += modifiedDirection * perpendicularSinForce * Mathf.Sin(perpendicularSinFrequency * _t);
		}

		if (finalForce.magnitude > 0)
			_rb.AddForce(finalForce, ForceMode2D.Force);

		Debug.DrawRay(transform.position, finalForce);
	}

	Vector2 GetTargetPosition()
	{
		if (obj == null)
			return Vector2.zero;

		if (_healthContainer != null)
			return _healthContainer.GetTargetPosition();
		else
			return obj.transform.position;
	}

	public void SetTarget(GameObject gameObject)
	{
		obj = gameObject;
		if (gameObject == null)
		{
			// Clearing the cached container keeps GetTargetPosition from aiming at an old target.
			_healthContainer = null;
			return;
		}
		if (searchHealthContainer)
			_healthContainer = gameObject.GetComponentInChildren<HealthContainer>();
	}
}
