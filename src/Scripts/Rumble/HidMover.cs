/*
 * Holds inspector references for driving rumble from controller input, one object per face button
 * and direction. Style selects between toggling those objects, adjusting the constant changer, or
 * scrolling an instant data list.
 */
using UnityEngine;
using UnityEngine.UI;
using Dandara.Rumble;

public class HidMover : MonoBehaviour
{
	public enum Style
	{
		OnOffSetObjects,
		ChangeTheChanger,
		ScrollList,
	}

	public GameObject onA;
	public GameObject onB;
	public GameObject onY;
	public GameObject onX;
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;

	public RumbleSourceConstantChanger changer;
	public float jumps = 10f;
	public InstantDataList list;

	private float distance;

	public Text debugText;

	public Style whatToDo = Style.OnOffSetObjects;
}
