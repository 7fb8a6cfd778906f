/*
 * Checks presses of scene objects against a fixed sequence and toggles the shared cheat flag once
 * the whole sequence is entered. Any wrong press resets progress and turns cheat mode off.
 */
using UnityEngine;

namespace Dandara.Cheat
{
	public class CheatModeActivator : MonoBehaviour {
		public GameObject[] orderOfButtonsToPress;

		[ReadOnly]
		[SerializeField]
		private int indexOfOrder;

		private void OnEnable()
		{
			indexOfOrder = 0;
		}

		public void Press(GameObject obj)
		{
			Debug.Log("Hello!");
			if (obj == orderOfButtonsToPress[indexOfOrder])
			{
				// The modulo wraps the index back to 0 after the last entry, and that wrap is how
				// completion is detected below. With three entries, the third correct press gives
				// (2+1)%3 = 0.
				indexOfOrder = (indexOfOrder + 1) % orderOfButtonsToPress.Length;
				PositiveFeedback();

				if (indexOfOrder == 0)
				{
					Unlock();
					Debug.Log("Unlocked!");
				}
			}
			else
			{
				Debug.Log("Locked!");
				indexOfOrder = 0;
				NegativeFeedback();

				CheatMode.IsInCheatMode = false;
			}
		}

		private void Unlock()
		{
			// Completing the sequence toggles rather than sets, so entering it again while cheat
			// mode is on turns it off.
			CheatMode.IsInCheatMode = !CheatMode.IsInCheatMode;
			indexOfOrder = 0;
		}

		private void PositiveFeedback()
		{

		}

		private void NegativeFeedback()
		{

		}
	}
}
