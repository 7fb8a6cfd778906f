using System;

// Marks a method that the inspector shows as a button.
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class ButtonAttribute : Attribute {
}
