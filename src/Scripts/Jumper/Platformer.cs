/*
 * Base for characters that stand on a Platform by parenting their transform to it. Grounding runs
 * from RaycastPlatforms through CheckGround, which snaps the character onto the hit and calls
 * ChangeGround; RemoveFromGround reverses the parenting. Changes to the grounded or moving state
 * raise OnStateUpdated, and destruction of the current platform is relayed as
 * OnGroundBeingDestroyed. When useGunsRecoilToReactivePlatforms is set, recoil from child Guns,
 * collected in Awake and subscribed in OnEnable and OnDisable, is pushed as force into the
 * platform's IReactivePlatform component.
 */
using UnityEngine;

public abstract class Platformer : MonoBehaviour 
{
	public delegate void DelOnStateUpdated();
	public delegate void DelOnStateUpdatedTransformInfo(Transform position);
	public delegate void DelOnGroundBeingDestroyed();

	public event DelOnGroundBeingDestroyed OnGroundBeingDestroyed;
	public event DelOnStateUpdated OnStateUpdated;

	[SerializeField]
	protected LayerMask _platformLayers;

	[SerializeField]
	protected LayerMask _wallLayers;

	private Gun[] recoilGuns;

	protected LayerMask raycastLayers
	{
		get{
			// Wall layers are included so that walls block the ray; HitHasPlatformLayer then tells
			// walls and platforms apart.
			return _platformLayers | _wallLayers; 
		}
	}

	protected RaycastHit2D RaycastPlatforms(Vector2 origin, Vector2 direction, float distance)
	{
		Debug.DrawRay(origin, direction.normalized * distance, Color.magenta);
		return Physics2D.Raycast(origin, direction, distance, raycastLayers);
	}

	protected bool HitHasPlatformLayer(RaycastHit2D hit)
	{
		if (hit.collider == null)
		{
			return false;
		}
		
		return _platformLayers.Contains(hit.collider.gameObject.layer);
	}

	protected virtual void Awake()
	{
		if (useGunsRecoilToReactivePlatforms)
		{
			recoilGuns = GetComponentsInChildren<Gun>();
		}
	}

	protected virtual void OnEnable() 
	{
		if (useGunsRecoilToReactivePlatforms)
		{
			foreach(Gun gun in recoilGuns)
			{
				gun.OnRecoil += OnGunRecoil;
			}
		}
	}

	protected virtual void OnDisable()
	{
		if (useGunsRecoilToReactivePlatforms)
		{
			foreach(Gun gun in recoilGuns)
			{
				gun.OnRecoil -= OnGunRecoil;
			}
		}
	}

	private Platform _currentPlatform;
	private IReactivePlatform _currentReactivePlatform;

	public bool _isGrounded = false;
	public bool _isMoving = false;
	
	public bool IsMoving()
	{
		return _isMoving;
	}

	/// <summary>
	/// Raises OnStateUpdated only when the value actually changes.
	/// </summary>
	protected void SetMovingState (bool val)
	{
		if (_isMoving == val)
		{
			return;
		}
		_isMoving = val;
		DispatchStateUpdated();
	}

	public Platform currentPlatform
	{
		get
		{
			return _currentPlatform;
		}
		private set
		{
			// The old platform is unsubscribed and stepped off before the new one is assigned, so
			// events arrive in the order off, then on. Reassigning the same platform fires both on
			// it.
			if (_currentPlatform != null)
			{
				_currentPlatform.OnPlatformBeingDestroyed -= DispatchPlatformBeingDestroyed;
				_currentPlatform.JustSteppedOff(this);
			}
			
			_currentPlatform = value;

			if (value != null)
			{
				_currentPlatform.JustSteppedOn(this);
				_currentPlatform.OnPlatformBeingDestroyed += DispatchPlatformBeingDestroyed;
				// Reactive behaviour is looked up on the platform's own object only, and is
				// cleared when there is no platform.
				_currentReactivePlatform = value.GetComponent<IReactivePlatform>();
            }
            else
            {
                _currentReactivePlatform = null;
            }
		}
	}

	private string GetPlatformFullName(Platform platform)
	{
		if (platform == null)
		{
			return "<null>";
		}
		Transform t = platform.transform;
		string result = string.Empty;
		// Walks from the platform up to the root, so "Step" under "Level" gives "Step.Level." with
		// a trailing dot.
		while (t != null)
		{
			result = result + t.name + ".";
			t = t.parent;
		}
		return result;
	}

    protected IReactivePlatform currentReactivePlatform
    {
        get
        {
            return _currentReactivePlatform;
        }
    }
	
	public bool IsGrounded()
	{
		return _isGrounded;
	}

	private void SetGroundedState(bool val)
	{
		if (_isGrounded == val)
		{
			return;
		}

		_isGrounded = val;

		// The enablers are toggled only on transitions, together with the state event.
		enabledWhenGrounded.SetEnabled(val);
		enabledWhenUngrounded.SetEnabled(!val);

		DispatchStateUpdated();
	}

	public Enabler enabledWhenUngrounded, enabledWhenGrounded;

	public abstract void StopMoving();

	protected void ChangeGround(Platform platform, Transform parent = null)
	{
		if (platform == null)
		{
			return;
		}

		// Skips any redundant re-grounding on the same platform under the same parent, which
		// avoids repeated step events.
		if (IsGrounded() && currentPlatform == platform && parent == transform.parent)
		{
			return;
		}

		// A null parent defaults to the platform itself, so the character moves with the platform.
		if (parent == null)
		{
			parent = platform.transform;
		}
		
		transform.SetParent(parent);
		currentPlatform = platform;

		SetGroundedState(true);
	}

	public void RemoveFromGround()
	{
		if (!IsGrounded())
		{
			return;
		}
		
		transform.SetParent(null);
		currentPlatform = null;

		SetGroundedState(false);
	}
	
	public void ForceAddToGround(Platform platform)
	{
		// Passes the platform's parent so that the character becomes its sibling; for a root
		// platform that parent is null, and ChangeGround falls back to the platform.
		ChangeGround(platform, platform.transform.parent);
	}

	public float groundCheckDistance = 0.1f;
	
	public bool useGunsRecoilToReactivePlatforms = true;

	protected virtual bool CheckGround(RaycastHit2D hit)
	{
		if (hit.collider != null)
		{
			// GetComponentInParent also checks the collider's own object, so a collider on a child
			// of the platform still resolves to it.
			Platform collPlatform = hit.collider.GetComponentInParent<Platform>();

			if (collPlatform != null)
			{
				if (HitHasPlatformLayer(hit))
				{
					transform.position = hit.point;
					transform.up = hit.normal;

					//remove dependency with parent's rotations
					var eulerAngles = transform.rotation.eulerAngles;
					eulerAngles.y = 0;
					eulerAngles.x = 0;
					transform.rotation = Quaternion.Euler(eulerAngles);

					// When the collider belongs to a child object, the character is parented to
					// that collider's parent instead of to the platform.
					ChangeGround(collPlatform, collPlatform.gameObject != hit.collider.gameObject ? hit.collider.transform.parent : null);
					return true;
				}
				else
				{
					// A wall hit returns false without ungrounding; callers decide what a miss
					// means.
					return false;
				}
			}
		}

		return false;
	}

	public void Teleport(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
		// Probes groundCheckDistance straight down from the new pose; a miss leaves the previous
		// grounded state and parent unchanged.
		CheckGround(RaycastPlatforms(transform.position, -transform.up, groundCheckDistance));
	}

	protected void DispatchStateUpdated()
	{
		if (OnStateUpdated != null)
		{
			OnStateUpdated();
		}
	}

	private void DispatchPlatformBeingDestroyed()
	{
		if (OnGroundBeingDestroyed != null)
		{
			OnGroundBeingDestroyed();
		}
	}

	protected virtual void OnDestroy()
	{
		// Uses Unity's object truthiness, so a platform that is already destroyed is skipped.
		if (_currentPlatform)
		{
			_currentPlatform.OnPlatformBeingDestroyed -= DispatchPlatformBeingDestroyed;
		}
	}

	private void OnGunRecoil(Vector2 recoilForce)
	{
		// The character's own position serves as the point where the force is applied.
		ApplyForceToGround(recoilForce, transform.position);
	}

	public virtual void ApplyForceToGround(Vector2 force, Vector2 origin)
	{
		// Force is applied only while the current platform has an enabled reactive component.
		if (_currentReactivePlatform != null && _currentReactivePlatform.enabled)
		{
			_currentReactivePlatform.ApplyForce(force, origin);
		}
	}

}
