/*
 * Pushes its camera options onto the camera's stack when a player collider enters and pops them
 * when that same collider leaves. When selected in the editor, it draws the limits box, wire
 * frames for the largest views the limits allow at 3:2 and 16:9, and a line for the initial
 * orientation.
 */
using UnityEngine;

public class CameraChangerTrigger_old : MonoBehaviour {
    public CameraMovement_old.CameraOptions optToStack;

    /// <summary>
    /// The narrowest and widest width-to-height ratios the gizmos preview.
    /// </summary>
    private float minWidthCameraProportion = 3.0f/2.0f;
    private float maxWidthCameraProportion = 16.0f/9.0f;

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0.5f, 1, 0.5f, 0.35f);
        Gizmos.DrawCube(optToStack.cameraLimits.center, optToStack.cameraLimits.size);


        Gizmos.color = Color.gray;
        float wantedHeight;
        if (optToStack.initialPositionAndOrientation != null)
            wantedHeight = optToStack.CheckMaxSize(optToStack.cameraLimits, minWidthCameraProportion, optToStack.initialPositionAndOrientation.rotation) * 2;
        else
            wantedHeight = optToStack.CheckMaxSize(optToStack.cameraLimits, minWidthCameraProportion) * 2;
        // The height is doubled from CheckMaxSize and the width is the height times the ratio; for
        // example, height 10 at 3:2 gives width 15.
        Rect cameraLimits = new Rect(0, 0,
            minWidthCameraProportion * wantedHeight, wantedHeight);
        cameraLimits.center = (Vector2)transform.position;
        Gizmos.DrawWireCube(cameraLimits.center, cameraLimits.size);

        if (optToStack.initialPositionAndOrientation != null)
            wantedHeight = optToStack.CheckMaxSize(optToStack.cameraLimits, maxWidthCameraProportion, optToStack.initialPositionAndOrientation.rotation) * 2;
        else
            wantedHeight = optToStack.CheckMaxSize(optToStack.cameraLimits, maxWidthCameraProportion) * 2;
        cameraLimits.width = maxWidthCameraProportion * wantedHeight;
        cameraLimits.center = (Vector2)transform.position;
        Gizmos.DrawWireCube(cameraLimits.center, cameraLimits.size);

        
        // An up vector of length 10, rotated by the initial orientation when one is set.
        Vector2 initialRight = Vector2.up * 10;
        if (optToStack.initialPositionAndOrientation != null)
        {
            initialRight = optToStack.initialPositionAndOrientation.rotation * initialRight;
        }
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3)initialRight);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }

    /// <summary>
    /// Remembers the player collider that stacked the options, so a repeat enter from it is ignored
    /// and only its exit unstacks them.
    /// </summary>
    Collider2D inside;
    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.GetComponentInParent<PlayerController>() == null || inside == collision)
            return;
        inside = collision;
        // Unity's bool conversion checks that the camera instance exists and has not been
        // destroyed.
        if (CameraMovement_old.instance)
        {
            CameraMovement_old.instance.StackNewOptions(optToStack);
           
        }
    }
    

    public void OnTriggerExit2D(Collider2D collision) {
        if (collision.GetComponentInParent<PlayerController>() == null)
            return;
        if (inside == collision) {
            if (CameraMovement_old.instance)
            {
                CameraMovement_old.instance.UnstackOptions(optToStack);
            }
            inside = null;
        }
    }

    
}
