/*
 * Holds a help text and a message type for marking a field or property; the values are stored
 * read-only.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public class InspectorHelpAttribute : PropertyAttribute {
	
	public enum MessageType {
		None,
		Info,
		Warning,
		Error
	}
	
	public readonly string text;
	public readonly MessageType type;

	
	/// <summary>
	/// The message type defaults to Info.
	/// </summary>
	public InspectorHelpAttribute(string text, MessageType type= MessageType.Info) {
		this.text = text;
		this.type = type;
	}
}
