/*
 * A page inside a scroll snap; clicking it scrolls the parent to this page's index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSnapPage : MonoBehaviour, IPointerClickHandler {

    UnityEngine.UI.Extensions.ScrollSnapBase _base;

    int _pageNumber;
        
    protected virtual void OnEnable() {
        // The parent is looked up again on each enable. The page number stays 0 until
        // SetPageNumber is called.
        _base = GetComponentInParent<UnityEngine.UI.Extensions.ScrollSnapBase>();
    }
    public void SetPageNumber(int i) {
        _pageNumber = i;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // Without a parent scroll snap, clicks are ignored.
        if (_base != null)
            _base.GoToScreen(_pageNumber);
    }
}
