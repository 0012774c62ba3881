using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays Unity's part: hands the engine the scenes, loads the menu, then reads input lines
// "<frames> [Axis=value ...] [Button ...]" and runs the frames, printing the screen after each line.
if (args.Length > 0)
{
    UnityEngine.Random.InitState(int.Parse(args[0]));
}
Engine.scenes = new Action[] { Scenes.Menu, Scenes.Game };
Engine.Load(0);
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#'))
    {
        continue;
    }
    var axes = words.Skip(1).Where(w => w.Contains('=')).Select(w => w.Split('=')).ToList();
    if (!int.TryParse(words[0], out int frames) || axes.Any(a => a.Length != 2 || !float.TryParse(a[1], out _)))
    {
        Console.WriteLine("skipped, not <frames> [Axis=value ...] [Button ...]: " + line);
        continue;
    }
    Input.axes.Clear();
    axes.ForEach(a => Input.axes[a[0]] = float.Parse(a[1]));
    // The engine clears the buttons after each frame, so they are down on the line's first frame only.
    Input.buttons.UnionWith(words.Skip(1).Where(w => !w.Contains('=')));
    for (int frame = 0; frame < frames; frame++)
    {
        Engine.Frame();
    }
    Console.WriteLine($"== {Time.time:F2}s, scene {SceneManager.GetActiveScene().buildIndex}");
    foreach (var o in Engine.objects.Where(o => o.activeInHierarchy))
    {
        var renderer = o.GetComponent<Renderer>();
        var toggle = o.GetComponent<Toggle>();
        var image = o.GetComponent<Image>();
        var color = renderer?.material.GetColor("_BaseColor");
        var shows = renderer != null ? $"{o.GetComponent<MeshFilter>()?.mesh} {(color?.a > 0 ? color : "")}"
            : toggle != null ? (toggle.isOn ? "on" : "off")
            : image?.sprite?.name;
        var facing = Math.Atan2(o.transform.forward.x, o.transform.forward.z) * 180 / Math.PI;
        if (shows != null)
        {
            Console.WriteLine($"   {o.name} at {o.transform.position} facing {facing:F0}: {shows}");
        }
    }
    if (Camera.main != null)
    {
        var look = Engine.objects.First(o => o.name == "CameraLook").transform.position;
        Console.WriteLine($"   camera at {Camera.main.transform.position} looking at {look}");
    }
}
