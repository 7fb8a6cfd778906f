using UnityEngine;

/// <summary>
/// Modifier for camera changers. Will modify some kind of parameter for it.
/// </summary>
[RequireComponent(typeof(CameraChanger))]
public class CameraChangerModifier : MonoBehaviour {
    
    public enum ModificationType {
        OrthogonalSize
    }
    /// <summary>
    /// What modification should of this component affect.
    /// </summary>
    public ModificationType modification;
    /// <summary>
    /// CameraChanger parameter to be modified.
    /// </summary>
    public CameraChanger Changer { get; private set; }

    void Awake() {
        Changer = GetComponent<CameraChanger>();
    }

    /// <summary>
    /// Gets the value of the property indicated by the ModificationType.
    /// </summary>
    /// <param name="type">What modification do you want to know the value.</param>
    /// <returns>Value of that modification type.</returns>
    public float GetFloat(ModificationType type) {
        switch (type) {
            case ModificationType.OrthogonalSize:
                return Changer.cameraParameters.orthogonalSize;
        }
        return 0f;
    }

    /// <summary>
    /// Modifies a property of the CameraChanger that has a float type.
    /// </summary>
    /// <param name="value">What value would it be changed to</param>
    /// <param name="type">What modification do you want this to influence your CameraChanger</param>
    public void ModifyFloat(float value, ModificationType type) {
        switch (type) {
            case ModificationType.OrthogonalSize:
                Changer.cameraParameters.orthogonalSize = value;
                break;
        }
    }

    /// <summary>
    /// Modifies a property of the CameraChanger that has a float type.
    /// </summary>
    /// <param name="value">What value would it be changed to</param>
    public void ModifyFloat(float value) {
        ModifyFloat(value, modification);
    }

     /// <summary>
    /// Gets the value of the property indicated by the ModificationType.
    /// </summary>
    /// <returns>Value of that modification type.</returns>
    public float GetFloat() {
        return GetFloat(modification);
    }
}
