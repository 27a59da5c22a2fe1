// Shared set-up for the tests: a fresh stand-in scene per test, a folder of its own for
// persistentDataPath, and the errors and exceptions logged while the test ran.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    protected readonly string Folder;
    protected readonly List<string> Errors = new List<string>();

    protected SceneTest()
    {
        Host.Reset();
        Host.EchoLog = false;
        Folder = Directory.CreateTempSubdirectory("chars").FullName;
        Application.persistentDataPath = Folder;
        Application.platform = RuntimePlatform.Android;
        Screen.width = 640;
        Screen.height = 360;
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
        Directory.Delete(Folder, true);
    }

    /// <summary>The example's scene, after a few frames.</summary>
    protected static Scene Build()
    {
        var scene = Scene.Build();
        Host.Frames(3);
        return scene;
    }
}
