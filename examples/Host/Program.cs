// Example host: does MelonLoader's part for CoteriesAccess and no more. It loads the mod's
// assembly, finds Main through MelonInfo, applies the assembly's Harmony patches, initialises the
// mod and loads a first scene (the first argument, "MainMenu" by default), then runs about 60
// frames a second. Each line on standard input names a key (F1, F2, F3, F12, H, K, I, U, O) that
// reads as pressed during the next frame. At the end of input it runs frames until no coroutine
// is pending, then quits the mod.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using HarmonyLib;
using MelonLoader;
using UnityEngine;

Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "CoteriesAccess.dll"));
MelonInfoAttribute info = assembly.GetCustomAttribute<MelonInfoAttribute>();
Console.WriteLine($"Loading {info.Name} {info.Version}");
new Harmony(info.Name).PatchAll(assembly);
var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
mod.OnInitializeMelon();
mod.OnSceneWasLoaded(0, args.Length > 0 ? args[0] : "MainMenu");

var keys = new ConcurrentQueue<string>();
Task input = Task.Run(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) keys.Enqueue(line.Trim());
});

bool pending = true;
while (!input.IsCompleted || !keys.IsEmpty || pending)
{
    if (keys.TryDequeue(out string name))
    {
        if (Enum.TryParse(name, true, out KeyCode key)) Input.keysDownThisFrame.Add(key);
        else if (name.Length > 0) Console.Error.WriteLine($"Unknown key: {name}");
    }
    mod.OnUpdate();
    pending = MelonCoroutines.Step();
    Input.keysDownThisFrame.Clear();
    Thread.Sleep(16);
}

mod.OnApplicationQuit();
