using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The managers are singletons: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a fresh scene of the example from fresh PlayerPrefs, and reads what it printed.
/// </summary>
public abstract class Play : IDisposable
{
    readonly TextWriter _console = Console.Out;
    readonly StringWriter _log = new StringWriter();

    protected Game Game { get; private set; }

    static Play() => Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt"));

    protected Play()
    {
        PlayerPrefs.DeleteAll();
        Console.SetOut(_log);
    }

    public void Dispose() => Console.SetOut(_console);

    protected Game Start(int width = 1080, int height = 1920) => Game = new Game(width, height);

    // Saved progress with the guide done, then continue (button 17) until the stage is built.
    protected Game Continue(int stageIndex, int bullets = 20, int score = 0)
    {
        PlayerPrefs.SetInt(DataManager.GUIDE, 1);
        PlayerPrefs.SetInt(DataManager.STAGE_COUNT, stageIndex);
        PlayerPrefs.SetInt(DataManager.BULLET_COUNT, bullets);
        PlayerPrefs.SetInt(DataManager.SCORE_COUNT, score);
        Start().Click(17);
        Game.Wait(100);
        return Game;
    }

    protected Game NewGame()
    {
        Start().Click(1);
        Game.Wait(100);
        return Game;
    }

    // What was printed since the last call.
    protected string Heard()
    {
        var heard = _log.ToString();
        _log.GetStringBuilder().Clear();
        return heard;
    }

    protected GameObject Button(int index) => Game.Root.Find("Canvas/Button" + index).gameObject;

    protected Rigidbody[] Bullets() => DataManager.Instance.GetComponentsInChildren<Rigidbody>();

    protected bool Shows(string popup) => 0 < Game.Root.Find("Canvas/" + popup).localScale.x;
}
