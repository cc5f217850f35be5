// Stand-in for MelonLoader, the mod loader: the mod base class, the logger (each message a line on
// Console.Out), the coroutine runner a host steps each frame, and the MelonInfo attribute by which
// a host finds the mod. It is not MelonLoader's code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class MelonInfoAttribute : Attribute
    {
        public MelonInfoAttribute(Type type, string name, string version, string author)
        {
            SystemType = type;
            Name = name;
            Version = version;
            Author = author;
        }

        public Type SystemType { get; }
        public string Name { get; }
        public string Version { get; }
        public string Author { get; }
    }

    public abstract class MelonMod
    {
        public virtual void OnInitializeMelon() { }
        public virtual void OnSceneWasLoaded(int buildIndex, string sceneName) { }
        public virtual void OnUpdate() { }
        public virtual void OnApplicationQuit() { }
    }

    public static class MelonLogger
    {
        public static void Msg(string text) => Console.WriteLine(text);
        public static void Warning(string text) => Console.WriteLine("[Warning] " + text);
        public static void Error(string text) => Console.WriteLine("[Error] " + text);
    }

    public static class MelonCoroutines
    {
        private static readonly List<IEnumerator> _running = new List<IEnumerator>();

        // As in Unity, the routine runs at once up to its first yield.
        public static object Start(IEnumerator routine)
        {
            if (routine.MoveNext()) _running.Add(routine);
            return routine;
        }

        // Called by the host once a frame: resumes each routine whose wait is over, and says
        // whether any routine is still pending.
        public static bool Step()
        {
            foreach (IEnumerator routine in _running.ToArray())
            {
                if (routine.Current is WaitForSeconds wait && wait.keepWaiting) continue;
                if (!routine.MoveNext()) _running.Remove(routine);
            }
            return _running.Count > 0;
        }
    }
}
