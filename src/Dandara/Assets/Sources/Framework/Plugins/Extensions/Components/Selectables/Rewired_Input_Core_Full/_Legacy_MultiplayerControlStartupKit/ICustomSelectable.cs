/*
 * Adds settings that a cancel-aware selectable exposes: a sprite, color and trigger for the
 * disabled highlighted look, four auto-navigation direction flags, and a CancelEvent that other
 * code can subscribe to.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {

    /// <summary>
    /// Interface for custom selectables.
    /// </summary>
    public interface ICustomSelectable : ICancelHandler {

        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }
        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }

        event UnityAction CancelEvent;
    }
}
