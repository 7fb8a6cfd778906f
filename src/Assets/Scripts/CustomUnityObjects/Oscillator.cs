/*
 * Moves a target along independent horizontal and vertical sine waves around its start position.
 * Awake picks the target, either a Rigidbody2D or a Transform, and binds posFunc to the matching
 * mover. Start records the start position. Update advances time by timeFactor and passes the
 * offset to posFunc. The static ChangeGlobal methods raise events that reach only instances with
 * addToGlobalOscillators set, and only while they are enabled.
 */
using UnityEngine;

public class Oscillator : MonoBehaviour {

	private delegate void DelPositionChange(Vector2 pos);

	public Rigidbody2D toOscillateRBLeaveNullForSelf;
	public Transform toOscillateLeaveNullForSelf;

	public float verticalFrequency;
	public float verticalAmplitude;

	public float horizontalFrequency;
	public float horizontalAmplitude;

	public float timeFactor = 1;
	public float time;

	public delegate void DelChangeOscillators(float frequency, float amplitude);
	public delegate void DelChangeOsciallatorTime(float time);
	public static event DelChangeOscillators OnChangeGlobalVertical;
	public static event DelChangeOscillators OnChangeGlobalHorizontal;
	public static event DelChangeOsciallatorTime OnChangeGlobalTimeFactor;
	public bool addToGlobalOscillators;

	DelPositionChange posFunc;
	Vector2 startPosition;

	public void OnDrawGizmosSelected()
	{
		Vector3 diff = Vector3.zero;
		// Previews the offset at the current time, e.g. time 0.25, frequency 1, amplitude 2 gives
		// sin(π/2)·2 = 2.
		diff.y = verticalAmplitude * Mathf.Sin(time * verticalFrequency * Mathf.PI * 2);
		diff.x = horizontalAmplitude * Mathf.Sin(time * horizontalFrequency * Mathf.PI * 2);
		// The self transform is borrowed only for drawing, and the null is restored at the end so
		// the serialized field stays empty.
		bool wasNull = toOscillateLeaveNullForSelf == null;
		if (toOscillateLeaveNullForSelf == null)
      {
			toOscillateLeaveNullForSelf = this.transform;
      }
		Transform parent = toOscillateLeaveNullForSelf.parent;
		if (toOscillateLeaveNullForSelf == null) {
			toOscillateLeaveNullForSelf = this.transform;
		}

		// With a parent, offsets are added to the local position and converted through
		// TransformPoint, matching UpdateTransform, which moves in parent space.
		if (parent != null)
		{
			Gizmos.DrawSphere(parent.TransformPoint(toOscillateLeaveNullForSelf.localPosition + diff), 0.2f);
	
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, parent.TransformPoint(toOscillateLeaveNullForSelf.localPosition +  Vector3.right * horizontalAmplitude));
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, parent.TransformPoint(toOscillateLeaveNullForSelf.localPosition + Vector3.left * horizontalAmplitude));

			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, parent.TransformPoint(toOscillateLeaveNullForSelf.localPosition + Vector3.up * verticalAmplitude));
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, parent.TransformPoint(toOscillateLeaveNullForSelf.localPosition + Vector3.down * verticalAmplitude));
		}
        else
        {
			Gizmos.DrawSphere(toOscillateLeaveNullForSelf.position + diff, 0.2f);
		
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, toOscillateLeaveNullForSelf.position +  Vector3.right * horizontalAmplitude);
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, toOscillateLeaveNullForSelf.position + Vector3.left * horizontalAmplitude);

			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, toOscillateLeaveNullForSelf.position + Vector3.up * verticalAmplitude);
			Gizmos.DrawLine(toOscillateLeaveNullForSelf.position, toOscillateLeaveNullForSelf.position + Vector3.down * verticalAmplitude);
		}
		if (wasNull)
			toOscillateLeaveNullForSelf = null;
	}
    private void Awake()
    {
		// if you don't assign any transform, get the rigidbody in parents, if there isn't, get the transform
		if (toOscillateRBLeaveNullForSelf == null && toOscillateLeaveNullForSelf == null)
			toOscillateRBLeaveNullForSelf = GetComponentInParent<Rigidbody2D>();
		// Reached with both still null only when no Rigidbody2D exists on this object or its
		// parents.
		if (toOscillateRBLeaveNullForSelf == null && toOscillateLeaveNullForSelf == null)
			toOscillateLeaveNullForSelf = this.transform;

		// If both a rigidbody and a transform are assigned, the rigidbody wins.
		if (toOscillateRBLeaveNullForSelf != null)
		{
			posFunc = UpdateRigidbody;
		}
		else
		{
			posFunc = UpdateTransform;
		}
	}

	// Use this for initialization
	void Start () {
        if (toOscillateRBLeaveNullForSelf != null)
        {
			// The rigidbody path stores a world position and the transform path stores a local
			// one, so the offset applies in world space or parent space respectively.
			startPosition = toOscillateRBLeaveNullForSelf.position;
		}
        else
        {
			startPosition = toOscillateLeaveNullForSelf.localPosition;
        }
	}
	void OnEnable()
	{
		if (addToGlobalOscillators)
		{
			Oscillator.OnChangeGlobalHorizontal += ChangeHorizontal;
			Oscillator.OnChangeGlobalVertical += ChangeVertical;
			Oscillator.OnChangeGlobalTimeFactor += ChangeTimeFactor;
		}
	}
	void OnDisable()
	{
		if (addToGlobalOscillators)
		{
			Oscillator.OnChangeGlobalHorizontal -= ChangeHorizontal;
			Oscillator.OnChangeGlobalVertical -= ChangeVertical;
			Oscillator.OnChangeGlobalTimeFactor -= ChangeTimeFactor;
		}
	}

	public void ChangeTimeFactor(float time)
	{
		timeFactor = time;
	}

	public void ChangeVertical(float frequency, float amplitude)
	{
		verticalFrequency = frequency;
		verticalAmplitude = amplitude;
	}
	public void ChangeHorizontal(float frequency, float amplitude)
	{
		horizontalFrequency = frequency;
		horizontalAmplitude = amplitude;
	}

	public static void ChangeGlobalTimeFactor(float timeFactor)
	{
		// The null check avoids invoking an event that has no subscribers.
		if (OnChangeGlobalTimeFactor != null)
			OnChangeGlobalTimeFactor(timeFactor);
	}

	public static void ChangeGlobalHorizontal(float frequency, float amplitude)
	{
		if (OnChangeGlobalHorizontal != null)
			OnChangeGlobalHorizontal(frequency, amplitude);
	}

	public static void ChangeGlobalVertical(float frequency, float amplitude)
	{
		if (OnChangeGlobalVertical != null)
			OnChangeGlobalVertical(frequency, amplitude);
	}


	// Update is called once per frame
	void Update () {
		// A timeFactor of 0 freezes the motion, and a negative value runs it backwards.
		time += Time.deltaTime * timeFactor;

		Vector2 diff = Vector3.zero;
		// A zero frequency keeps that axis at its start position.
		if (verticalFrequency != 0)
			diff.y = verticalAmplitude * Mathf.Sin(time * verticalFrequency * Mathf.PI * 2);
		if (horizontalFrequency != 0)
			diff.x = horizontalAmplitude * Mathf.Sin(time * horizontalFrequency * Mathf.PI * 2);

		posFunc(diff);
	}

	void UpdateTransform(Vector2 pos)
	{
		toOscillateLeaveNullForSelf.localPosition = startPosition + pos;
	}
	void UpdateRigidbody(Vector2 pos)
    {
		// MovePosition moves the body through physics rather than setting the transform directly.
		toOscillateRBLeaveNullForSelf.MovePosition(startPosition + pos);
    }
}
