using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, with a save folder of its own, runs the host's
// commands and reads what the player would see or what the game saved.
public abstract class GameTest
{
    readonly string folder = Directory.CreateTempSubdirectory("game-test-").FullName;
    readonly StringWriter printed = new StringWriter();

    protected GameTest()
    {
        foreach (GameObject o in Engine.objects.ToList()) UnityEngine.Object.Destroy(o);
        PlayerPrefs.values.Clear();
        Application.platform = RuntimePlatform.Android;
        Engine.quit = false;
        Engine.later = null;
        GoogleMobileAds.Api.BannerView.offline = false;
        Console.SetOut(printed);
    }

    protected string Printed => printed.ToString();

    protected void Start(params string[] commands)
    {
        Program.Start(folder);
        Run(commands);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    protected void StartToMenu() => Start("wait 3");

    // Plays a run from the menu until a mine ends it, within two minutes of frames.
    protected static void RunUntilGameOver()
    {
        Run("click playButton");
        for (int second = 0; second < 120 && Engine.scene == "Play_Scene"; second++) Run("wait 1");
        Assert.Equal("Menu_Scene", Engine.scene);
    }

    protected static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    protected static string Label(string button) => GameObject.Find(button).GetComponentInChildren<Text>().text;
    protected static string Sprite(string button) => GameObject.Find(button).GetComponent<Button>().image.sprite?.name;

    protected void Save(string file, object record)
    {
        using FileStream stream = File.Create(Path.Combine(folder, file + ".minerush"));
        new BinaryFormatter().Serialize(stream, record);
    }

    protected T Saved<T>(string file)
    {
        using FileStream stream = File.OpenRead(Path.Combine(folder, file + ".minerush"));
        return (T)new BinaryFormatter().Deserialize(stream);
    }

    protected bool Exists(string file) => File.Exists(Path.Combine(folder, file + ".minerush"));
}
