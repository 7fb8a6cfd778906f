/*
 * Drives an orthographic camera that follows a target each frame and eases toward a position,
 * rotation and size built from whatever parameter sets are active. Sets arrive through
 * AddNewParameter into either a plain list or priority buckets. LateUpdate uses the highest
 * non-empty bucket, else the plain list, else the base options, and averages them into targets. It
 * then smooth-damps position, slerps rotation and damps size, layering random shake on top. A
 * screen-space box then keeps the target in view unless a no-bounds timer runs, and the final
 * displacement is reported through OnCameraMove. Overrides requested before Start are queued and
 * applied at its end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
[RequireComponent(typeof(Camera))]
public class CameraMovement : MonoBehaviour {

	#region Variables

	/// <summary>
	/// Assigned in Awake; the instance getter falls back to the CameraMovement on Camera.main when
	/// this is still null.
	/// </summary>
	public static CameraMovement _instance;
	/// <summary>
	/// SmoothDamp velocity for position, carried between frames by SetPosition and overwritten by
	/// Start, the overrides, RemainInBoundaries and DryCut so later easing continues from their
	/// jumps.
	/// </summary>
	private Vector3 dampSetPositionVelocity = Vector3.zero;

	public enum CameraMode {
		FOLLOW_POSITION,
		FOLLOW_POSITION_ROTATION
	}
	public CameraMode mode;
	public Transform followee;
	public bool followPlayer = true;

	/// <summary>
	/// Non-priority parameter sets, used only while no priority bucket exists, or when every bucket
	/// is empty.
	/// </summary>
	private List<CameraParameters> parametersInEffect;
	/// <summary>
	/// Buckets keyed by priority; the highest key with at least one entry wins, and RemoveParameter
	/// drops buckets that become empty so the dictionary's Count reflects live priorities.
	/// </summary>
	private Dictionary<int, List<CameraParameters>> importantParametersInEffect = new Dictionary<int, List<CameraParameters>>(3);

	public CameraParameters optionBase;

	public Camera parallaxCamera;

	private Quaternion _targetRotation;
	private Vector3 _targetPosition;
	private float _targetSize;
	private float _targetZoomSize;
	private CameraParameters _targetOptions;
	/// <summary>
	/// Seconds left during which LateUpdate skips RemainInBoundaries; reset by every
	/// AddNewParameter or RemoveParameter call.
	/// </summary>
	private float _withoutBoundsCount = 0f;
	/// <summary>
	/// One-shot shake amplitude, tweened by ScreenShake and ScreenShakeIn.
	/// </summary>
	private Vector3 _screenShaker;
	/// <summary>
	/// Constant shake amplitude, accumulated by the AddConstantScreenShake overloads and clamped at
	/// zero on removal.
	/// </summary>
	private Vector3 _constantScreenShaker;
	private List<ICameraShake> _constantScreenShakerReferences;
	/// <summary>
	/// Smoothed position before shake is added; SetPosition damps from this rather than from
	/// transform.position, so random jitter never feeds back into the smoothing.
	/// </summary>
	private Vector3 _positionWithoutShake;
	private Tweener _shake;
	private float _targetPositionLerpTime;
	private float _targetRotationVelocity;
	private float _targetZoomVelocity;
	/// <summary>
	/// Blend factor from _targetSize toward _targetZoomSize while aiming; it may step slightly past
	/// 0 or 1, which Mathf.SmoothStep clamps.
	/// </summary>
	private float zoomLerper = 0f;
	private float zoomCurrentVelocity;

	public interface ICameraShake {
		Vector3 GetStrength();
	}

	public bool force3DParallax = false;

	#region Offset parameters
	/// <summary>
	/// Width and height of the centred follow box, as fractions of the screen size.
	/// </summary>
	public Vector2 followBoundaries = new Vector2(0.3f, 0.5f);
	public float parallaxCameraFactor = -1f;
	#endregion

	/// <summary>
	/// Offset added to every followee position; set by SetAim and shrunk back to zero by
	/// StopAimUpdate.
	/// </summary>
	private Vector2 _aimVector;
	/// <summary>
	/// Seconds to wait after aiming stops before the aim offset starts shrinking.
	/// </summary>
	private float _aimVectorCount;
	private bool _aiming;

	/// <summary>
	/// Cache for GetDiagonalRadius, keyed on the orthographic size last measured.
	/// </summary>
	private float _lastTestedCameraSize;
	private float _lastTestedCameraRadius;

	#region Getter & Setter
	public static CameraMovement instance {
		get {
			if (_instance != null) {
				return _instance;
			}
			if (Camera.main != null) {
				_instance = Camera.main.GetComponent<CameraMovement>();
				return _instance;
			}
			return null;
		}
	}
	#endregion


	#region Overriding variables

	bool overridedPosition = false;
	delegate void DelCameraOverride();
	/// <summary>
	/// Queued by the Override* methods when called before Start, run once at the end of Start and
	/// then cleared.
	/// </summary>
	event DelCameraOverride PositionOverriders;
	event DelCameraOverride RotationOverriders;
	event DelCameraOverride SizeOverriders;

	#endregion

	#region Events

	public delegate void DelCameraMovement(Vector3 movement);
	/// <summary>
	/// Raised from CheckPositionDifference with this frame's nonzero displacement, after all
	/// movement and clamping.
	/// </summary>
	public event DelCameraMovement OnCameraMove;

	#endregion

	private Color _originalColor = Color.black;

	#region Getter & Setter
	/// <summary>
	/// Reads and writes the parallax camera's background whenever that camera exists and is
	/// enabled, otherwise this camera's.
	/// </summary>
	public Color ClearColor {
		get {
			if (parallaxCamera != null && parallaxCamera.enabled) {
				return parallaxCamera.backgroundColor;
			}
			return _myCamera.backgroundColor;
		}
		set {
			if (parallaxCamera != null && parallaxCamera.enabled) {
				parallaxCamera.backgroundColor = value;
			} else {
				_myCamera.backgroundColor = value;
			}
		}
	}

	public Color OriginalClearColor {
		get {
			return _originalColor;
		}
	}


	#endregion

	#endregion

	#region Main methods

	void Awake() {
		_instance = this;

		if (optionBase == null) {
			optionBase = new CameraParameters();
		}
		_myCamera = GetComponent<Camera>();
		dramaticZoom = GetComponent<CameraDramaticZoom>();
		freeCamera = GetComponent<FreeCamera>();

		parametersInEffect = new List<CameraParameters>(2);

		// Captured in Awake, before Start may disable the parallax camera and switch this camera
		// to a solid colour.
		_originalColor = ClearColor;
	}

	void OnEnable() {
		_positionWithoutShake = transform.position;
	}

	bool started = false;
	void Start () {
		if (followPlayer) {
			followee = GameObject.FindGameObjectWithTag("Player").transform;
		}

		// Targets are snapped rather than eased so the first frame starts from the follow position
		// instead of the scene's placement.
		_targetPosition = GetFolloweePosition();
		_targetRotation = GetRotationResult(optionBase);
		_targetSize = optionBase.orthogonalSize;
		_targetZoomSize = GetOrthogonalZoomSize(optionBase);
		_targetPositionLerpTime = optionBase.positionLerpTime;
		_targetRotationVelocity = optionBase.rotationVelocity;
		_targetZoomVelocity = optionBase.zoomVelocity;

		dampSetPositionVelocity = _targetPosition - transform.position;
		transform.position = _targetPosition;
		transform.rotation = _targetRotation;
		_positionWithoutShake = transform.position;
		_oldPos = transform.position;
		_myCamera.orthographicSize = _targetSize;

		// Queued overrides run after the base snap so they take precedence; clearing them
		// afterwards stops a second run, and started then makes later override calls apply
		// immediately.
		ExecuteOverrideFunction(RotationOverriders);
		ExecuteOverrideFunction(SizeOverriders);
		ExecuteOverrideFunction(PositionOverriders);

		PositionOverriders = null;
		RotationOverriders = null;
		SizeOverriders = null;

		// With the stored preference present and no forced parallax, the parallax camera is
		// switched off and this camera clears to its background colour.
		if (parallaxCamera != null && PersistentSingleton<PlayerPrefsManager>.instance.HasKey("ParallaxDisabled") && !force3DParallax) {
			_myCamera.clearFlags = CameraClearFlags.SolidColor;
			_myCamera.backgroundColor = parallaxCamera.backgroundColor;
			parallaxCamera.enabled = false;
		}
		started = true;
	}

	void ExecuteOverrideFunction(DelCameraOverride evnt) {
		if (evnt == null) {
			return;
		}
		evnt();
	}

	#region Overriders
	/// <summary>
	/// Also stores the transform as the base options' followee, so the fallback follow path keeps
	/// tracking it afterwards; the camera keeps its own z.
	/// </summary>
	public void OverrideInitialPosition(Transform whoToFollow) {
		if (!started) {
			PositionOverriders += delegate() {
				overridedPosition = true;
				optionBase.notPlayerFollowee = whoToFollow;
				Vector3 p = whoToFollow.position;
				p.z = transform.position.z;
				_targetPosition = p;
				dampSetPositionVelocity = _targetPosition - transform.position;
				transform.position = _targetPosition;
				_oldPos = _targetPosition;
			};
		} else {
			overridedPosition = true;
			optionBase.notPlayerFollowee = whoToFollow;
			Vector3 p = whoToFollow.position;
			p.z = transform.position.z;
			_targetPosition = p;
			dampSetPositionVelocity = _targetPosition - transform.position;
			transform.position = _targetPosition;
			_oldPos = _targetPosition;
		}
	}

	public void OverrideInitialRotation(Quaternion rotation) {
		if (!started) {
			RotationOverriders += delegate() {
				_targetRotation = rotation;
				transform.rotation = _targetRotation;
			};
		} else {
			_targetRotation = rotation;
			transform.rotation = _targetRotation;
		}
	}

	public void OverrideInitialSize(float size) {
		if (!started) {
			SizeOverriders += delegate() {
				_targetSize = size;
				_myCamera.orthographicSize = _targetSize;
			};
		} else {
			_targetSize = size;
			_myCamera.orthographicSize = _targetSize;
		}
	}

	/// <summary>
	/// Example: orthogonalSize 5 with a global multiplier of 1.2 gives 6; without a ScreenFXManager
	/// instance it gives 5.25; sets that do not zoom return 5 unchanged.
	/// </summary>
	public float GetOrthogonalZoomSize(CameraParameters opt) {
		if (!opt.doesItZoom) {
			return opt.orthogonalSize;
		}

		if (!PersistentSingleton<ScreenFXManager>.instance) {
			return opt.orthogonalSize + 0.25f;
		}



		return PersistentSingleton<ScreenFXManager>.instance.GlobalCameraParameters.cameraZoomMultiplier * opt.orthogonalSize;
	}


	#endregion

	/// <summary>
	/// Stores a copy, so later edits to the passed object do not change the base options.
	/// </summary>
	public void OverrideBaseOptions(CameraParameters options) {
		optionBase = options.Copy();
	}

	/// <summary>
	/// Draws the same selection LateUpdate uses: the top priority bucket, else the plain list, else
	/// the base options.
	/// </summary>
	public void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(_targetPosition, 2f);

		if (importantParametersInEffect != null && importantParametersInEffect.Count > 0) {
			List<CameraParameters> list = GetMaxPriorityParametersList();
			for (int i = 0; i < list.Count; i++) {
				DrawOptionGizmo(list[i]);
			}
		} else if (parametersInEffect != null && parametersInEffect.Count > 0) {
			for (int i = 0; i < parametersInEffect.Count; i++) {
				DrawOptionGizmo(parametersInEffect[i]);
			}
		} else {
			DrawOptionGizmo(optionBase);
		}
	}

	public void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		// The cube's size is the current one-shot shake amplitude.
		Gizmos.DrawWireCube(_targetPosition, _screenShaker);	
	}

	public void DrawOptionGizmo(CameraParameters option) {
		if (option.cameraRestriction != null && option.positionAndOrientation != null)
			option.cameraRestriction.DrawRestrictionGizmos(option.positionAndOrientation.position, option.positionAndOrientation.localRotation, option.orthogonalSize, new Color(1, 1, 0, 0.5f));
	}

	private bool HasAnyParametersList() {
		foreach (List<CameraParameters> l in importantParametersInEffect.Values) {
			if (l.Count > 0) {
				return true;
			}
		}
		if (parametersInEffect.Count > 0) return true;
		return false;
	}
	/// <summary>
	/// Creates an empty bucket on first use of a priority.
	/// </summary>
	private List<CameraParameters> GetPriorityParametersList(int index) {
		if (!importantParametersInEffect.ContainsKey(index)) {
			importantParametersInEffect.Add(index, new List<CameraParameters>(2));
		}
		return importantParametersInEffect[index];
	}
	private List<CameraParameters> GetMaxPriorityParametersList() {
		// Example: buckets 2 (empty) and 1 (one entry) return bucket 1; if every bucket is empty
		// the plain list is returned.
		IOrderedEnumerable<int> orderer = importantParametersInEffect.Keys.OrderByDescending(x => x);
		foreach (int number in orderer) {
			if (importantParametersInEffect[number].Count > 0) {
				return importantParametersInEffect[number];
			}
		}
		return parametersInEffect;
	}

	/// <summary>
	/// Duplicates are ignored by reference, but the no-bounds timer is reset on every call with a
	/// non-null set; drycut snaps the camera instead of easing.
	/// </summary>
	public void AddNewParameter(CameraParameters param, bool important = false, int importantPriority = 0, float timeWithoutBoundaries = 0f, bool drycut = false) {
		List<CameraParameters> instance = null;
		if (important) {
			instance = GetPriorityParametersList(importantPriority);
		} else {
			instance = parametersInEffect;
		}

		if (instance != null && param != null) {
			if (!instance.Exists(x => x == param)) {
				instance.Add(param);
			}

			_withoutBoundsCount = timeWithoutBoundaries;
			if (drycut) {
				DryCut();
			}
		}
	}

	/// <summary>
	/// After Start, a set that was actually removed becomes the base options by reference, so the
	/// fallback path keeps its followee and correction.
	/// </summary>
	public void RemoveParameter(CameraParameters param, bool important = false, int importantPriority = 0, float timeWithoutBoundaries = 0f, bool drycut = false) {
		List<CameraParameters> instance = null;
		if (important) {
			instance = GetPriorityParametersList(importantPriority);
		} else {
			instance = parametersInEffect;
		}

		if (instance != null && param != null) {
			if (instance.Remove(param) && started) {
				optionBase = param;
			}

			if (important && instance.Count == 0) {
				importantParametersInEffect.Remove(importantPriority);
			}

			_withoutBoundsCount = timeWithoutBoundaries;
			if (drycut) {
				DryCut();
			}
		}
	}

	/// <summary>
	/// Example: followee at (0,0), aim at (10,0), sensitivity 0.2 gives (2,0); with a max length of
	/// 1.5 it is clamped to (1.5,0). Each call restarts the back delay.
	/// </summary>
	public void SetAim(Vector2 aimPosition) {
		if (followee == null) {
			return;
		}

		ScreenFXManager.CameraData data = PersistentSingleton<ScreenFXManager>.instance.GlobalCameraParameters;
		if (data == null) {
			return;
		}


		Vector2 center = followee.position;

		_aimVector = (aimPosition - center) * data.cameraAimVectorSensitivity;
		_aimVectorCount = data.cameraAimVectorBackDelay;
		float max = data.cameraAimVectorMaxLength;

		if (_aimVector.sqrMagnitude > max * max) {
			_aimVector = _aimVector.normalized * max;
		}

		_aiming = true;
	}
	/// <summary>
	/// With cancelAim false the offset stays and decays once the back delay runs out.
	/// </summary>
	public void StopAim(bool cancelAim = true) {
		_aiming = false;
		if (cancelAim) {
			_aimVector = Vector2.zero;
		}
	}
	/// <summary>
	/// Example: an offset of length 1.5 and a back velocity of 3 shrinks by 0.3 per 0.1 s frame and
	/// reaches zero 0.5 s after the delay ends.
	/// </summary>
	private void StopAimUpdate() {
		if (_aiming) {
			return;
		}

		if (_aimVectorCount > 0f) {
			_aimVectorCount -= Time.deltaTime;
		} else {
			if (_aimVector != Vector2.zero) {
				ScreenFXManager.CameraData data = PersistentSingleton<ScreenFXManager>.instance.GlobalCameraParameters;
				if (data == null) {
					_aimVector = Vector2.zero;
					return;
				}
				float magnitude = _aimVector.magnitude - data.cameraAimVectorBackVelocity * Time.deltaTime;
				if (magnitude < 0f) {
					_aimVector = Vector2.zero;
				} else {
					_aimVector = _aimVector.normalized * magnitude;
				}
			}
		}
	}

	/// <summary>
	/// Computes targets exactly as LateUpdate does, then uses smoothTime 0 and slerp ratio 1 to
	/// jump there. Velocity and the unshaken position are reset so the next frame does not ease
	/// back. While Time.timeScale is zero SetPosition returns early, so the transform only catches
	/// up on the next running frame.
	/// </summary>
	public void DryCut() {
		if (!followee)
			return;

		Vector3 tfollowPos = new Vector3();

		if (importantParametersInEffect.Count > 0) {
			GetListOfParametersResult(GetMaxPriorityParametersList(), ref tfollowPos, ref _targetPosition, ref _targetRotation, ref _targetSize, ref _targetZoomSize, ref _targetPositionLerpTime, ref _targetRotationVelocity, ref _targetZoomVelocity);
		} else if (parametersInEffect.Count > 0) {
			GetListOfParametersResult(parametersInEffect, ref tfollowPos, ref _targetPosition, ref _targetRotation, ref _targetSize, ref _targetZoomSize, ref _targetPositionLerpTime, ref _targetRotationVelocity, ref _targetZoomVelocity);
		} else {
			tfollowPos = GetFolloweePosition();
			_targetPosition = GetPositionResult(tfollowPos);
		}

		SetPosition(_targetPosition, 0f);
		SetRotation(_targetRotation, 1f);
		dampSetPositionVelocity = Vector2.zero;
		_positionWithoutShake = _targetPosition;
		_myCamera.orthographicSize = _targetSize;

	}

	public void LateUpdate () {

		// LateUpdate runs after every Update, so any followee movement this frame is already in
		// place.
		if (!followee)
			return;

		StopAimUpdate();

		Vector3 tfollowPos = new Vector3();

		if (importantParametersInEffect.Count > 0) {
			GetListOfParametersResult(GetMaxPriorityParametersList(), ref tfollowPos, ref _targetPosition, ref _targetRotation, ref _targetSize, ref _targetZoomSize, ref _targetPositionLerpTime, ref _targetRotationVelocity, ref _targetZoomVelocity);
		} else if (parametersInEffect.Count > 0) {
			GetListOfParametersResult(parametersInEffect, ref tfollowPos, ref _targetPosition, ref _targetRotation, ref _targetSize, ref _targetZoomSize, ref _targetPositionLerpTime, ref _targetRotationVelocity, ref _targetZoomVelocity);
		} else {
			// In this fallback only the position target changes; rotation, size and speeds keep
			// the values from the last averaged list.
			tfollowPos = GetFolloweePosition();
			_targetPosition = GetPositionResult(tfollowPos);
		}

		LerpParameters(ref _targetOptions, parametersInEffect);
		// Zoom toward the larger size only while an aim offset exists: about 0.125 s to reach full
		// zoom, about 0.17 s to return.
		if (_targetZoomSize > _targetSize) {
			if (_aimVector.sqrMagnitude > 0f) {
				if (zoomLerper < 1) {
					zoomLerper += Time.deltaTime * 8f;
				}
			} else {
				if (zoomLerper > 0f) {
					zoomLerper -= Time.deltaTime * 6f;
				}
			}
		} else {
			zoomLerper = 0f;
		}
		// Example: base size 5, zoom size 6, blend 0.5 gives 5.5.
		float size = Mathf.SmoothStep(_targetSize, _targetZoomSize, zoomLerper);
		LerpCamera(_targetPosition, _targetRotation, size, _targetPositionLerpTime, _targetRotationVelocity, _targetZoomVelocity);

		// Clamping runs after easing so it corrects this frame's final position.
		if (_withoutBoundsCount > 0f) {
			_withoutBoundsCount -= Time.deltaTime;
		} else {
			RemainInBoundaries(_targetPosition);
		}

		CheckPositionDifference();
	}
	Vector3 _oldPos = Vector3.zero;
	/// <summary>
	/// _oldPos is updated even without listeners, so a new subscriber is not handed movement from
	/// earlier frames.
	/// </summary>
	void CheckPositionDifference() {
		if (OnCameraMove != null) {
			Vector3 diff = transform.position - _oldPos;
			if (diff.x != 0f || diff.y != 0f || diff.z != 0f) {
				OnCameraMove(diff);
			}
		}
		_oldPos = transform.position;
	}

	/// <summary>
	/// Averages every field over the list; only the z rotation is kept. Each set's angle is blended
	/// with the running angle by LerpAngle, keeping 1/(i+1) of the running value. Two sets at 0°
	/// and 90° give 45°, and 350° with 10° gives 0°, since LerpAngle takes the shorter way round.
	/// </summary>
	public void GetListOfParametersResult(List<CameraParameters> list, ref Vector3 tfollowPos, ref Vector3 tPos, ref Quaternion tRot, ref float tSize, ref float tZoomSize, ref float tPosLerpTime, ref float tRotVelocity, ref float tZoomVelocity) {
		int count = list.Count;
		float zAngle = 0f;

		tPos = Vector3.zero;
		tfollowPos = Vector3.zero;
		tSize = 0f;
		tZoomSize = 0f;
		tPosLerpTime = 0f;
		tRotVelocity = 0f;
		tZoomVelocity = 0f;

		for (int i = 0; i < count; i++) {
			CameraParameters el = list[i];
			zAngle = (i != 0) ? Mathf.LerpAngle(GetRotationResult(el).eulerAngles.z, zAngle, (1f / (i + 1))) : GetRotationResult(el).eulerAngles.z;

			Vector3 thefollowPos = GetFolloweePosition(el);

			tfollowPos += thefollowPos;
			tPos += GetPositionResult(thefollowPos, el);
			tSize += GetSizeResult(el);
			tZoomSize += GetZoomSizeResult(el);
			tPosLerpTime += GetPositionLerpTimeResult(el);
			tRotVelocity += GetRotationVelocityResult(el);
			tZoomVelocity += GetZoomVelocityResult(el);
		};

		tfollowPos /= count;
		tPos /= count;
		tSize /= count;
		tZoomSize /= count;
		tPosLerpTime /= count;
		tRotVelocity /= count;
		tZoomVelocity /= count;

		tRot = Quaternion.Euler(new Vector3(0f, 0f, zAngle));


	}
	#region Get results

	/// <summary>
	/// Uses the base options' own followee when set, otherwise the followee field; z is pinned to
	/// the camera's.
	/// </summary>
	private Vector3 GetFolloweePosition() {
		Transform theonetofollow = optionBase.notPlayerFollowee == null ? followee : optionBase.notPlayerFollowee;
		Vector3 followeePosition = theonetofollow.position + (Vector3)_aimVector;
		followeePosition.z = transform.position.z;
		return followeePosition;
	}

	/// <summary>
	/// Same as above but for one parameter set, preferring that set's followee.
	/// </summary>
	private Vector3 GetFolloweePosition(CameraParameters param) {
		Transform theonetofollow = param.notPlayerFollowee != null ? param.notPlayerFollowee : followee;
		Vector3 followeePosition = theonetofollow.position + (Vector3)_aimVector;
		followeePosition.z = transform.position.z;
		return followeePosition;
	}


	private Vector3 GetPositionResult(Vector3 followeePosition) {
		Vector3 position = followeePosition;

		if (optionBase != null) {
			position += (Vector3)optionBase.GetCorrection(position, _myCamera.aspect);
		}
		return position;
	}

	/// <summary>
	/// Example: followee at (0,0), anchor at (10,0), ratio 0.5 gives (5,0); a distance lerp of 0.4
	/// then gives (2,0), before the set's correction is added.
	/// </summary>
	private Vector3 GetPositionResult(Vector3 followeePosition, CameraParameters option) {
		Vector3 position = Vector3.zero;
		position = Vector3.Lerp(followeePosition, option.positionAndOrientation.position, option.followeeToChangerRatio);

		position = Vector3.Lerp(followeePosition, position, option.GetDistanceLerp(followeePosition));
		position += (Vector3)option.GetCorrection(position, _myCamera.aspect);
		return position;
	}

	/// <summary>
	/// Without an anchor transform the current rotation is returned, so that set does not pull the
	/// rotation.
	/// </summary>
	private Quaternion GetRotationResult(CameraParameters option) {
		Quaternion rotation = transform.rotation;
		if (option != null && option.positionAndOrientation != null) {
			rotation = option.positionAndOrientation.rotation;
		}
		return rotation;
	}

	private float GetSizeResult(CameraParameters option) {
		return option.orthogonalSize;
	}

	private float GetZoomSizeResult(CameraParameters option) {
		return GetOrthogonalZoomSize(option);
	}

	private float GetPositionLerpTimeResult(CameraParameters option) {
		return option.positionLerpTime;
	}

	private float GetRotationVelocityResult(CameraParameters option) {
		return option.rotationVelocity;
	}

	private float GetZoomVelocityResult(CameraParameters option) {
		return option.zoomVelocity;
	}

	#endregion

	#region Lerper

	/// <summary>
	/// Moves linearly at velocityMultiplier units per second and never passes the destination: from
	/// 4 toward 5 at rate 2 with dt 0.1 gives 4.2.
	/// </summary>
	private float LerpParameterUpdate(float x, float destiny, float velocityMultiplier = 1f) {
		if (x < destiny) {
			x +=  Time.deltaTime * velocityMultiplier;
			if (x > destiny) {
				x = destiny;
			}
		}else if (x > destiny) {
			x -= Time.deltaTime * velocityMultiplier;
			if (x < destiny) {
				x = destiny;
			}
		}
		return x;
	}
	/// <summary>
	/// The multiplier becomes SmoothDamp's smoothing time as its reciprocal; a multiplier of 2
	/// gives 0.5 s.
	/// </summary>
	private float LerpParameterUpdate(float x, float destiny, ref float velocity, float velocityMultiplier = 5f) {
		float dampedResult = Mathf.SmoothDamp(x, destiny, ref velocity, 1f / velocityMultiplier);
		return dampedResult;
	}

	private void LerpParameters(ref CameraParameters optionNow, List<CameraParameters> otherChangers) {

	}

	#endregion

	#region Lerp camera

	/// <summary>
	/// Position eases over positionTimeToGetThere seconds. Rotation slerps by dt × rotationVelocity
	/// of the remaining angle per frame, about 0.083 at 60 fps with a velocity of 5. Size passes
	/// zoomVelocity × 0.5 to SmoothDamp as its rate.
	/// </summary>
	private void LerpCamera(Vector3 targetPosition, Quaternion targetRotation, float targetSize, float positionTimeToGetThere, float rotationVelocity, float zoomVelocity) {
		SetPosition(targetPosition, positionTimeToGetThere);
		SetRotation(targetRotation, Time.deltaTime * rotationVelocity);
		_myCamera.orthographicSize = LerpParameterUpdate(_myCamera.orthographicSize, targetSize, ref zoomCurrentVelocity, zoomVelocity * 0.5f);
		LerpParallaxCamera();
	}

	/// <summary>
	/// Puts the perspective camera back along z so its view height at z = 0 matches the
	/// orthographic view: size 5 with a 90° field of view gives z = -5. A zero field of view skips
	/// the division and keeps this camera's z.
	/// </summary>
	public void LerpParallaxCamera() {
		if (parallaxCamera != null) {
			Vector3 pos = _myCamera.transform.position;

			float parallaxFoV = parallaxCamera.fieldOfView;
			if (parallaxFoV != 0f) {
				pos.z = -(_myCamera.orthographicSize / Mathf.Tan(parallaxFoV * .5f * Mathf.Deg2Rad));
			}
			parallaxCamera.transform.position = pos;
		}
	}

	/// <summary>
	/// Projects the target into screen space and compares it with the centred box. Only the axes
	/// that fall outside are shifted, by the pixel excess, and the result is converted back to
	/// world space. Example: width 1000 with a fraction of 0.3 gives a box from 350 to 650, so a
	/// point at 700 moves the camera 50 pixels right. The damping velocity for each shifted axis is
	/// set to the jump.
	/// </summary>
	private void RemainInBoundaries(Vector3 position) {
		Vector3 followeeScreenPoint = _myCamera.WorldToScreenPoint(position);
		Rect boundaries = GetFolloweeBoundariesRectangle();

		Vector2 diffTopLeft = new Vector2 (followeeScreenPoint.x - boundaries.xMax, followeeScreenPoint.y - boundaries.yMax);
		Vector2 diffTopRight = new Vector2 (followeeScreenPoint.x - boundaries.xMin, followeeScreenPoint.y - boundaries.yMin);
		if (diffTopLeft.x > 0|| diffTopLeft.y > 0|| diffTopRight.x < 0|| diffTopRight.y < 0) {
			Vector3 newPos = _myCamera.WorldToScreenPoint(transform.position);
			bool overrideX = false, overrideY = false;

			if (diffTopLeft.x > 0) {
				overrideX = true;
				newPos.x += diffTopLeft.x;
			} else if (diffTopRight.x < 0){
				overrideX = true;
				newPos.x += diffTopRight.x;
			}

			if (diffTopLeft.y > 0) {
				overrideY = true;
				newPos.y += diffTopLeft.y;
			} else if (diffTopRight.y < 0) {
				overrideY = true;
				newPos.y += diffTopRight.y;
			}

			float zFilter = transform.position.z;

			newPos = _myCamera.ScreenToWorldPoint(newPos);
			newPos.z = zFilter;

			if (overrideX) {
				dampSetPositionVelocity.x = newPos.x - transform.position.x;
			}

			if (overrideY) {
				dampSetPositionVelocity.y = newPos.y - transform.position.y;
			}

			transform.position = newPos;
		}

	}

	/// <summary>
	/// The rectangle is sized first and then re-centred on the screen's middle.
	/// </summary>
	private Rect GetFolloweeBoundariesRectangle() {
		return new Rect(new Vector2(0, 0), new Vector2(Screen.width * followBoundaries.x, Screen.height * followBoundaries.y)) {
			center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)
		};
	}

	/// <summary>
	/// These DOTween tweens act on the transform directly, alongside the writes LateUpdate makes
	/// each frame while a followee is set.
	/// </summary>
	public void MoveTo(Transform where, float time) {
		transform.DOMove(where.position, time);
		transform.DORotate(where.localRotation.eulerAngles, time, RotateMode.Fast);
	}
	#endregion

	#region Final expression out

	/// <summary>
	/// Does nothing while time is paused. Z is always kept at the transform's current value, and
	/// shake is added only to the written transform, never to the stored unshaken position.
	/// </summary>
	private void SetPosition(Vector3 targetPos, float smoothTime) {
		if (Time.timeScale <= 0f) return;
		Vector3 target = Vector3.SmoothDamp(_positionWithoutShake, targetPos, ref dampSetPositionVelocity, smoothTime );
		target.z = transform.position.z;
		_posDelta = _positionWithoutShake - target;
		_positionWithoutShake = target;
		transform.position = _positionWithoutShake + GetRandomShake(GetShakeStrength());
	}

	Vector2 _posDelta;
	/// <summary>
	/// Sums the one-shot, constant and per-reference strengths each frame; references that compare
	/// equal to null are skipped.
	/// </summary>
	private Vector3 GetShakeStrength() {
		Vector3 result = _screenShaker + _constantScreenShaker;
		if (_constantScreenShakerReferences != null) {
			foreach (ICameraShake reference in _constantScreenShakerReferences) {
				if (reference.Equals(null)) {
					continue;
				}
				result += reference.GetStrength();
			}
		}
		return result;
	}

	private Vector3 GetRandomShake(Vector3 screenShaker) {
		// Each axis gets a random value in ±strength, then halved, so a strength of (1,1) moves up
		// to ±0.5; z is ignored.
		return new Vector3 (Random.Range(-screenShaker.x, screenShaker.x), Random.Range(-screenShaker.y, screenShaker.y)) * 0.5f;
	}

	private void SetRotation(Quaternion targetRot, float ratio) {
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, ratio);
	}

	#endregion

	#endregion

	#region Utilities

	/// <summary>
	/// Half of the view's diagonal: size 5 at aspect 16/9 gives a half-width of about 8.89 and a
	/// radius of about 10.2. It is recomputed only when the size changes.
	/// </summary>
	public float GetDiagonalRadius() {
		if (_myCamera == null || _myCamera.orthographicSize == _lastTestedCameraSize) {
			return _lastTestedCameraRadius;
		}
		_lastTestedCameraSize = _myCamera.orthographicSize;

		float halfHeight = _myCamera.orthographicSize;
		float halfWidth = halfHeight * _myCamera.aspect;

		_lastTestedCameraRadius = Mathf.Sqrt(halfHeight * halfHeight + halfWidth * halfWidth);
		return _lastTestedCameraRadius;
	}

	/// <summary>
	/// A running shake is first completed, jumping it to its end value, then the amplitude tweens
	/// from strength down to zero.
	/// </summary>
	public Tweener ScreenShake(Vector3 strength, float duration, Ease ease = Ease.OutCirc) {
		if (_shake != null && !_shake.IsComplete()) {
			_shake.Complete();
		}

		_screenShaker = strength;
		_shake = DOTween.To(() => _screenShaker, value => _screenShaker = value, Vector3.zero, duration).SetEase(ease);
		return _shake;

	}
	/// <summary>
	/// Ramps from zero up to strength, then resets the amplitude to zero when finished.
	/// </summary>
	public Tweener ScreenShakeIn(Vector3 strength, float duration, Ease ease = Ease.OutCirc) {
		if (_shake != null && !_shake.IsComplete()) {
			_shake.Complete();
		}

		_screenShaker = Vector3.zero;
		_shake = DOTween.To(() => _screenShaker, (value) => _screenShaker = value, strength, duration).SetEase(ease).OnComplete(delegate() { _screenShaker = Vector3.zero;});
		return _shake;

	}

	/// <summary>
	/// Each reference's GetStrength is summed into the shake every frame until the reference is
	/// removed.
	/// </summary>
	public void AddConstantScreenShake(ICameraShake shaker) {
		if (_constantScreenShakerReferences == null) {
			_constantScreenShakerReferences = new List<ICameraShake>(1);
		}
		_constantScreenShakerReferences.Add(shaker);
	}
	public void AddConstantScreenShake(Vector3 strength) {
		_constantScreenShaker += strength;
	}
	public void AddConstantScreenShake(float strengthX, float strengthY) {
		_constantScreenShaker.x += strengthX;
		_constantScreenShaker.y += strengthY;
	}

	public void RemoveConstantScreenShake(ICameraShake shaker) {
		if (_constantScreenShakerReferences == null) {
			return;
		}
		_constantScreenShakerReferences.Remove(shaker);
	}
	/// <summary>
	/// Each axis is clamped at zero, so removing more than was added leaves no negative amplitude.
	/// </summary>
	public void RemoveConstantScreenShake(Vector3 strength) {
		_constantScreenShaker -= strength;
		if (_constantScreenShaker.x < 0f) {
			_constantScreenShaker.x = 0f;
		}

		if (_constantScreenShaker.y < 0f) {
			_constantScreenShaker.y = 0f;
		}

		if (_constantScreenShaker.z < 0f) {
			_constantScreenShaker.z = 0f;
		}
	}
	/// <summary>
	/// Same clamping as above, for x and y only.
	/// </summary>
	public void RemoveConstantScreenShake(float strengthX, float strengthY) {
		_constantScreenShaker.x -= strengthX;
		_constantScreenShaker.y -= strengthY;
		if (_constantScreenShaker.x < 0f) {
			_constantScreenShaker.x = 0f;
		}	
		if (_constantScreenShaker.y < 0f) {
			_constantScreenShaker.y = 0f;
		}
	}

	[ContextMenu("Test the shake")]
	public void ShakeTest() {
		ScreenShake(new Vector3(1f, 1f, 0f), 0.5f);
	}

	/// <summary>
	/// Hands the zoom parameters for the style to the CameraDramaticZoom component and enables it;
	/// does nothing if the object has none.
	/// </summary>
	public void StartDramaticZoom(ScreenFXManager.DramaticZoomStyle style, Transform target)
	{
		if (dramaticZoom == null)
		{
			return;
		}

		dramaticZoom.SetParameters(PersistentSingleton<ScreenFXManager>.instance.GetDramaticZoomParameters(style), target);
		dramaticZoom.enabled = true;
	}
	public void StopDramaticZoom()
	{
		if (dramaticZoom == null)
		{
			return;
		}

		dramaticZoom.enabled = false;
	}

	/// <summary>
	/// Enables the FreeCamera component if present; StopFreeMovement disables it again.
	/// </summary>
	public void StartFreeMovement()
	{
		if (freeCamera == null)
		{
			return;
		}

		freeCamera.enabled = true;
	}
	public void StopFreeMovement()
	{
		if (freeCamera == null)
		{
			return;
		}

		freeCamera.enabled = false;
	}
	#endregion

	CameraDramaticZoom dramaticZoom;
	FreeCamera freeCamera;
	private Camera _myCamera;
}
