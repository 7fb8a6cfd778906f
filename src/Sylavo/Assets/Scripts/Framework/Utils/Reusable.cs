/*
 * Implements IReusable through the GameObject's own active flag. Play activates it, Stop
 * deactivates it and then raises OnFinish, and MakeItReusable resets the assigned HealthContainer.
 */
using UnityEngine;

public class Reusable : MonoBehaviour, IReusable
{
	public HealthContainer healthToReviveWhenReusable;
	void Reset()
	{
		healthToReviveWhenReusable = GetComponentInChildren<HealthContainer>();
	}

	public bool IsPlaying()
	{
		// activeSelf ignores parents, so an object hidden only by an inactive parent still reports
		// playing.
		return gameObject.activeSelf;
	}
	public void MakeItReusable()
	{
		healthToReviveWhenReusable.ResetState();
	}

	public void Play()
	{
		gameObject.SetActive(true);
	}

	public void Stop()
	{
		gameObject.SetActive(false);
		if(OnFinish != null)
		{
			OnFinish();
		}
	}
	public event IReusableEvent OnFinish;
	Transform IReusable.transform => transform;
}
