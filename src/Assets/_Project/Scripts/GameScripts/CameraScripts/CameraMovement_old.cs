/*
 * Drives an orthographic camera in LateUpdate according to the mode in a shared options object.
 * The camera either stays still, smoothly follows a target, is only nudged when the target leaves
 * a screen-space dead zone, or moves toward the waypoint nearest the target. Option sets are
 * pushed and popped on a linked-list stack, and each change copies the top entry into the live
 * options and tweens rotation, position, limits and size with DOTween. The tweened base size is
 * blended toward a zoom size while aiming and capped by a maximum derived from the limits
 * rectangle. The dead zone's horizontal center slides between two sides, driven by a ratio lerp
 * shared by RemainInBoundaries, SetAim and GetFolloweeBoundariesRectangle.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class CameraMovement_old : MonoBehaviour 
{

	/// <summary>
	/// Assigned in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static CameraMovement_old instance;

	[System.Serializable]
	public class CameraOptions
	{
		// The desired camera initial position and orientation. If null will use the current ones
		public Transform initialPositionAndOrientation;
		/// <summary>
		/// World-space rectangle. When its squared diagonal is under 0.1, CheckMaxSize returns
		/// infinity and puts no cap on the size.
		/// </summary>
		public Rect cameraLimits;
		// Which mode of camera operation you would like to use
		[Header ("Camera Mode")]
		public CameraMode mode;
		public FollowMode followMode;

		[Header("Follow mode changers")]
		public Transform followee;
		public bool jumpToFollowee;
		/// <summary>
		/// Fraction of half the screen width by which the dead-zone center can shift. With 0.2 on a
		/// 1920-pixel screen, the center x ranges from 768 to 1152.
		/// </summary>
		public float followBoundariesCenterAmplitudeHorizontal;

		[Header("Waypoint mode changers")]
		public Transform[] waypoints;

		[Header("Regular Camera Properties")]
		public float orthogonalSize = 6.25f;
		public float orthogonalZoomSize = 9f;
		// Setting followPlayer to true forces the camera to focus on the player regardless of whether a follow target is defined in Inspector
		public bool followPlayer = true;
		// Use this to adjust the speed the camera tracks the player's position
		public float followRatio = 0.05f;
		// Use this to adjust the height of the player the camera should be positioned at
		public float followYOffset = 1f;

		/// <summary>
		/// Dead-zone width and height as fractions of the screen. When both are 1 or more,
		/// UpdateFollow skips RemainInBoundaries entirely.
		/// </summary>
		public Vector2 followBoundaries = new Vector2(0.25f, 0.35f);
		/// <summary>
		/// In waypoint mode, the followee must move this far from the last checked point before the
		/// nearest waypoint is searched again. Zero or less searches every frame.
		/// </summary>
		public float checkDistance = 0.08f;
		

		/// <summary>
		/// Shallow copy: the Transform references and the waypoints array are shared with the
		/// source.
		/// </summary>
		public CameraOptions Clone()
		{
			return new CameraOptions() { 
				orthogonalSize = orthogonalSize, orthogonalZoomSize = orthogonalZoomSize,
				initialPositionAndOrientation = initialPositionAndOrientation,
				mode = mode,
				followMode = followMode,
				followee = followee,
				followPlayer = followPlayer,
				jumpToFollowee = jumpToFollowee,
				followRatio = followRatio ,
				followYOffset = followYOffset ,
				cameraLimits = cameraLimits,
				followBoundaries = followBoundaries,
				followBoundariesCenterAmplitudeHorizontal = followBoundariesCenterAmplitudeHorizontal,
				waypoints = waypoints,
				checkDistance = checkDistance
			};
		}

		/// <summary>
		/// Returns the largest orthographic size (half the visible height) whose view fits inside
		/// limits. Limits 20x10 give a rate of 2. With aspect 1.78 the height binds, so 10*0.5 = 5.
		/// With aspect 2.5 the width binds, so 20/2.5*0.5 = 4.
		/// </summary>
		public float CheckMaxSize(Rect limits , float cameraAspectRatio)
		{
			Vector2 maxLimits = limits.max;
			Vector2 minLimits = limits.min;
			
			if (limits.size.sqrMagnitude < 0.1f)
			{
				return Mathf.Infinity;
			}
			else
			{
				double limitRate = (maxLimits.x - minLimits.x) / (maxLimits.y - minLimits.y);
				float sizeAdjustment;
				if (cameraAspectRatio >= limitRate)
				{
					var deltaLimitsX = maxLimits.x - minLimits.x;
					sizeAdjustment = deltaLimitsX / cameraAspectRatio;
				}
				else
				{
					sizeAdjustment = maxLimits.y - minLimits.y;
				}
				return sizeAdjustment * 0.5f;
			}
		}

		/// <summary>
		/// For a rolled camera, fits the axis-aligned box around the rotated view into limits, then
		/// converts the box size back to the camera's own half height. The identity case falls
		/// through to the plain overload.
		/// </summary>
		public float CheckMaxSize(Rect limits, float cameraAspectRatio, Quaternion rotation)
		{
			if (rotation == Quaternion.identity) { return CheckMaxSize(limits, cameraAspectRatio); }


			Vector3 upZvector = Vector3.up;
			Vector3 cameraUp = Vector3.right * cameraAspectRatio;
			upZvector = rotation * upZvector;
			cameraUp = rotation * cameraUp;
			Vector3 upZvectorX = Vector3.Project(upZvector, Vector3.right);
			Vector3 cameraUpX = Vector3.Project(cameraUp, Vector3.right);
			Vector3 upZvectorY = Vector3.Project(upZvector, Vector3.up);
			Vector3 cameraUpY = Vector3.Project(cameraUp, Vector3.up);
			float cameraUpYP = Mathf.Abs(upZvectorY.y) + Mathf.Abs(cameraUpY.y);
			float cameraUpXP = Mathf.Abs(upZvectorX.x) + Mathf.Abs(cameraUpX.x);
			// The rotated view's up vector and its aspect-scaled right vector are summed per axis
			// by absolute component. This gives the bounding box's width and height per unit of
			// size, and their ratio is the box's aspect.
			float aspectRatioRotated = cameraUpXP / cameraUpYP;

			float size = CheckMaxSize(limits, aspectRatioRotated);

			float squareSide = size * 2;
			// Splits the box height back into the share that comes from the rotated up vector
			// alone, and does the same for the box width.
			float upZvectorYCorrectedMagnitude = (squareSide * Mathf.Abs(upZvectorY.y) / cameraUpYP);
			float upZvectorXCorrectedMagnitude = (squareSide * aspectRatioRotated * Mathf.Abs(upZvectorX.x) / cameraUpXP);

			Vector3 finalv;

			if (upZvectorXCorrectedMagnitude > upZvectorYCorrectedMagnitude) { finalv = Vector3.Project(new Vector2(upZvectorXCorrectedMagnitude, 0), upZvector.normalized); }
			else { finalv = Vector3.Project(new Vector2(0, upZvectorYCorrectedMagnitude), upZvector.normalized); }


			// Worked case: a 90-degree roll with aspect 2 and limits 20x10. The rotated aspect is
			// 0.5, so the height binds and size is 5. The x share is 10/2 = 5 along the camera's
			// up, so 2.5 is returned; the view is then 5 tall along x and 10 wide along y.
			return finalv.magnitude * 0.5f;
		}

		/// <summary>
		/// Compares only mode, limits and the two sizes. LinkedList.Remove in UnstackOptions goes
		/// through this, so any stacked entry matching those four fields counts as the same.
		/// </summary>
		public override bool Equals(object obj)
		{
			var options = obj as CameraOptions;
			if (options == null) { return false; }

			return  mode == options.mode &&
					cameraLimits == options.cameraLimits &&
					orthogonalSize == options.orthogonalSize &&
					orthogonalZoomSize == options.orthogonalZoomSize;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public void DebugPrint()
		{
			Debug.Log(mode);
		}
	}

	// Allows modes to be selected in the Inspector
	public enum CameraMode {
		Static,
		Follow,
		FollowBoundariesOnly,
		Waypoints,
	}

	// Additional options for determining how the camera follows the player
	public enum FollowMode
	{
		PositionAll,
		PositionRotationAll,
		PositionGrounded,
		PositionRotationGrounded,
	}

	/// <summary>
	/// Cached in Awake. OnDrawGizmosSelected refreshes it because it can run in the editor without
	/// Awake.
	/// </summary>
	private Camera myCamera;
	[NonSerialized] public Camera parallaxCamera;
	public CameraOptions options;
	/// <summary>
	/// The head is the active set. Start seeds it with a clone of the inspector options.
	/// </summary>
	public LinkedList<CameraOptions> optionsStack;

	private float boundariesChangeByTouchLerpVelocity = 10f;
	private float boundariesChangeByAimLerpVelocity = 1.5f;

	/// <summary>
	/// Tween target of SetSize. SetOrthographicSize reads it each frame as the unzoomed size.
	/// </summary>
	private float baseOrthographicSize;
	private float zoomOrthographicSize;
	/// <summary>
	/// Zero until the first SetCameraOptions. That zero makes the first call assign the max
	/// directly instead of tweening it.
	/// </summary>
	private float maxOrthographicSize;

	/// <summary>
	/// Blend from 0 (base size) to 1 (zoom size). It ramps by frame time while aiming and back down
	/// when not.
	/// </summary>
	private float zoomOutFactor;

	/// <summary>
	/// Live, tweened copy of the limits used for drawing. MakeLimitsAsCameraBounds may replace it
	/// with the camera's actual view box.
	/// </summary>
	private Rect cameraLimitsNow;
	/// <summary>
	/// Ratio 0 puts the dead-zone center left of middle, leaving more room ahead on the right.
	/// Ratio 1 mirrors that to the left.
	/// </summary>
	private float followBoundariesRatio = 0.5f;
	private float followBoundariesRatioOld = 0.5f;
	private float followBoundariesLerpVelocity;
	/// <summary>
	/// Progress from the old ratio to the target, from 0 to 1. It advances at
	/// followBoundariesLerpVelocity per second.
	/// </summary>
	private float followBoundariesRatioLerper = 1f;
	private float followBoundariesRatioTarget = 0.5f;

	private Tweener sizeTweener;
	private Vector2 aimVector;
	private float aimSensitivity = 16f;
	private float aimMax = 12f;
	/// <summary>
	/// Only SetAim changes it, by subtracting frame time. From its initial zero it is already
	/// negative on the first call, so an aim-driven side change starts at once.
	/// </summary>
	private float aimTime;
	private Platformer followeeGrounded;

	private Transform currentWaypoint;
	private Vector3 lastPositionChecked;
	/// <summary>
	/// SmoothDamp velocity shared with RemainInBoundaries, which zeroes the axes it corrects.
	/// </summary>
	private Vector3 dampSetPositionVelocity = Vector3.zero;

	void Awake () 
	{
		myCamera = GetComponent<Camera>();
		optionsStack = new LinkedList<CameraOptions>();
		instance = this;
	}

	/// <summary>
	/// The stack's base entry is a clone, so later writes into options do not alter it.
	/// SetCameraOptions then runs with a tween time of 0.
	/// </summary>
	void Start () 
	{
		cameraLimitsNow = options.cameraLimits;
		optionsStack.AddFirst(options.Clone());
		SetCameraOptions(options, 0);

		// First position the camera on top of the target
		if (options.mode != CameraMode.Static && options.jumpToFollowee) {
			Vector3 pos = options.followee.position;
			pos.z = transform.position.z;
			transform.position = pos;
		}
	}

	/// <summary>
	/// Draws the current limits in green and the dead zone in red, converting the dead zone's
	/// screen corners to world points.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.5f, 1f, 0.5f, 0.25f);
		Gizmos.DrawCube(cameraLimitsNow.center, cameraLimitsNow.size);

		Gizmos.color = new Color(1f, 0.5f, 0.5f, 0.4f);
		
		myCamera = GetComponent<Camera>();
		var followeeBoundaries = GetFolloweeBoundariesRectangle();
		followeeBoundaries.min = myCamera.ScreenToWorldPoint(followeeBoundaries.min);
		followeeBoundaries.max = myCamera.ScreenToWorldPoint(followeeBoundaries.max);
		Gizmos.DrawCube(followeeBoundaries.center, followeeBoundaries.size);
	}

	/// <summary>
	/// Clones the argument so later edits by the caller do not change the stacked copy, then
	/// applies it with 2-second tweens.
	/// </summary>
	public void StackNewOptions(CameraOptions opt)
	{
		optionsStack.AddFirst(opt.Clone());
		SetCameraOptions(optionsStack.First.Value, 2);
	}

	/// <summary>
	/// Removal matches by Equals, so the caller can pass the object it stacked rather than the
	/// clone. The new head is then applied.
	/// </summary>
	public void UnstackOptions(CameraOptions opt)
	{
		optionsStack.Remove(opt);
		SetCameraOptions(optionsStack.First.Value, 2);
	}
		
	/// <summary>
	/// Copies field by field into the existing options object instead of replacing the reference,
	/// so options stays the single live instance.
	/// </summary>
	public void SetCameraOptions(CameraOptions opt, float tweenTime = 2f)
	{

		options.mode = opt.mode;
		options.orthogonalSize = opt.orthogonalSize;
		options.orthogonalZoomSize = opt.orthogonalZoomSize;
		options.initialPositionAndOrientation = opt.initialPositionAndOrientation;
		options.followMode = opt.followMode;
		options.followPlayer = opt.followPlayer;
		options.followee = opt.followee;
		options.jumpToFollowee = opt.jumpToFollowee;
		options.followRatio = opt.followRatio;
		options.followYOffset = opt.followYOffset;
		options.cameraLimits = opt.cameraLimits;
		options.followBoundaries = opt.followBoundaries;
		options.followBoundariesCenterAmplitudeHorizontal = opt.followBoundariesCenterAmplitudeHorizontal;
		options.waypoints = opt.waypoints;
		options.checkDistance = opt.checkDistance;

		Tweener t = null;

		// If some position was configured by the editor, go to it
		if (options.initialPositionAndOrientation != null) {
			if (options.mode == CameraMode.Static)
			{
				var pos = options.initialPositionAndOrientation.position;
				pos.z = transform.position.z;
				transform.DOMove(pos, tweenTime);
			}
			t = transform.DORotate(options.initialPositionAndOrientation.localRotation.eulerAngles, tweenTime).SetEase(Ease.OutCubic);
		} else if (transform.rotation != Quaternion.identity)
		{
			transform.DORotate(Vector3.zero, tweenTime).SetEase(Ease.OutCubic);
		}
			
		// If camera is following the player, get it here
		if (options.mode != CameraMode.Static && options.followPlayer) {
			// followPlayer overrides any followee with the Player-tagged object and caches its
			// Platformer for the grounded follow modes.
			options.followee = GameObject.FindGameObjectWithTag("Player").transform;
			followeeGrounded = options.followee.GetComponent<Platformer>();
		}
		else if (options.followee != null) {
			followeeGrounded = options.followee.GetComponent<Platformer>();
		}
			
		// Move the camera on top of the target if requested
		if (options.mode != CameraMode.Static && options.jumpToFollowee) {
			Vector3 pos = options.followee.position;
			pos.z = transform.position.z;
			transform.DOMove(pos, tweenTime);
		}

		// With a rotation tween running, the view box is only known at its end, so limits are
		// taken from the camera bounds on completion. Otherwise the limits tween to the option's
		// rectangle.
		if (t == null) { SetCameraLimits(opt.cameraLimits, tweenTime); }
		else { t.OnComplete(() => MakeLimitsAsCameraBounds()); }

		float maxSize;

		if (opt.initialPositionAndOrientation != null && opt.initialPositionAndOrientation.localRotation != Quaternion.identity)
		{
			maxSize = options.CheckMaxSize(options.cameraLimits, myCamera.aspect, opt.initialPositionAndOrientation.localRotation);
		}
		else
		{
			maxSize = options.CheckMaxSize(options.cameraLimits, myCamera.aspect);
		}
		// A shrinking cap is tweened so the visible size cannot jump. Going from 8 to 5 eases over
		// tweenTime, while going from 5 to 8, or from the initial 0, is assigned at once.
		if (maxOrthographicSize != 0 && maxSize < maxOrthographicSize)
		{
			DOTween.To(() => maxOrthographicSize, x => maxOrthographicSize = x, maxSize, tweenTime);
		}
		else
		{
			maxOrthographicSize = maxSize;
		}
		// The zoom size can never exceed the newly computed cap.
		zoomOrthographicSize = Mathf.Min(maxSize, options.orthogonalZoomSize);

		// While the cap is still tweening down, SetSize clamps against the old cap.
		// SetOrthographicSize re-applies the cap every frame.
		SetSize(options.orthogonalSize, tweenTime);
	}


	/// <summary>
	/// Any running size tween is completed first, so the base size reaches its previous target
	/// before the new tween starts from there. The result is clamped to between 0.01 and the
	/// current cap.
	/// </summary>
	public void SetSize(float newSize, float timeToTween)
	{
		if (sizeTweener != null && !sizeTweener.IsComplete())
		{
			sizeTweener.Complete();
		}
		if (newSize < 0.01f)
		{
			newSize = 0.01f;
		}

		if (newSize > maxOrthographicSize)
		{
			newSize = maxOrthographicSize;
		}

		sizeTweener = DOTween.To(() => baseOrthographicSize, x => baseOrthographicSize = x, newSize, timeToTween);
	}

	public void SetCameraLimits(Rect limits, float tweenTime)
	{
		// Min and max are tweened as two separate corners, so the rectangle reshapes smoothly
		// rather than jumping.
		DOTween.To(() => cameraLimitsNow.min, x => cameraLimitsNow.min = x, limits.min, tweenTime);
		DOTween.To(() => cameraLimitsNow.max, x => cameraLimitsNow.max = x, limits.max, tweenTime);
	}

	public void Stop(Transform parent = null)
	{
		// Switching to Static makes LateUpdate skip all movement; only the size logic keeps
		// running.
		options.mode = CameraMode.Static;
		if (parent != null) { transform.SetParent(parent); }
	}

	/// <summary>
	/// Converts the four screen corners to world space and takes the axis-aligned box around them.
	/// With a rolled camera the corners are not ordered, so min and max are taken per axis.
	/// </summary>
	public void MakeLimitsAsCameraBounds()
	{
		Vector3 bottomLeft = myCamera.ScreenToWorldPoint(new Vector3(0, 0));
		Vector3 topLeft = myCamera.ScreenToWorldPoint(new Vector3(0, Screen.height));
		Vector3 bottomRight = myCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0));
		Vector3 topRight = myCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

		Vector3 min = new Vector3(
			Mathf.Min(new float[] { topLeft.x, topRight.x, bottomLeft.x, bottomRight.x }),
			Mathf.Min(new float[] { topLeft.y, topRight.y, bottomLeft.y, bottomRight.y })
		);
		Vector3 max = new Vector3(
			Mathf.Max(new float[] { topLeft.x, topRight.x, bottomLeft.x, bottomRight.x }),
			Mathf.Max(new float[] { topLeft.y, topRight.y, bottomLeft.y, bottomRight.y })
		);
		Debug.LogFormat("Before change {0}", cameraLimitsNow);
		cameraLimitsNow.min = min;
		cameraLimitsNow.max = max;

		Debug.LogFormat("After change {0}", cameraLimitsNow);
	}

	/// <summary>
	/// The aim offset is the aim point's distance from the followee, scaled by 16. UpdateFollow
	/// adds it to the follow target, and any nonzero value turns on the zoom-out blend.
	/// </summary>
	public void SetAim(Vector2 aimPosition)
	{
		Vector2 followeePosition = options.followee != null ? (Vector2)options.followee.position : (Vector2)transform.position;
		aimVector = (aimPosition - followeePosition) * aimSensitivity;
		// Aiming against the current facing, for example to the right while the center faces left,
		// starts an aim-speed side change. The lerp is seeded from the followee's screen position.
		if (aimVector.x > 0 && !IsBoundariesCenterFacingRight())
		{
			aimTime -= Time.deltaTime;
			if (aimTime < 0)
			{
				ChangeBoundariesCenter(true, boundariesChangeByAimLerpVelocity, GetFolloweeBoundariesRectangle());
			}
		}
		if (aimVector.x < 0 && IsBoundariesCenterFacingRight())
		{
			aimTime -= Time.deltaTime;
			if (aimTime < 0)
			{
				ChangeBoundariesCenter(false, boundariesChangeByAimLerpVelocity, GetFolloweeBoundariesRectangle());
			}
		}
	}

	private bool IsAiming()
	{
		return aimVector != Vector2.zero;
	}

	public void StopAim()
	{
		aimVector = Vector2.zero;
	}

	/// <summary>
	/// LateUpdate runs after targets have moved this frame, and the size is applied after the
	/// position update.
	/// </summary>
	void LateUpdate () 
	{
		switch (options.mode) 
		{
		case CameraMode.Static:
			break;
		case CameraMode.Follow:
			UpdateFollow();
			break;
		case CameraMode.FollowBoundariesOnly:
			UpdateFollowBoundariesOnly();
			break;
		case CameraMode.Waypoints:
			UpdateWaypoints();
			break;
		}
		SetOrthographicSize();
	}

	/// <summary>
	/// Sets the orthographic camera size taking into account the
	/// user aimVector and the sizeTweener from DoTween.
	/// </summary>
	private void SetOrthographicSize()
	{
		if (IsAiming())
		{
			// The factor moves by frame time, so a full zoom-out or zoom-in takes about one
			// second. At 60 fps each frame adds or removes about 0.017.
			if (zoomOutFactor < 1)
			{
				zoomOutFactor += Time.deltaTime;
			}
			else
			{
				zoomOutFactor = 1;
			}
		}
		else
		{
			if (zoomOutFactor > 0f)
			{
				zoomOutFactor -= Time.deltaTime;
			}
			else
			{
				zoomOutFactor = 0;
			}
		}

		// Mathf.Lerp clamps t to 0..1, so a factor that dipped slightly below 0 or passed 1 still
		// yields a size between the two.
		myCamera.orthographicSize = Mathf.Lerp(baseOrthographicSize, zoomOrthographicSize, zoomOutFactor);

		if (myCamera.orthographicSize > maxOrthographicSize)
		{
			myCamera.orthographicSize = maxOrthographicSize;
		}

		// The perspective parallax camera's field of view tracks the size. At size 6.25 it becomes
		// 38 + 31.25 = 69.25 degrees.
		if (parallaxCamera != null) { parallaxCamera.fieldOfView = 38 + myCamera.orthographicSize * 5; }
	}

	/// <summary>
	/// Forces the camera to respect some boundaries or rectangular region (limits).
	/// </summary>
	private void RespectRestrictions() 
	{
		Rect limits = cameraLimitsNow;
		if((options.cameraLimits.size.sqrMagnitude == 0 ) || (limits.size.sqrMagnitude == 0))
		{
			return;
		}

		if (options.initialPositionAndOrientation != null && transform.rotation != options.initialPositionAndOrientation.rotation)
		{
			return;
		}

		Vector2 a = myCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
		Vector2 c = myCamera.ScreenToWorldPoint(Vector3.zero);
		Vector2 aMax = a;
		Vector2 cMin = c;

		if (myCamera.transform.rotation != Quaternion.identity)
		{
			Vector2 b = myCamera.ScreenToWorldPoint(new Vector3(0, Screen.height));
			Vector2 d = myCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0));
			aMax = new Vector2(
				Mathf.Max(new float[] { a.x, b.x, d.x, c.x }),
				Mathf.Max(new float[] { a.y, b.y, d.y, c.y })
			);
			cMin = new Vector2(
				Mathf.Min(new float[] { a.x, b.x, d.x, c.x }),
				Mathf.Min(new float[] { a.y, b.y, d.y, c.y })
			);
		}
		
		Vector2 entriesExitMax = aMax - limits.max;
		Vector2 entryMin = cMin - limits.min;

		Vector3 delta = Vector3.zero;
		if (entriesExitMax.x > 0) { delta.x -= entriesExitMax.x; }
		if (entryMin.x < 0) { delta.x -= entryMin.x; }
		if (entryMin.y < 0) { delta.y -= entryMin.y; }
		if (entriesExitMax.y > 0) { delta.y -= entriesExitMax.y; }
				
		if (delta.magnitude >= Time.deltaTime)
		{
			dampSetPositionVelocity += delta;
			transform.position = transform.position + delta;
		}
	}

	/// <summary>
	/// Simple function that forces the camera to stay inside a pre-defined boundary.
	/// </summary>
	private void UpdateFollowBoundariesOnly()
	{
		// Moves the camera only when the followee leaves the dead zone, with no smoothing. It
		// needs a non-null followee.
		RemainInBoundaries(options.followee.position);
	}

	/// <summary>
	/// Updates the position and rotation of the camera based on options configured in the editor.
	/// The current followeePosition is taken into account. 
	/// This method also handles the transition between rotation and position lerping.
	/// Additionally, handles the player aiming
	/// </summary>
	private void UpdateFollow() 
	{
		if (options.followee != null)
		{
			// The target is the followee, raised by followYOffset along the followee's own up
			// axis, plus the aim offset.
			Vector3 newPosition = options.followee.position + 
				options.followee.up * options.followYOffset + (Vector3) aimVector;
			Quaternion newRotation = options.followee.localRotation;

			Vector3 currentPosition = transform.position;
			Quaternion currentRotation = transform.localRotation;
				
			switch (options.followMode)
			{
				case FollowMode.PositionAll:
					SetTransform(currentPosition, newPosition, options.followRatio);
					break;
				case FollowMode.PositionRotationAll:
					SetTransform(currentPosition, newPosition, currentRotation, newRotation, options.followRatio);
					break;
				case FollowMode.PositionGrounded:
					// The grounded modes need a Platformer on the followee and hold the camera
					// still while it is airborne.
					if (followeeGrounded.IsGrounded())
						SetTransform(currentPosition, newPosition, options.followRatio);
					break;
				case FollowMode.PositionRotationGrounded:
					if (followeeGrounded.IsGrounded())
						SetTransform(currentPosition, newPosition, currentRotation, newRotation, options.followRatio);
					break;
			}

			// The side-change lerp is advanced before clamping, so the dead zone used this frame
			// reflects this frame's progress.
			UpdateFolloweeBoundariesRectangle();

			if (options.followBoundaries.x < 1 || options.followBoundaries.y < 1)
			{
				RemainInBoundaries(options.followee.position);
			}
		}
	}

	/// <summary>
	/// Update de values used to form the followeeBoundariesRectangle
	/// </summary>
	private void UpdateFolloweeBoundariesRectangle()
	{
		// Touch changes use velocity 10 and finish in about 0.1 seconds; aim changes use 1.5 and
		// take about 0.67 seconds.
		if (followBoundariesRatioLerper < 1)
		{
			followBoundariesRatioLerper += Time.deltaTime * followBoundariesLerpVelocity;
		}
		else
		{
			followBoundariesRatioLerper = 1;
		}
	}

	private Rect GetFolloweeBoundariesRectangle()
	{
		// The size comes from followBoundaries times the screen, and the center x is half the
		// width times lerp(1-A, 1+A, ratio). With W 1920 and A 0.2, ratio 0 gives 768 and ratio 1
		// gives 1152.
		Rect followeeBoundaries = new Rect(new Vector2(0f, 0f), new Vector2(Screen.width * options.followBoundaries.x, Screen.height * options.followBoundaries.y));
		// Also stores the current ratio as a side effect. ChangeBoundariesCenter reads it as the
		// starting point of a new lerp.
		followBoundariesRatio = Mathf.Lerp(followBoundariesRatioOld, followBoundariesRatioTarget, followBoundariesRatioLerper);
		followeeBoundaries.center = new Vector2(Screen.width * 0.5f * Mathf.Lerp(1- options.followBoundariesCenterAmplitudeHorizontal, 1+ options.followBoundariesCenterAmplitudeHorizontal ,followBoundariesRatio)
			, Screen.height * 0.5f);
		
		return followeeBoundaries;
	}

	private bool IsInsideBoundaries(Vector3 position)
	{
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(position);
		var followeeBoundaries = GetFolloweeBoundariesRectangle();
		if (followeeBoundaries.Contains(screenPosition))
		{
			myCamera.backgroundColor = Color.green;
		}
		else
		{
			myCamera.backgroundColor = Color.yellow;
		}
		return followeeBoundaries.Contains(screenPosition);
	}

	/// <summary>
	/// Position this camera at least into a defined boundary, not allowing it
	/// to 'pass the odds'.
	/// </summary>
	/// <param name="position"></param>
	private void RemainInBoundaries(Vector3 position)
	{
		// Determine how far position is from a boundary
		Vector3 screenPositionFollowee = myCamera.WorldToScreenPoint(position);
		var followeeBoundaries = GetFolloweeBoundariesRectangle();
		// A positive exitMax component means the followee is past the right or top edge. A
		// negative exitMin component means it is past the left or bottom edge.
		Vector2 exitMax = new Vector2(screenPositionFollowee.x - followeeBoundaries.xMax, screenPositionFollowee.y - followeeBoundaries.yMax);
		Vector2 exitMin = new Vector2(screenPositionFollowee.x - followeeBoundaries.xMin, screenPositionFollowee.y - followeeBoundaries.yMin);

		// Respect the rectangle boundaries
		if (exitMax.x > 0 || exitMax.y > 0 || exitMin.x < 0 || exitMin.y < 0)
		{
			// The camera's screen position is shifted by the overshoot, which puts the followee
			// back exactly on the crossed edge.
			Vector3 screenPositionCamera = myCamera.WorldToScreenPoint(transform.position);

			bool wasXPositionAdjusted = false;
			bool wasZPositionAdjusted = false;

			// If followee is exiting through the right set the
			// followee Boundaries center to face right
			if (exitMax.x > 0)
			{
				wasXPositionAdjusted = true;
				screenPositionCamera.x += exitMax.x;
				// Hitting the right edge flips the center to face right at touch speed. While
				// aiming, the facing is left to SetAim.
				if (!IsAiming() && !IsBoundariesCenterFacingRight())
				{
					ChangeBoundariesCenter(true, boundariesChangeByTouchLerpVelocity);
				}
			}

			// If followee is exiting through the left set the
			// followeeBoundariesCenter to face left
			else if (exitMin.x < 0)
			{
				wasXPositionAdjusted = true;
				screenPositionCamera.x += exitMin.x;
				if (!IsAiming() && IsBoundariesCenterFacingRight())
				{
					ChangeBoundariesCenter(false, boundariesChangeByTouchLerpVelocity);
				}
			}

			if (exitMax.y > 0)
			{
				wasZPositionAdjusted = true;
				screenPositionCamera.y += exitMax.y;
			}
			else if (exitMin.y < 0)
			{
				wasZPositionAdjusted = true;
				screenPositionCamera.y += exitMin.y;
			}

			// Adjust position to the boundaries
			float zPosition = transform.position.z;
			// Converts back to world space while keeping the camera's own depth.
			screenPositionCamera = myCamera.ScreenToWorldPoint(screenPositionCamera);
			screenPositionCamera.z = zPosition;
			transform.position = screenPositionCamera;

			if (wasXPositionAdjusted)
			{
				// Read after the assignment, so the difference is zero on x and y. This clears the
				// SmoothDamp velocity on each corrected axis.
				dampSetPositionVelocity.x = (screenPositionCamera.x - transform.position.x);
			}
			if (wasZPositionAdjusted)
			{
				dampSetPositionVelocity.y = (screenPositionCamera.y - transform.position.y);
			}
		}
	}

	private bool IsBoundariesCenterFacingRight()
	{
		// A target of 0 means facing right, so facing is decided by the target rather than the
		// current ratio.
		return followBoundariesRatioTarget < 0.5f;
	}

	private bool IsBoundariesCenterLerping()
	{
		return followBoundariesRatioLerper < 1;
	}
	
	/// <summary>
	/// Restarts the lerp from the ratio last computed by GetFolloweeBoundariesRectangle toward 0
	/// (right) or 1 (left).
	/// </summary>
	private void ChangeBoundariesCenter(bool facedRight, float velocity)
	{
		followBoundariesRatioOld = followBoundariesRatio;
		followBoundariesLerpVelocity = velocity;
		followBoundariesRatioTarget = facedRight ? 0f : 1f;
		followBoundariesRatioLerper = 0f;
	}

	/// <summary>
	/// Like the overload above, but the lerp starts partway, at the point where the followee
	/// already sits relative to the new side.
	/// </summary>
	private void ChangeBoundariesCenter(bool changeToRight, float velocity, Rect followeeBoundariesNow)
	{
		followBoundariesRatioOld = followBoundariesRatio;
		followBoundariesLerpVelocity = velocity;
		followBoundariesRatioTarget = changeToRight ? 0f : 1;

		float wPosition = myCamera.WorldToScreenPoint(options.followee.position).x -
			(changeToRight ?  (followeeBoundariesNow.width * 0.5f) : ((followeeBoundariesNow.width * 0.5f) * -1));
		float percent = Mathf.InverseLerp(
			(Screen.width * 0.5f) + (Screen.width * 0.5f * -options.followBoundariesCenterAmplitudeHorizontal),
			(Screen.width * 0.5f) + (Screen.width * 0.5f*options.followBoundariesCenterAmplitudeHorizontal),
			wPosition);

		// Example with W 1920, A 0.2 (range 768 to 1152), the followee at x 1100, a dead-zone
		// width of 480 and a right change. wPosition is 860 and percent is 0.24. With ratio 1 and
		// target 0, the lerper starts at 0.76.
		followBoundariesRatioLerper = Mathf.InverseLerp(followBoundariesRatio, followBoundariesRatioTarget, percent);
	}

	/// <summary>
	/// Updates the position and rotation of the camera based on the
	/// waypoints defined in editor, and the options selected.
	/// </summary>
	private void UpdateWaypoints() 
	{
		// The camera is held still while a followee with a Platformer is airborne.
		if (followeeGrounded != null && !followeeGrounded.IsGrounded())
		{
			return;
		}

		var dis = options.checkDistance;
		if(dis > 0f)
		{
			var dv = lastPositionChecked - options.followee.position;
			// A null current waypoint forces the first search even before the followee has moved.
			if (dv.sqrMagnitude > dis * dis || currentWaypoint == null)
			{
				lastPositionChecked = options.followee.position;
				CheckCurrentWaypoint();
			}
		}
		else
		{
			CheckCurrentWaypoint();
		}


		// Aims for the waypoint's world position and its local rotation.
		Vector3 newPosition = currentWaypoint.position;
		Quaternion newRotation = currentWaypoint.localRotation;

		Vector3 currentPosition = transform.position;
		Quaternion currentRotation = transform.localRotation;
		SetTransform(currentPosition, newPosition, currentRotation, newRotation, options.followRatio);
	}

	/// <summary>
	/// Checks the current waypoint in the waypoint list
	/// and sets it as the camera target.
	/// </summary>
	private void CheckCurrentWaypoint()
	{
		Transform wayPoint = GetCurrentWaypoint(options.waypoints);

		// Check if the waypoint needs to be replaced
		if (wayPoint != currentWaypoint) 
		{
			currentWaypoint = wayPoint;
		}
	}

	/// <summary>
	/// Tweens the camera to the position and rotation of a Transform.
	/// </summary>
	/// <param name="where">Transform reference to where the camera will be positioned</param>
	/// <param name="time">How much time should elapse between the move...</param>
	public void MoveTo(Transform where, float time )
	{
		// Tweens the full world position, including z, and the local rotation without easing;
		// neither change alters the mode.
		transform.DOMove(where.position, time);
		transform.DORotate(where.localRotation.eulerAngles, time);
	}

	void SetTransform (Vector3 currentPos, Vector3 targetPos, float ratio)
	{
		SetPosition(currentPos, targetPos, ratio);
	}
	
	void SetTransform (Vector3 currentPos, Vector3 targetPos, Quaternion currentRot, Quaternion targetRot, float ratio)
	{
		SetPosition(currentPos, targetPos, ratio);
		// Rotation moves the ratio fraction of the remaining angle each frame; at 0.05 that is 5
		// percent.
		transform.localRotation = Quaternion.Lerp(currentRot, targetRot, ratio);
	}

	void SetPosition (Vector3 currentPos, Vector3 targetPos, float ratio)
	{
		// followRatio acts here as SmoothDamp's smooth time in seconds, not as a fraction. The z
		// value is kept so the camera depth never changes.
		Vector3 finalPos = Vector3.SmoothDamp(currentPos, targetPos, ref dampSetPositionVelocity, ratio);
		finalPos.z = transform.position.z;
		transform.position = finalPos;
	}

	/// <summary>
	/// Given a transform list, returns the closest one to the followee.
	/// </summary>
	/// <param name="wpList">Waypoint's list</param>
	/// <returns>The closest waypoint to the followee as a transform</returns>
	private Transform GetCurrentWaypoint(Transform[] wpList)
	{
		// Linear scan by squared distance; on ties the earliest waypoint wins. It needs at least
		// one waypoint and a non-null followee.
		int closest = 0;
		float candidate = (wpList[closest].position - options.followee.position).sqrMagnitude;
		for (int i = 1; i < wpList.Length; i++)
		{
			var distance = (wpList[i].position - options.followee.position).sqrMagnitude;
			if (distance < candidate)
			{
				closest = i;
				candidate = distance;
			}
		}
		return wpList[closest];
	}
}
