/*
 * Drives a 2D walker as a small state machine. SetMovement records the state, raises
 * OnWalkerStateUpdated and switches the inherited moving flag, and FixedUpdate sends each physics
 * step to ground or fall movement. Ground movement probes ahead with up to three raycasts and
 * passes any climbable hit to CheckGround. If nothing is found it stops, or steps off the edge and
 * falls. Fall movement accelerates down to a cap, can drift sideways, and lands through
 * CheckGround. lastMovingSide is shared by both so a landing can resume walking.
 */
using UnityEngine;

public class Walker : Platformer
{
	public Movement movingState;
	public bool dontStopOnCliffs;

	private float _currentFallSpeed;

	public float fallSpeedStart = 1f;
	public float fallAcceleration = 0.1f;
	public float fallMaxSpeed = 3f;
	public float groundSpeed = 5f;

	public float stepUpHeight = 0.1f;
	public float stepDownHeight = 1f;
	public float minWallDistance = 1f;

	public float maxClimbAngle = 91f;

	public bool onFindGroundKeepLastMovement = true;

	public bool keepSideMovementInAir = true;
	/// <summary>
	/// Only LEFT or RIGHT is ever stored here; it picks the sideways drift while falling and the
	/// state resumed on landing.
	/// </summary>
	private Movement lastMovingSide = Movement.RIGHT; 

	public enum Movement
	{
		STOP,
		LEFT,
		RIGHT,
		FALL
	}

	public event DelOnStateUpdated OnWalkerStateUpdated;

	public void OnDrawGizmos()
	{
		OnDrawGizmosSelected();
	}
		
	public void OnDrawGizmosSelected()
	{
		// The gizmo box spans 2 * minWallDistance across, from stepUpHeight above to
		// stepDownHeight below the origin, matching the ground probes.
		Vector2 point = transform.TransformPoint(new Vector2(-minWallDistance, stepUpHeight));
		Vector2 point2 = transform.TransformPoint(new Vector2(minWallDistance, stepUpHeight));

		Vector2 point3 = transform.TransformPoint(new Vector2(-minWallDistance, -stepDownHeight));
		Vector2 point4 = transform.TransformPoint(new Vector2(minWallDistance, -stepDownHeight));

		Gizmos.DrawLine(point, point2);
		Gizmos.DrawLine(point3, point4);

		Gizmos.DrawLine(point, point3);
		Gizmos.DrawLine(point2, point4);
	}

	public void Start()
	{
		SetMovement(movingState);
	}

	public override void StopMoving()
	{
		SetMovement(Movement.STOP);
	}
	public void SetMovement(Movement state)
	{
		movingState = state; 
		if(OnWalkerStateUpdated != null)
		{
			OnWalkerStateUpdated();
		}
		switch(movingState)
		{
			case Movement.STOP:
				SetMovingState(false); 
				_currentFallSpeed = 0f;
				// Returns early so STOP leaves the moving flag off instead of reaching
				// SetMovingState(true).
				return;
			case Movement.LEFT:
				lastMovingSide = movingState;
				break;
			case Movement.RIGHT:
				lastMovingSide = movingState;
				break;
			case Movement.FALL:
				RemoveFromGround();
				_currentFallSpeed = fallSpeedStart;
				break;
			default:
				break;
		}
		SetMovingState(true);
	}

	public void FixedUpdate()
	{
		if(IsMoving())
		{
			switch(movingState)
			{
				case Movement.STOP:
					StopMoving();
					break;
				case Movement.LEFT:
					FixedUpdateGroundMovement();
					break;
				case Movement.RIGHT:
					FixedUpdateGroundMovement();
					break;
				case Movement.FALL:
					FixedUpdateFallMovement();
					break;
				default:
					break;
			}
		}

		// An idle walker that is not grounded is switched to FALL, so stopping never leaves it
		// hanging in the air.
		if(!IsGrounded() && !IsMoving())
		{
			SetMovement(Movement.FALL);
		}
	}

	private void FixedUpdateGroundMovement()
	{
		if(!IsGrounded())
		{
			SetMovement(Movement.FALL);
			return;
		} 

		if(groundSpeed == 0f) return;

		// Any state but LEFT gives +1; only LEFT or RIGHT reach this method from FixedUpdate.
		float direction = movingState == Movement.LEFT ? -1 : 1;
		float movecheck;
		// Distance covered this step, e.g. groundSpeed 5 with a 0.02 s step gives 0.1 units.
		movecheck = groundSpeed * Time.fixedDeltaTime;
		float distance = movecheck;

		Vector2 point = transform.TransformPoint(new Vector2(direction * minWallDistance, stepUpHeight)); 
		Vector2 direction2 = direction * transform.right;
		RaycastHit2D hit = RaycastPlatforms(point, direction2, distance);	
		if(hit.collider != null)
		{ 
			// A hit steeper than maxClimbAngle from up stops the walker; a climbable one goes to
			// CheckGround, and a false result also stops it.
			if(Vector2.Angle( transform.up, hit.normal) < maxClimbAngle)
			{ 
				if(CheckGround(hit)) return;
				StopMoving();
				return;
			}
			StopMoving();
			return;
		}

		//raycast down for a platform
		distance = stepUpHeight + stepDownHeight;
		point = transform.TransformPoint( new Vector2(direction * movecheck, stepUpHeight));
		direction2 = -transform.up;
		hit = RaycastPlatforms(point, direction2, distance);	 
		if(hit.collider != null)
		{
			if(Vector2.Angle( transform.up, hit.normal) < maxClimbAngle)
			{ 
				if(CheckGround(hit)) return;
				StopMoving();
				return;
			}
			StopMoving();
			return;
		}

		//raycast diagonal for a platform
		distance = movecheck;
		point = transform.TransformPoint( new Vector2(direction * movecheck, -stepDownHeight));
		direction2 = -direction * transform.right;
		hit = RaycastPlatforms(point, direction2, distance);	
		if(hit.collider != null &&  Vector2.Angle( transform.up, hit.normal) < maxClimbAngle)
		{ 
			if(CheckGround(hit)) return;
			StopMoving();
			return;
		}
		if(dontStopOnCliffs)
		{
			transform.position += direction * movecheck * transform.right;
			SetMovement(Movement.FALL);
		} else {
			StopMoving();
		}
	}

	private void FixedUpdateFallMovement()
	{
		if(IsGrounded()) 
		{
			StopMoving();
			return;
		}

		// Speed grows by fallAcceleration per second and is clamped to fallMaxSpeed, e.g. 1 + 0.1
		// * 0.02 = 1.002 after one step with defaults.
		if(_currentFallSpeed < fallMaxSpeed)
		{
			_currentFallSpeed += fallAcceleration * Time.fixedDeltaTime;
		}

		if(_currentFallSpeed > fallMaxSpeed)
		{
			_currentFallSpeed = fallMaxSpeed;
		}
		
		Vector3 fallMovement = -1f * transform.up * _currentFallSpeed * Time.fixedDeltaTime;
		if(keepSideMovementInAir)
		{
			fallMovement += groundSpeed * Time.fixedDeltaTime * transform.right * (lastMovingSide == Movement.RIGHT ? 1 : -1); 
		}
		// Casts along this step's full displacement so a landing inside it is caught before the
		// position changes.
		RaycastHit2D hit = RaycastPlatforms(transform.position, fallMovement, fallMovement.magnitude);	 
		if(hit.collider != null && CheckGround(hit))
		{
			if(onFindGroundKeepLastMovement)
			{
				SetMovement(lastMovingSide);	
			} else {
				StopMoving();
			}
			return;
		}
		transform.position += fallMovement;

	}
} 
