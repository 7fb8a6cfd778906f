/*
 * Counts a trigger entry only when the target's Platformer meets the grounded and moving
 * conditions. If the conditions fail on entry, it subscribes to the Platformer's state updates and
 * reports inside once they hold while still inside. An exit reports outside and unsubscribes.
 * Start finds the Platformer under the target and disables this component if none is found.
 */
using UnityEngine;

public class CheckBoundsColliderForPlatformer : CheckBoundsCollider {
	Platformer platformer;
	public Should shouldBeGrounded;
	[Space]
	public Should shouldBeMoving = Should.False;

	bool isInside;

	public enum Should {
		Ignore,
		True,
		False
	}

	public override void Start() {
		base.Start();

		if (Target != null)
			platformer = Target.GetComponentInChildren<Platformer>();

		if (platformer == null) {
			Debug.LogWarningFormat("{0}'s CheckBoundsCollider needs a platformer, but it's target ain't one!", name);
			enabled = false;
		}
	}

	public bool CanCountAsInside(Platformer plat) {
		return CanCount(shouldBeGrounded, plat.IsGrounded()) && CanCount(shouldBeMoving, plat.IsMoving());
	}

	/// <summary>
	/// Ignore accepts any value, True needs the condition to be true, and False needs it to be
	/// false. For example, shouldBeMoving set to False with IsMoving true gives false. Undefined
	/// enum values fall through and return false.
	/// </summary>
	public bool CanCount(Should howToTreat, bool condition) {
		bool shouldBe = true;
		switch (howToTreat) {
			case Should.Ignore:
				return true;
			case Should.True:
				return condition == shouldBe;
			case Should.False:
				return !condition;
		}
		return false;
	}

	public override void OnTriggerEnter2D(Collider2D collision) {
		isInside = true;
		if (CanCountAsInside(platformer))
			base.OnTriggerEnter2D(collision);
		else
			platformer.OnStateUpdated += OnPlatformerChangeState;
	}

	/// <summary>
	/// The handler stays subscribed until exit, so it may report inside again on later state
	/// updates.
	/// </summary>
	void OnPlatformerChangeState() {
		if (isInside && CanCountAsInside(platformer))
			UpdateInBounds(true);
	}

	public override void OnTriggerExit2D(Collider2D collision) {
		base.OnTriggerExit2D(collision);
		isInside = false;
		// Removing a handler that was never added does nothing in C#, so this is harmless when the
		// entry counted at once.
		platformer.OnStateUpdated -= OnPlatformerChangeState;
	}
}
