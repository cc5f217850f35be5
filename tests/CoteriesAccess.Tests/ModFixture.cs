using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoteriesAccess;
using HarmonyLib;
using MelonLoader;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The mod keeps static state, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoteriesAccess.Tests
{
    /// <summary>
    /// Loads the mod as MelonLoader does (patches applied once, then Main created and initialised)
    /// in an empty scene, and drives it frame by frame. What the mod says is read from its own
    /// debug log: with Main.DebugMode on, every spoken line is logged as "[SR] TEXT".
    /// </summary>
    public abstract class ModFixture : IDisposable
    {
        static ModFixture()
        {
            new Harmony("CoteriesAccess.Tests").PatchAll(typeof(Main).Assembly);
        }

        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _log = new StringWriter();
        protected readonly Main Mod = new Main();

        protected ModFixture()
        {
            foreach (GameObject go in AccessTools.StaticFieldRefAccess<List<GameObject>>(typeof(GameObject), "Live").ToArray())
                UnityEngine.Object.Destroy(go);
            AccessTools.StaticFieldRefAccess<List<IEnumerator>>(typeof(MelonCoroutines), "_running").Clear();
            EventSystem.current = null;
            GameplayManager.Instance = null;
            TranslationManager.Instance = null;
            AccessStateManager.Reset();
            AccessStateManager.LastAnnounced = string.Empty;
            ScreenReader.QueueNextAnnouncement = false;
            DialogueMemory.Set(null, null);
            Main.DebugMode = true;

            Console.SetOut(_log);
            Mod.OnInitializeMelon();
        }

        public void Dispose()
        {
            Mod.OnApplicationQuit();
            Console.SetOut(_console);
        }

        /// <summary>One frame with these keys pressed: OnUpdate, then the coroutines.</summary>
        protected void Frame(params KeyCode[] keys)
        {
            Input.keysDownThisFrame.UnionWith(keys);
            Mod.OnUpdate();
            MelonCoroutines.Step();
            Input.keysDownThisFrame.Clear();
        }

        /// <summary>The log lines written since the last call.</summary>
        protected string[] Logged()
        {
            string[] lines = _log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            _log.GetStringBuilder().Clear();
            return lines;
        }

        /// <summary>What the mod said since the last call, in order.</summary>
        protected string[] Said() =>
            Logged().Where(l => l.StartsWith("[SR] ")).Select(l => l.Substring(5)).ToArray();

        protected static T Add<T>(string name = "Object", Transform parent = null) where T : Component, new()
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            return go.AddComponent<T>();
        }

        protected static Text Label(Component parent, string text, string name = "Label")
        {
            var label = Add<Text>(name, parent.transform);
            label.text = text;
            return label;
        }

        /// <summary>An entry in the game's translation tables, as if the game had loaded it.</summary>
        protected static void Translate(TranslationManager.TranslationTypes table, int id, string text)
        {
            if (TranslationManager.Instance == null) TranslationManager.Instance = Add<TranslationManager>("Translation");
            var tables = Traverse.Create(TranslationManager.Instance).Field("entries")
                .GetValue<Dictionary<TranslationManager.TranslationTypes, Dictionary<int, string>>>();
            if (!tables.ContainsKey(table)) tables[table] = new Dictionary<int, string>();
            tables[table][id] = text;
        }

        protected static T Set<T>(T target, string field, object value)
        {
            Traverse.Create(target).Field(field).SetValue(value);
            return target;
        }

        protected static void Select(Component selected)
        {
            if (EventSystem.current == null) EventSystem.current = Add<EventSystem>("EventSystem");
            EventSystem.current.SetSelectedGameObject(selected != null ? selected.gameObject : null);
        }
    }
}
