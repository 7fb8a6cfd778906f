using UnityEngine;

namespace Dandara.Rumble
{
	/// <summary>
	/// A list asset of instant rumbles for the HID debug tools (HidMover.list); the tools read nothing from it yet.
	/// </summary>
	public class InstantDataList : ScriptableObject
	{
	}
}
