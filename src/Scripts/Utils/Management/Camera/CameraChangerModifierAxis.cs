using UnityEngine;

public class CameraChangerModifierAxis : CameraChangerModifier {

    public float maxValue, minValue;
    /// <summary>
    /// The axis the this value will takeinto consideration.
    /// </summary>
    public Vector2 axis;
}
