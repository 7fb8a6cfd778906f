/*
 * Requests a pooled copy of the vfx prefab for this transform when enabled and stops it when
 * disabled. Each flag turns off one half, and both methods can be called directly.
 */
using UnityEngine;

public class VFXPoolFollower : MonoBehaviour
{
	public GameObject vfx;
	public  IReusable  instance;
	public bool startVFXOnEnable = true;
	public bool stopVFXOnDisable = true;
	public void StopVFX()
	{
		if(instance!=null && !instance.Equals(null))
		{
			instance.Stop();
		}
	}

	public void StartVFX()
	{
		instance = PersistentSingleton<ObjectPoolingManager>.instance.GetFromPool(vfx, transform, true);
	}

	void OnEnable()
	{
		if(startVFXOnEnable)
		{
			StartVFX();
		}
	}

	void OnDisable()
	{
		if(stopVFXOnDisable)
		{
			StopVFX();
		}
	}
}
