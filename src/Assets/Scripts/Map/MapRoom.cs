/*
 * The room's look is driven by its outside owner through three calls. SetExplored shows or hides
 * both graphics, recolours them from bgColor and fgColor and can fade the foreground in.
 * StartCurrentRoomFeedback loops the foreground between fgColor and hightlghtColor until
 * StopCurrentRoomFeedback kills that loop and puts fgColor back. The public colour fields are read
 * at those calls, not at Start, so they must be set before them. HasScene, the name getters and
 * IsExplored only read the serialized settings and _explored.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// A room drawn on the Map: the scenes it covers (its main scene and the others that show as the same room), its name and
// area (translation IDs), and how it looks: hidden until explored, drawn in the map's colours once explored, blinking in
// the highlight colour while the player is in it.
[RequireComponent(typeof(RectTransform))]
public class MapRoom : MonoBehaviour
{
    /// <summary>
    /// One entry of _otherScenes; HasScene compares its scene string with the one asked for.
    /// </summary>
    [Serializable]
    public class SceneArrayElement
    {
        [SceneInfo]
        public string scene;
    }

    [SerializeField, SceneInfo]
    private string _mainScene = string.Empty;
    [SerializeField]
    private SceneArrayElement[] _otherScenes = new SceneArrayElement[0];

    [Header("Names")]
    [SerializeField, TranslationID]
    private string _roomNameID = string.Empty;
    [SerializeField, TranslationID]
    private string _areaNameID = string.Empty;

    [Header("Look")]
    [Tooltip("Rooms that are never explored are not counted nor shown (secret rooms, transitions).")]
    public bool neverExplored;
    [SerializeField]
    private Graphic _foreground;
    [SerializeField]
    private Graphic _background;
    [SerializeField]
    private float _exploredFeedbackTime = 0.5f;
    [SerializeField]
    private float _currentRoomBlinkTime = 0.4f;

    [HideInInspector]
    public Color hightlghtColor = Color.white;
    [HideInInspector]
    public Color fgColor = Color.white;
    [HideInInspector]
    public Color bgColor = Color.black;

    /// <summary>
    /// Starts false, and Start hides the graphics only while it is still false, so a
    /// SetExplored(true) call that lands before Start leaves the room shown.
    /// </summary>
    private bool _explored;
    /// <summary>
    /// Holds only the blink loop; the explored fade is not stored and is stopped by DOKill on the
    /// foreground instead.
    /// </summary>
    private Tweener _currentRoomTween;

    private void Start()
    {
        if (!_explored)
        {
            ShowGraphics(false);
        }
    }

    private void ShowGraphics(bool show)
    {
        if (_foreground != null)
        {
            _foreground.enabled = show;
        }
        if (_background != null)
        {
            _background.enabled = show;
        }
    }

    public string GetMainScene()
    {
        return _mainScene;
    }

    public IEnumerable<SceneArrayElement> GetOtherScenes()
    {
        return _otherScenes;
    }

    /// <summary>
    /// Uses exact string equality, checking the main scene first and then each other scene in
    /// order; the first match returns true.
    /// </summary>
    public bool HasScene(string scene)
    {
        if (scene == _mainScene)
        {
            return true;
        }
        foreach (SceneArrayElement other in _otherScenes)
        {
            if (other.scene == scene)
            {
                return true;
            }
        }
        return false;
    }

    public string GetRoomNameID()
    {
        return _roomNameID;
    }

    public string GetRoomName()
    {
        // An unset ID skips the lookup and gives an empty name.
        return _roomNameID == string.Empty ? string.Empty : Translate.Get(_roomNameID);
    }

    public string GetAreaName()
    {
        return _areaNameID == string.Empty ? string.Empty : Translate.Get(_areaNameID);
    }

    public bool IsExplored()
    {
        return _explored;
    }

    /// <summary>Shows or hides the room; returns whether that changed it. With feedback the room fades in.</summary>
    public bool SetExplored(bool explored, bool feedback)
    {
        // A repeated call with the same state changes nothing and returns false, so it does not
        // restart the fade.
        if (_explored == explored)
        {
            return false;
        }
        _explored = explored;

        ShowGraphics(explored);
        if (_background != null)
        {
            _background.color = bgColor;
        }
        if (_foreground != null)
        {
            // Stops any tween running on the foreground, a blink or an earlier fade, so it cannot
            // overwrite the colour set below.
            _foreground.DOKill();
            if (explored && feedback)
            {
                // Starts fully transparent and fades to fgColor over _exploredFeedbackTime (0.5 s
                // by default); SetUpdate(true) makes the tween ignore Time.timeScale.
                _foreground.color = new Color(fgColor.r, fgColor.g, fgColor.b, 0f);
                _foreground.DOColor(fgColor, _exploredFeedbackTime).SetUpdate(true);
            }
            else
            {
                _foreground.color = fgColor;
            }
        }
        return true;
    }

    public void StartCurrentRoomFeedback()
    {
        // Stopping first keeps two loops from driving the same colour.
        StopCurrentRoomFeedback();
        if (_foreground != null)
        {
            // Starts from fgColor, which the stop call just set; Yoyo with -1 loops goes to
            // hightlghtColor and back forever, each leg _currentRoomBlinkTime long, so with 0.4 s
            // one full blink takes 0.8 s.
            _currentRoomTween = _foreground.DOColor(hightlghtColor, _currentRoomBlinkTime).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        }
    }

    public void StopCurrentRoomFeedback()
    {
        if (_currentRoomTween != null)
        {
            _currentRoomTween.Kill();
            _currentRoomTween = null;
        }
        if (_foreground != null)
        {
            // Resets the colour even when no loop was running.
            _foreground.color = fgColor;
        }
    }
}
