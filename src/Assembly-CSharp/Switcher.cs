/*
 * Drives two groups of Switchables together: switchables follow the requested state and
 * invertedSwitchables take the opposite one. Toggle flips every member of both groups, so they
 * stay opposite only if they started opposite. Set(on) behaves like TurnOn or TurnOff.
 */
using System;
using UnityEngine;

[Serializable]
public class Switcher
{
	public Switchable[] switchables;
	public Switchable[] invertedSwitchables;
	
	public void Toggle()
	{
		foreach (var switchable in switchables)
		{
			switchable.Switch();		
		}
		
		foreach (var switchable in invertedSwitchables)
		{
			switchable.Switch();		
		}
	}
	
	public void TurnOn()
	{
		foreach (var switchable in switchables)
		{
			switchable.TurnOn();		
		}

		foreach (var switchable in invertedSwitchables)
		{
			switchable.TurnOff();		
		}
	}
	
	public void TurnOff()
	{
		foreach (var switchable in switchables)
		{
			switchable.TurnOff();		
		}

		foreach (var switchable in invertedSwitchables)
		{
			switchable.TurnOn();		
		}
	}
	
	public void Set(bool on)
	{
		foreach (var switchable in switchables)
		{
			if (on)
			{
				switchable.TurnOn();
			}
			else
			{
				switchable.TurnOff();
			}
		}
		
		
		foreach (var switchable in invertedSwitchables)
		{
			if (on)
			{
				switchable.TurnOff();
			}
			else
			{
				switchable.TurnOn();
			}
		}
	}
}
