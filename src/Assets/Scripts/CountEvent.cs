/*
 * Fires the base event after any N ticks, or after ticks from a list of transforms in exact order,
 * then counts again from zero.
 */
using UnityEngine;

public class CountEvent : GeneralUnityEvent {
	public int amountOfTicks = 1;
	public Transform[] orderOfTicks;
	private int ticksGiven;

	public void Tick(Transform who) {
		bool checkedOut;
		if(IsGonnaCheckOrder()) {
			checkedOut = CheckOrderOfTicks(who);
		} else {
			checkedOut = CheckAmountOfTicks();
		}

		if(checkedOut) {
			InvokeEvent();
			ResetTickStatus();
		}
	}

	public void ResetTickStatus() {
		ticksGiven = 0;
	}

	bool IsGonnaCheckOrder() {
		return orderOfTicks != null && orderOfTicks.Length > 0;
	}

	bool CheckOrderOfTicks(Transform who) {
		if(ticksGiven >= orderOfTicks.Length) {
			return true;
		}

		if(orderOfTicks[ticksGiven] == who) {
			ticksGiven++;
		} else {
			// A wrong transform resets progress and is not counted itself. With order A, B, the
			// ticks A, A, B never fire.
			ResetTickStatus();
		}
		return ticksGiven >= orderOfTicks.Length;
	}

	bool CheckAmountOfTicks() {
		ticksGiven++;
		return ticksGiven >= amountOfTicks;
	}
}
