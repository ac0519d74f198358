using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game as Play starts it: its own PlayerPrefs file, fresh singletons, a fresh scene, the
/// shell and server stand-ins from their seed files; before() may change them first.
/// </summary>
public class TestGame
{
    public readonly AndroidShell shell;

    public TestGame(Action<TestGame> before = null, bool agreed = true, float wait = 3)
    {
        // An empty prefs file, as mktemp makes: a first launch.
        string prefs = Path.Combine(AppContext.BaseDirectory, Guid.NewGuid() + ".prefs.json");
        File.WriteAllText(prefs, "");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        shell = Play.Scene.Setup();
        foreach (Type t in typeof(GameMain).Assembly.GetTypes())
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType == t && !f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
            }
        }
        ((IDictionary)typeof(MySentManager).GetField("_eventDictionary", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        if (agreed) PlayerPrefs.SetInt("isProtocolOK", 1);
        before?.Invoke(this);
        SceneManager.LoadScene("OneScene");
        Engine.Step();
        Engine.Run(wait);
    }

    public JsonObject Server => shell.server.state;
    public JsonNode Egg => Server["egg"];
    public JsonNode Config => Server["game_config"];
    public GameData Data => GameMain.GetInstance().GetGameData();
    public GameCtrl Ctrl => GameCtrl.GetInstance();
    public MainUI Main => Ctrl.mainUI.GetComponent<MainUI>();

    public static GameObject Find(string path) => Program.Find(path);
    public static T Get<T>(string path) => Program.Find(path).GetComponent<T>();
    public static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;
    public static bool Shown(string path) => Program.Find(path).activeInHierarchy;
    public static void Run(float seconds) => Engine.Run(seconds);

    /// <summary>Taps as a player does: on a later frame, then lets the click interval pass.</summary>
    public static void Tap(string path, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Engine.Step();
            Assert.Null(Program.Click(path));
            Engine.Run(0.15f);
        }
    }

    public int Calls(string name) => shell.calls.FindAll(c => c.StartsWith("[android] " + name + " ")  || c == "[android] " + name).Count;
}
