using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in this process as the example does: a fresh data folder, the scene from
/// SceneBuilder, host input through Session, the game's log captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _console = Console.Out;
    readonly Session _session = new Session();

    protected GameTest()
    {
        Console.SetOut(_log);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Remote(null);
        Quit();
        Host.SetDataPath(dataPath);
    }

    protected string log => _log.ToString();

    /// <summary>Starts the game in the current data folder, then runs the host's lines.</summary>
    protected void Launch(params string[] lines)
    {
        SceneBuilder.Build();
        Run(lines);
    }

    /// <summary>As the process ends: every object goes and the singletons' statics start afresh.</summary>
    protected static void Quit()
    {
        Host.Quit();
        foreach (Type type in typeof(DataManager).Assembly.GetTypes()) {
            Type singleton = type.BaseType;
            if (singleton != null && singleton.IsGenericType && singleton.GetGenericTypeDefinition() == typeof(ELBELIA.HMSingleton<>))
                singleton.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
        Analytics.events.Clear();
        StoreCatalog.Clear();
        StoreCatalog.answerDelay = 0.3f;
        UnityEngine.Advertisements.Advertisement.fill = true;
        UnityEngine.Advertisements.Advertisement.videoLength = 5f;
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
            _session.Run(line);
    }

    /// <summary>The remote settings server answers with these values (null: with none).</summary>
    protected void Remote(string json)
    {
        string path = null;
        if (json != null) {
            path = Path.Combine(dataPath, "remote.json");
            File.WriteAllText(path, json);
        }
        Environment.SetEnvironmentVariable("GAME_REMOTE_SETTINGS", path);
        RemoteSettings.ForceUpdate();
    }

    protected static GameObject Find(string name)
    {
        return SceneBuilder.Find(name);
    }

    protected static string Show(string name)
    {
        return Session.Show(name);
    }

    public void Dispose()
    {
        Quit();
        Console.SetOut(_console);
        Remote(null);
    }
}
