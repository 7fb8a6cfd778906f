// Stand-in for UnityEngine.Input (mouse and touches, from static state the host or a test sets), Cursor and SystemInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] _held = new bool[7], _prev = new bool[7];
        private static Touch[] _touches = new Touch[0];

        static Input()
        {
            PlayerLoop.endOfFrame += () => Array.Copy(_held, _prev, _held.Length);
            PlayerLoop.reset += Reset;
        }

        private static void Reset()
        {
            Array.Clear(_held, 0, _held.Length); Array.Clear(_prev, 0, _prev.Length);
            _touches = new Touch[0];
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; mousePresent = true; touchSupported = false;
        }

        // Settable in the stand-in (host/tests): the pointer's screen position.
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// The scroll delta stays at whatever was set until a reset, unlike Unity, which reports
        /// only the scroll of the current frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static bool touchSupported { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Length) throw new ArgumentException("Index out of bounds.");
            return _touches[index];
        }

        public static bool GetMouseButton(int button) { return Held(button); }

        private static bool InRange(int button) { return button >= 0 && button < _held.Length; }
        private static bool Held(int button)
        {
            if (!InRange(button)) throw new ArgumentException("Invalid mouse button index.");
            return _held[button];
        }

        // Stand-in only: presses or releases a mouse button; Down/Up report the change during the next frame.
        public static void SetMouseButton(int button, bool held) { if (InRange(button)) _held[button] = held; }

        // Stand-in only: the touches of the current frame.
        public static void SetTouches(params Touch[] touches) { _touches = (Touch[])(touches ?? new Touch[0]).Clone(); }
    }

    public static class Cursor
    {
        static Cursor() { PlayerLoop.reset += () => { lockState = CursorLockMode.None; visible = true; }; }

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        private static string _id;

        static SystemInfo() { PlayerLoop.reset += () => _id = null; }

        // Stable per machine and user, like Unity's hardware id; settable in the stand-in so a test can pose as another device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_id == null)
                {
                    byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    _id = Convert.ToHexString(h).ToLowerInvariant();
                }
                return _id;
            }
            set { _id = value; }
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports true on devices that can vibrate.
        /// </summary>
        public static bool supportsVibration { get { return false; } }
    }
}
