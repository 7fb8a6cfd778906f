/*
 * Times out an object from the moment it is enabled or Initiate is called. It waits
 * absoluteTimeToFlicker, starts the flicker, then waits the remaining time up to
 * absoluteTimeToDie, and finally deactivates or destroys the object. With the defaults, flicker
 * starts at 3 s and the object ends at 6 s.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( FlickerColor ) )]
public class FlickerTimeout : MonoBehaviour {
	public bool initiateOnEnable = true;
    public bool onlyDeactivate;

    public float absoluteTimeToFlicker = 3f;
	public float absoluteTimeToDie = 6f;

	private FlickerColor flicker;

    public void Awake() {
        flicker = GetComponent<FlickerColor>();
    }

    public void OnEnable() {
        if( initiateOnEnable ) {
            Initiate();
        }
    }

    /// <summary>
    /// Each call starts another independent timer.
    /// </summary>
    public void Initiate() {
        StartCoroutine( Timer() );
    }

	IEnumerator Timer() {
        if( absoluteTimeToFlicker > 0 ) {
		    yield return new WaitForSeconds( absoluteTimeToFlicker );
        } 

		flicker.StartFlicking();

        // When absoluteTimeToDie is no later than absoluteTimeToFlicker, the object ends in the
        // same frame the flicker starts.
        if( absoluteTimeToDie - absoluteTimeToFlicker > 0 ) {
		    yield return new WaitForSeconds( absoluteTimeToDie - absoluteTimeToFlicker );
        }

        if( onlyDeactivate ) {
            gameObject.SetActive( false );
        } else {
		    Destroy( gameObject );
        }
	}
}
