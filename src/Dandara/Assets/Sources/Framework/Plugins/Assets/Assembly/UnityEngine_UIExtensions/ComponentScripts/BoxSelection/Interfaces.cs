using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Attach to something that can be selected and deselected.
    /// </summary>
    public interface IBoxSelectable
    {
        /// <summary>
        /// Get or set if this selectable is selected.
        /// </summary>
        bool selected { get; set; }

        /// <summary>
        /// Gets or set if this "selectable" is preselected. I.e. in the box when using an IPreselect implementation
        /// </summary>
        bool preSelected { get; set; }

        /// <summary>
        /// Gets the attached transform.
        /// </summary>
        Transform transform { get; }

    }
}
