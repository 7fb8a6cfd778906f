namespace UnityEngine.UI.Extensions.Tweens
{
    /// <summary>
    /// Interface for shared operations of ITweenFloat and ITweenColor
    /// </summary>
    internal interface ITweenValue
    {
        /// <summary>
        /// Tween the value.
        /// </summary>
        /// <param name="floatPercentage">Float percentage.</param>
        void TweenValue(float floatPercentage);

        /// <summary>
        /// Gets a value indicating whether this <see cref="UnityEngine.UI.Extensions.Tweens.ITweenValue"/> ignore timescale.
        /// </summary>
        /// <value><c>true</c> if ignore timescale; otherwise, <c>false</c>.</value>
        bool ignoreTimeScale { get; }
        
        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        float duration { get; }


        /// <summary>
        /// Checks the target still exists. Return false if the target has been destroyed.
        /// </summary>
        /// <returns><c>true</c>, if valid target was checked, <c>false</c> otherwise.</returns>
        bool ValidTarget();
        
        /// <summary>
        /// Finished this instance.
        /// </summary>
        void Finished();
    }
}
