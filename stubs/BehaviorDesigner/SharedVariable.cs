// Stand-in for Behavior Designer's shared variables: SharedVariable, SharedVariable<T> and the built-in shared types.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        [SerializeField] private bool mIsShared;
        [SerializeField] private string mName;

        public bool IsShared { get { return mIsShared; } set { mIsShared = value; } }
        public string Name { get { return mName; } set { mName = value; } }

        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        /// <summary>
        /// Value only reads and writes the stored field in this stub; in Behavior Designer it goes
        /// through a getter and setter instead when the variable is mapped to a property.
        /// </summary>
        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return mValue; }

        public override void SetValue(object value) { mValue = (T)value; }
    }

    [Serializable]
    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; }
    }

    [Serializable]
    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; }
    }

    [Serializable]
    public class SharedVector3 : SharedVariable<Vector3>
    {
        public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; }
    }

    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { mValue = value }; }
    }

    [Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; }
    }
}
