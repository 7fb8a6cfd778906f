namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Direction for the gradient to run
    /// </summary>
    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }

    /// <summary>
    /// Gradient is either global (for the whole object), or local to the graphics unit (font, image, etc.)
    /// </summary>
    public enum GradientMode
    {
        Global,
        Local
    }
}
