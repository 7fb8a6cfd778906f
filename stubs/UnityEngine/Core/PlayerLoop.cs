// Stand-in for Unity's player loop: runs frames with a fixed 1/60 s frame time, calling the scripts' messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Stand-in only: the host's and tests' handle on the engine.</summary>
    public static class PlayerLoop
    {
        /// <summary>Plugins hook in here: input before Update, physics after FixedUpdate, tweens after Update.</summary>
        public static event Action earlyUpdate, fixedStep, update, lateUpdate, endOfFrame, reset;

        /// <summary>When true, the stand-in's own lines and enabled Debug output go to the console.</summary>
        public static bool echo;
        public static readonly List<string> printed = new List<string>();
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quitRequested { get; private set; }

        public static void Print(string line)
        {
            printed.Add(line);
            if (echo) Console.WriteLine(line);
        }

        internal static void RequestQuit() { quitRequested = true; }

        /// <summary>Clears every object, scene, timer and plugin state, for a fresh start.</summary>
        public static void Reset()
        {
            // Like leaving play mode: live behaviours get OnDisable, then OnDestroy, so scripts unhook from static events.
            foreach (Component c in Engine.components.ToArray())
                if (c is Behaviour b && b._onEnableCalled && !c._destroyed) { b._onEnableCalled = false; Messages.Call(b, "OnDisable", null); }
            foreach (Component c in Engine.components.ToArray())
                if (c is MonoBehaviour && c._awoken && !c._destroyed && !c._gameObject._isPrefab) Messages.Call(c, "OnDestroy", null);
            Engine.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            SceneManagement.SceneManager.ClearEvents();
            Application.Reset();
            PlayerPrefs.Reset();
            Debug.Reset();
            Random.Reset();
            printed.Clear();
            exceptions.Clear();
            quitRequested = false;
            reset?.Invoke();
        }

        /// <summary>A prefab asset: a GameObject outside every scene that gets no messages until instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go._isPrefab = true;
            return go;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        public static void Frame()
        {
            Scenes.ProcessPending();
            Time.BeginFrame();
            CallStarts();
            while (Time.NextFixedStep())
            {
                Broadcast("FixedUpdate");
                fixedStep?.Invoke();
                Coroutines.Tick(Coroutines.Phase.Fixed);
                Time.EndFixedStep();
            }
            earlyUpdate?.Invoke();
            CallStarts();
            Broadcast("Update");
            Coroutines.Tick(Coroutines.Phase.Update);
            Invokes.Tick();
            Scenes.TickOperations();
            update?.Invoke();
            Broadcast("LateUpdate");
            lateUpdate?.Invoke();
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            Engine.ProcessDestroys();
            endOfFrame?.Invoke();
            if (quitRequested) Quit();
            Scenes.ProcessPending();
        }

        private static void Quit()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c is MonoBehaviour m && m.gameObject.IsLive) Messages.Call(m, "OnApplicationQuit", null);
            PlayerPrefs.Save();
            Print("[app] quit");
        }

        private static void CallStarts()
        {
            foreach (Component c in Engine.components.ToArray())
            {
                if (!(c is Behaviour b) || b._started || !b.isActiveAndEnabled) continue;
                b._started = true;
                Messages.Call(b, "Start", null);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in Engine.components.ToArray())
            {
                if (!(c is Behaviour b) || !b._started || c._destroyed || !Messages.Has(c.GetType(), message)) continue;
                if (b.isActiveAndEnabled) Messages.Call(b, message, null);
            }
        }
    }
}
