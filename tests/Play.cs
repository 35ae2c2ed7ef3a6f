using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does: a seeded scene on PlayerPrefs of the tests' own.
static class Play {
    static readonly string prefsPath = Path.Combine(Path.GetTempPath(), "stealth-tests.prefs");

    public static Commands Start(out GameScene scene, int seed = 1, bool keepPrefs = false) {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
        if (!keepPrefs) File.Delete(prefsPath);
        UnityEngine.Random.InitState(seed);
        scene = GameScene.Build();
        return new Commands(scene);
    }

    public static Unit[] Guards(GameScene scene) => scene.spawner.transform.Cast<Transform>().Select(t => t.GetComponent<Unit>()).ToArray();

    // Runs commands with the game's standard output caught.
    public static string Output(Action run) {
        TextWriter old = Console.Out;
        var caught = new StringWriter();
        Console.SetOut(caught);
        try { run(); } finally { Console.SetOut(old); }
        return caught.ToString();
    }
}
