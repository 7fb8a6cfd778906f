/*
 * Wraps a callback in a camera zoom. It starts a dramatic zoom on a target, can hide and lock the
 * player, enables an object, runs the callback after one delay, then reverses all of that after a
 * second delay. A flag picks whether timing runs through DOTween delayed calls or a coroutine.
 * When the two delays add up to zero or less, the callback runs at once with no zoom.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class DramaticZoomController : MonoBehaviour
{
    /// <summary>
    /// The same key goes to Lock and Unlock, so UndoZoom releases only the lock that DoZoom took.
    /// </summary>
    private const string lockID = "DramaticZoomController";

    [Header("Zoom")]
    public Transform zoomInto;
    public ScreenFXManager.DramaticZoomStyle zoomStyle;
    public bool vanishPlayer;
    public Enabler whileZooming;
    public SoundEffect sfx_onZoom;

    [Header("If called function from elsewhere")]
    public bool useDelayedCalls;
    public float timeAfterZoom;
    public float timeAfterExecutingFunction;
    public bool lockPlayer = true;

    public bool HasZoomToDo()
    {
        // For example, 0.5 and 0 sum to 0.5, so the zoom runs, while 0 and 0 skip the zoom.
        return timeAfterZoom + timeAfterExecutingFunction > 0f;
    }

    public void DoFunctionDuringZoom(TweenCallback whatToDo)
    {
        if (HasZoomToDo())
        {
            if (useDelayedCalls)
            {
                ZoomFunctionDelayedCall(whatToDo);
            }
            else
            {
                StartCoroutine(ZoomFunctionRoutine(whatToDo));
            }
        }
        else
        {
            whatToDo();
        }
    }

    protected virtual void ZoomFunctionDelayedCall(TweenCallback whatToDo)
    {
        DoZoom();

        // Both calls are scheduled from the same moment, so the undo delay is the sum: 1 and 2
        // undo three seconds after DoZoom.
        DOVirtual.DelayedCall(timeAfterZoom, whatToDo);
        DOVirtual.DelayedCall(timeAfterZoom + timeAfterExecutingFunction, UndoZoom);
    }

    protected virtual IEnumerator ZoomFunctionRoutine(TweenCallback whatToDo)
    {
        DoZoom();
        yield return new WaitForSeconds(timeAfterZoom);
        // In the coroutine path, a null callback skips only the function; the zoom still runs and
        // is undone.
        if (whatToDo != null)
            whatToDo();
        yield return new WaitForSeconds(timeAfterExecutingFunction);
        UndoZoom();
    }



    public void DoZoom()
    {
        Debug.Log("Doing zoom " + name);
        sfx_onZoom.PlaySound(transform);
        CameraMovement.instance.StartDramaticZoom(zoomStyle, zoomInto);
        PlayerController player = null;
        // Without a GameManager the player stays null, so the vanish and lock steps are skipped
        // but the camera and enabler still change.
        if (PersistentSingleton<GameManager>.instance)
        {
            player = PersistentSingleton<GameManager>.instance.GetPlayer();
        }
        if (player != null)
        {
            if (vanishPlayer)
            {
                player.spriteVanish.Vanish();
            }
            if (lockPlayer)
            {
                player.Lock(lockID, true, true);
            }
        }
        whileZooming.SetEnabled(true);
    }

    public void UndoZoom()
    {
        Debug.Log("undoing zoom " + name);
        CameraMovement.instance.StopDramaticZoom();
        PlayerController player = null;
        if (PersistentSingleton<GameManager>.instance)
        {
            player = PersistentSingleton<GameManager>.instance.GetPlayer();
        }
        if (player != null)
        {
            // This uses the same flags as DoZoom, which must keep their values between the two
            // calls for the undo to match.
            if (vanishPlayer)
            {
                player.spriteVanish.Reappear();
            }
            if (lockPlayer)
            {
                player.Unlock(lockID);
            }
        }
        whileZooming.SetEnabled(false);
    }
}
