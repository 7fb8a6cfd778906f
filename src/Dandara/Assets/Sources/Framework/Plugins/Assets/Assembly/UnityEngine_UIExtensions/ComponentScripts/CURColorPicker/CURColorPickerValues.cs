using System;

namespace UnityEngine.UI.Extensions.ColorPicker
{
    /// <summary>
    /// Enum used to determain HSV or RGBA colour picker channels
    /// </summary>
    public enum ColorValues
    {
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
