/*
 * Runs the main-menu-to-game transition. TransitionMainMenuToGame moves the chosen save slot into
 * a container and turns the transition animator on, entering its marked state starts loading the
 * game scene, and GameReadyToBegin turns it off. Start subscribes to the animator's
 * CallEventOutside behaviours by ID, so it must run before the transition begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMenuTransitionManager : PersistentSingleton<GameMenuTransitionManager>
{
	[SerializeField] int _onBehaviourID;
	int _offingExitBehaviourID = 5;

	[SerializeField] Animator _mainMenuToGame;
	[SerializeField] Transform _selectedSlotContainer;
	[SceneInfo] public string gameScene;
	public float minTimeToKeepSaveWarningOn = 10;


	private void Start()
	{
		CallEventOutside[] callEvents = _mainMenuToGame.GetBehaviours<CallEventOutside>();
		Debug.Log("GAMEMENUTRANS: START");
		foreach (CallEventOutside e in callEvents)
		{
			Debug.Log("GAMEMENUTRANS: Behaviour list");
			if (e.eventID == _onBehaviourID)
			{
				e.AddEventListener(MainMenuToGameIsOnCallback);
				Debug.Log("GAMEMENUTRANS: Behaviour ON");
			}
			else if (e.eventID == _offingExitBehaviourID)
			{
				e.AddEventListener(MainMenuToGameOffingEndedCallback);
				Debug.Log("GAMEMENUTRANS: Behaviour OFFingEXIT");
			}
		}
	}

	//Parent the save file to the animator and order it to go
	[Button]
	public void TransitionMainMenuToGame(GameObject selectedSlotObject)
	{
		// Clears any slot left from a previous transition before parenting the new one.
		foreach(Transform child in _selectedSlotContainer)
		{
			Destroy(child.gameObject);
		}
		selectedSlotObject.transform.SetParent(_selectedSlotContainer);
		_mainMenuToGame.gameObject.SetActive(true);
		_mainMenuToGame.SetBool("On", true);
	}

	//Callback from start game button
	[Button]
	public void GameReadyToBegin()
	{
		//This will trigger max speed transition for the screen
		_mainMenuToGame.SetBool("On", false);
	}
		
	/// <summary>
	/// Only the Enter event starts the load; other state events on that behaviour are ignored.
	/// </summary>
	private void MainMenuToGameIsOnCallback(AnimatorStateEvent e)
	{
		if (e == AnimatorStateEvent.Enter)
			StartCoroutine(LoadGameSceneAsync());
	}

	/// <summary>
	/// Hides the whole animator object, so TransitionMainMenuToGame must reactivate it before the
	/// next run.
	/// </summary>
	private void MainMenuToGameOffingEndedCallback(AnimatorStateEvent e)
	{
		//Screen is black, turns off animator
		_mainMenuToGame.gameObject.SetActive(false);
	}

	IEnumerator LoadGameSceneAsync()
	{
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(gameScene, LoadSceneMode.Single);

		// Wait until the asynchronous scene fully loads
		while (!asyncLoad.isDone)
		{
			Debug.Log("Loading: " + asyncLoad.progress);
			yield return null;
		}
	}

}
