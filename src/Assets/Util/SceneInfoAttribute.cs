using UnityEngine;

// Marks a string field that holds the name of a scene in the build.
public class SceneInfoAttribute : PropertyAttribute {
}
