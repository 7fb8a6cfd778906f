/*
 * Turns each repeater shot into amountOfProjectiles shots fanned evenly across angleOpening, each
 * with a random extra speed between randomAddSpeedMin and randomAddSpeedMax.
 */
using UnityEngine;

public class ShotgunRepeaterStyle : RepeaterStyle {

	public float randomAddSpeedMin;
	public float randomAddSpeedMax;
	public float angleOpening = 15;
	[Tooltip("If 1, will shoot as a normal RepeaterStyle")] public int amountOfProjectiles = 1;

	protected override void Shoot(Gun origin) {
		if(amountOfProjectiles <= 1) {
			base.Shoot(origin);
		}
		else {
			float angle = -angleOpening * .5f;
			// For example, an opening of 15 with 4 projectiles gives a step of 5 and angles of
			// -7.5, -2.5, 2.5 and 7.5.
			float delta = angleOpening / (amountOfProjectiles-1);
			for (int i = 0; i < amountOfProjectiles; i++) {
				origin.Shoot(projectilePrefab, angle, Random.Range(randomAddSpeedMin, randomAddSpeedMax));
				Debug.Log("Hello" + angle);
				angle += delta;
			}
		}
	}
}
