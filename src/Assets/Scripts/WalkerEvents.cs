/*
 * Turns the sibling Walker's state updates into inspector events: onStop on STOP, and onFall on
 * FALL while not grounded.
 */
using UnityEngine;
using UnityEngine.Events;
using static Platformer;

[RequireComponent(typeof(Walker))]
public class WalkerEvents : MonoBehaviour
{
	private Walker control;

	public UnityEvent onStop;
	public UnityEvent onFall;

	private void Awake()
	{
		control = GetComponent<Walker>();
	}

	private void OnEnable()
	{
		control.OnStateUpdated += OnStateUpdated;
	}
	private void OnDisable()
	{
		control.OnStateUpdated -= OnStateUpdated;
	}

	private void OnStateUpdated()
	{
		switch (control.movingState)
		{
			case Walker.Movement.STOP:
				onStop.Invoke();
				break;

			case Walker.Movement.LEFT:
				break;

			case Walker.Movement.RIGHT:
				break;

			case Walker.Movement.FALL:
				// The ground check runs when the update fires, so a FALL state reported while
				// grounded raises nothing.
				if(!control.IsGrounded()) onFall.Invoke();
				break;
		}
	}
}
