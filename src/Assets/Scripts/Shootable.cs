/*
 * Base for anything a gun fires. Shoot raises OnShoot. Die raises OnDie, then either deactivates
 * the object for reuse and raises OnFinish, or destroys it.
 */
using UnityEngine;

public abstract class Shootable : MonoBehaviour, IShootable, IReusable {

	public bool reusable = true;

	public delegate void DelProjectileEvent ();
	public event DelProjectileEvent OnDie;
	/// <summary>
	/// A subclass that overrides this event must raise it itself, because the Shoot here raises
	/// only this class's own backing event.
	/// </summary>
	public virtual event DelProjectileEvent OnShoot;

	public event IReusableEvent OnFinish;

	public virtual void Shoot (Gun gun, float directionOffset = 0f, float addSpeed = 0f) {
		if (OnShoot != null)
			OnShoot();
	}

	public virtual void Die () {
		if (OnDie != null) {
			OnDie ();
		}
		if (reusable) {
			Stop();
		} else {
			Destroy (this.gameObject);
		}
	}

	#region IReusable
	public void Play () {
		gameObject.SetActive (true);
	}

	public void Stop () {
		gameObject.SetActive (false);

		// Projectile is finished being played? Tell the weapon
		if (OnFinish != null)
			OnFinish ();
	}

	public bool IsPlaying () {
		return gameObject.activeSelf;
	}

	Transform IReusable.transform {
		get {
			return base.transform;
		}
	}

	public virtual void MakeItReusable () {

	}
	#endregion
}
