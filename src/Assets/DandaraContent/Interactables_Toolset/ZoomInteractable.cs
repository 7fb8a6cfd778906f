/*
 * Interactable that fires onInteract, then hands InteractAnimationCallback to the zoom controller
 * so onInteractAnimationEnded is raised from the zoom sequence.
 */
using UnityEngine;

[RequireComponent(typeof(DramaticZoomController))]
public class ZoomInteractable : Interactable
{
    private DramaticZoomController _zoom;

	protected virtual void Awake ()
    {
        _zoom = GetComponent<DramaticZoomController>();
	}
	
    public override void Interact(PlayerController player)
    {
        base.Interact(player);
        _zoom.DoFunctionDuringZoom(InteractAnimationCallback);
    }


}
