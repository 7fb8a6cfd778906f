/*
 * Reusable objects play, stop, report playing, and raise OnFinish to listeners.
 */
using UnityEngine;

public delegate void IReusableEvent();

public interface IReusable
{
	void Play();

	void Stop();

	bool IsPlaying();

	void MakeItReusable();

	event IReusableEvent OnFinish;

    Transform transform { get; }
}
