namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Scroll snap callback.
    /// </summary>
	internal interface IScrollSnap
    {
        /// <summary>
        /// Change the displayed page
        /// </summary>
		void ChangePage(int page);

        /// <summary>
        /// Set whether the content should lerp or not
        /// </summary>
		void SetLerp(bool value);

        /// <summary>
        /// The current page.
        /// </summary>
		int CurrentPage();

        /// <summary>
        /// Display the information inside the page. Usually used with FindSelectable and InputSelect
        /// </summary>
		void StartScreenChange();
    }
}
