/*
 * Switches an object between grayed and normal state through one flag.
 */
using UnityEngine;

public interface IGreyable
{
	void SetGrayed(bool grayed);
}
