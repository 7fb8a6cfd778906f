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
        public bool IsNone { get { return mIsShared && string.IsNullOrEmpty(mName); } }

        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return mValue; }

        public override void SetValue(object value)
        {
            if (value == null) mValue = default(T);
            else if (value is T t) mValue = t;
            else if (value is SharedVariable shared) SetValue(shared.GetValue());
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T))) mValue = (T)Convert.ChangeType(value, typeof(T));
            else throw new InvalidCastException("Cannot set " + GetType().Name + " from " + value.GetType().Name);
        }

        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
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
    public class SharedString : SharedVariable<string>
    {
        public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; }
    }

    [Serializable]
    public class SharedVector2 : SharedVariable<Vector2>
    {
        public static implicit operator SharedVector2(Vector2 value) { return new SharedVector2 { mValue = value }; }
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

    [Serializable]
    public class SharedObject : SharedVariable<UnityEngine.Object>
    {
        public static implicit operator SharedObject(UnityEngine.Object value) { return new SharedObject { mValue = value }; }
    }
}
