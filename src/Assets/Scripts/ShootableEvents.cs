/*
 * Forwards a sibling Shootable's die and shoot events to inspector UnityEvents and optional
 * sounds. It subscribes only while enabled, and the reference from Awake is already set before
 * OnEnable subscribes.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent (typeof(Shootable))]
public class ShootableEvents : MonoBehaviour {

	public UnityEvent OnDie, OnShoot;

	Shootable shoot;
	[System.Serializable]
	public class Sounds {
		public SoundEffect onShoot;
		public SoundEffect onDie;
	}
	public Sounds sounds;

	void Awake () {
		shoot = GetComponent<Shootable>();
	}

	void OnEnable () {
		shoot.OnDie += OnShootableDie;
		shoot.OnShoot += OnShootableShoot;
	}

	void OnDisable () {
		shoot.OnDie -= OnShootableDie;
		shoot.OnShoot -= OnShootableShoot;
	}

	void OnShootableDie () {
		OnDie.Invoke();

		if (sounds != null && sounds.onDie != null) {
			sounds.onDie.PlaySound (transform);
		}
	}

	void OnShootableShoot () {
		OnShoot.Invoke();

		if (sounds != null && sounds.onShoot != null) {
			sounds.onShoot.PlaySound (transform);
		}
	}
}
