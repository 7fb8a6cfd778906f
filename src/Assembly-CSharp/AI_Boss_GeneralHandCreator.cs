/*
 * Each enable spawns one hand copy at this object's position and rotation, turns off
 * switchableToFinish if it is set, and then disables itself.
 */
using UnityEngine;

public class AI_Boss_GeneralHandCreator : AI_SingleMove
{
	public AI_Boss_GeneralHand toInstantiate;
	public Switchable switchableToFinish;
	
	
	public void OnEnable()
	{
		AI_Boss_GeneralHand instance = (AI_Boss_GeneralHand)Instantiate(toInstantiate);
		instance.transform.position = transform.position;
	    instance.transform.rotation = transform.rotation;
		if (switchableToFinish != null)
		{
			switchableToFinish.TurnOff();
		}
		enabled = false;
	}
}
