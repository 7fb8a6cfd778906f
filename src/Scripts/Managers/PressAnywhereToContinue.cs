/*
 * Loads the scene at sceneIndexToGo, either on Start or as soon as any Rewired controller button
 * is pressed.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class PressAnywhereToContinue : MonoBehaviour
{
  /// <summary>
  /// Set before loading so Update stops polling and the scene load isn't requested again while it
  /// is pending.
  /// </summary>
  private bool _going;
  public bool goOnStart;
  public int sceneIndexToGo = 1;

  private void Start()
  {
    if (goOnStart)
      GoToNextScreen();
  }

  public void GoToNextScreen()
  {
    _going = true;
    SceneManager.LoadScene(sceneIndexToGo);
  }

  public void Update()
  {
    if (_going)
      return;

    if (ReInput.controllers.GetAnyButton())
      GoToNextScreen();

  }
}
