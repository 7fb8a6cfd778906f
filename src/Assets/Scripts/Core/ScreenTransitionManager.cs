/*
 * Routes a scene change to one of four serialized Transition objects by style, passing the scene
 * name and optional callbacks through to its IN method. BlackScreenHappened rebroadcasts a
 * black-screen moment to the static OnTransitionBlackScreen subscribers.
 */
using UnityEngine;

public class ScreenTransitionManager : PersistentSingleton<ScreenTransitionManager>
{
	public enum TransitionStyle
	{
		Door,
		Dead,
		GameOver,
		Sleep
	}
	
	public delegate void DelTransition(string newSceneName);
	/// <summary>
	/// Static, so listeners can subscribe without a reference to the instance; it is invoked only
	/// through BlackScreenHappened.
	/// </summary>
	public static event DelTransition OnTransitionBlackScreen;


	[SerializeField] Transition _gameOverTransition;
	[SerializeField] Transition _doorTransition;
	[SerializeField] Transition _deadTransition;
	[SerializeField] Transition _sleepTransition;

	public void Transition(string sceneToLoad, TransitionStyle style, Transition.DelTransitionEvent onBlackScreen = null, Transition.DelTransitionEvent onEndCallback = null )
	{


		switch(style)
		{
		case TransitionStyle.Door:
			_doorTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
			break;
		case TransitionStyle.GameOver:
			_gameOverTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
			break;
		case TransitionStyle.Dead:
			_deadTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
			break;
		case TransitionStyle.Sleep:
			_sleepTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
			break;
		default:
			break;
		}
	}

	public void BlackScreenHappened(string scene)
	{
		if (OnTransitionBlackScreen != null)
			OnTransitionBlackScreen(scene);
	}

}
