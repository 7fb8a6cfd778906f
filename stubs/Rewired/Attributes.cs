// Stand-in for Rewired's inspector attributes (ActionIdProperty) and the Rewired.Dev attributes on the generated RewiredConsts.
using System;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Field-only attributes that just hold a given Type or public name strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdPropertyAttribute : PropertyAttribute
    {
        public Type Type { get; private set; }
        public ActionIdPropertyAttribute(Type type) { Type = type; }
    }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : Attribute
    {
        public string friendlyName;
    }
}
