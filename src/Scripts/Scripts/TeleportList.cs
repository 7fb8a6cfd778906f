/*
 * Fills a vertical snap scroller with one teleport page per available point. On Sleep, it moves to
 * the current page's scene and closes the camp menu. Start builds the scroller once, and
 * re-enabling rebuilds it only when the point count has changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TeleportList : MonoBehaviour {
    VerticalScrollSnap currentVerticalScrollSnap;

    public VerticalScrollSnap verticalScrollPrefab;
    public TeleportPage teleportPagePrefab;

    public Transform container;
    public Transform verticalScrollSnapParent;

    /// <summary>
    /// Keeps OnEnable from building a second list before Start has built the first.
    /// </summary>
    bool alreadyStarted;

    void Start() {
        UpdateTeleportContent();

        alreadyStarted = true;
    }

    private void OnEnable() {
        if( alreadyStarted ) {
            UpdateTeleportContent();
        }
    }

    public void UpdateTeleportContent() {
        if( currentVerticalScrollSnap != null ) {
            // Equal counts are treated as unchanged, so a list with the same number of points but
            // different points is kept.
            if( PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints().Count == currentVerticalScrollSnap.ChildObjects.Length ) {
                return;
            } else {
                Destroy( currentVerticalScrollSnap.gameObject );
            }
        }

        currentVerticalScrollSnap = Instantiate( verticalScrollPrefab, verticalScrollSnapParent );
        currentVerticalScrollSnap.gameObject.SetActive( true );

        currentVerticalScrollSnap.transform.localScale = new Vector3( 1, 1, 1 );
        currentVerticalScrollSnap.transform.localPosition = new Vector3( 0, 16.5f, 0 );

        var points = PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints();

        // Pages are added reversed, so points A, B, C give pages C, B, A, and starting screen 2
        // shows A.
        currentVerticalScrollSnap.StartingScreen = points.Count - 1;
        
        List<string> toPut = new List<string>( points );
        toPut.Reverse();

        foreach( var point in toPut ) {
            var newPage = Instantiate( teleportPagePrefab );
            
            newPage.transform.SetParent( currentVerticalScrollSnap._screensContainer.transform );
            newPage.gameObject.SetActive( true );
            newPage.transform.localScale = new Vector3( 1, 1, 1 );

            newPage.SetPage( point );
        }

        currentVerticalScrollSnap.enabled = true;
    }

    public void Sleep() {
        // Reads the scene id from the page at the scroller's current page index.
        PersistentSingleton<GameManager>.instance.ChangeRoom( currentVerticalScrollSnap.ChildObjects[currentVerticalScrollSnap.CurrentPage].GetComponent<TeleportPage>().sceneId, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.Sleep, true );
        PersistentSingleton<CampMenuManager>.instance.TurnOff();
    }
}
