/*
 * Feeds a Rewired custom controller with a two-axis aim value computed from the mouse position
 * relative to a tagged scene object. Start resolves the player and the tagged controller, then
 * hooks Rewired's input-source update and scene loading. On every input update the aim vector is
 * recomputed and written to axes 0 and 1. Each scene load finds the tagged aim center again, or
 * clears it when no object carries that tag.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PointAndClickController : MonoBehaviour {

    public int playerID;
    public string customControllerTag;
    private Player _player;
    private CustomController _controller;


    public string axisAimCenterTag = "Player";
    public float minAimWorldDistance = 2f;
    public float maxAimWorldDistance = 5f;

    private Transform _axisCenterTransform;

    private Canvas _canvas;

    private void Start() {
        _canvas = GetComponentInParent<Canvas>();
        _player = ReInput.players.GetPlayer(playerID);
        _controller = _player.controllers.GetControllerWithTag<CustomController>(customControllerTag);
        ReInput.InputSourceUpdateEvent += this.OnInputSourceUpdate;
        SceneManager.sceneLoaded += OnSceneLoaded;
        // The active scene is already loaded before the subscription, so the aim center is looked
        // up once by hand.
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    private void OnDestroy() {
        ReInput.InputSourceUpdateEvent -= this.OnInputSourceUpdate;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1) {
        var go = GameObject.FindGameObjectWithTag(axisAimCenterTag);
        if(go != null) {
            _axisCenterTransform = go.transform;
        } else {
            _axisCenterTransform = null;
        }
    }

    /// <summary>
    /// The z offset is dropped by the Vector2 cast. The length is remapped from the range between
    /// the min and max distances to 0..1; with the defaults, a 3.5-unit offset gives 0.5, offsets
    /// of 2 or less give zero, and offsets of 5 or more give full length. Without an aim center the
    /// result is zero.
    /// </summary>
    private Vector2 GetAxisValue() {
        if(_axisCenterTransform != null) {
            var vector = (Vector2) (Camera.main.ScreenToWorldPoint(ReInput.controllers.Mouse.screenPosition) - _axisCenterTransform.position);
            float distance = Mathf.Clamp01(Mathf.InverseLerp(minAimWorldDistance, maxAimWorldDistance, vector.magnitude));
            return vector.normalized * distance;
        }
        return Vector2.zero;

    }
    private void OnInputSourceUpdate() {
        var value = GetAxisValue();
        _controller.SetAxisValueById(0, value.x);
        _controller.SetAxisValueById(1, value.y);
    }
}
