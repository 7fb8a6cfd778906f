using UnityEngine;

public interface IPausable
{
	/// <summary>
	/// Pause this gameplay object handling
	/// collider management and animation
	/// This object shouldn't destroy itself while paused.
	/// </summary>
	void Pause();

	/// <summary>
	/// Resume this gameplay object
	/// </summary>
	void Resume();
}
