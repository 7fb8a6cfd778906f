/*
 * Objects receive one of four selection states through ChangeState.
 */
using UnityEngine;

public enum SpreadSelectionState
{
	Normal,
	Highlighted,
	Pressed,
	Disabled
}

public interface ISpreaded
{
   
	void ChangeState(SpreadSelectionState state);
}
