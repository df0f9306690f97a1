using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with the example's rooms, plays with held keys and
/// clicks, and fails if the game logged an exception.</summary>
public abstract class Play : IDisposable
{
    readonly StringWriter errors = new StringWriter();

    protected Play()
    {
        Console.SetError(errors);
        Game.Start();
    }

    public void Dispose() => Assert.Equal("", errors.ToString());

    protected static GlobalManagerScript GM => GlobalManagerScript.GlobalManager;
    protected static T Find<T>(string tag) => Game.Find<T>(tag);
    protected static PlayerScript Player => Find<PlayerScript>("PLAYER");
    protected static JuremoAI Boss => Find<JuremoAI>("JUREMO");
    protected static float X(Component c) => c.transform.position.x;
    protected static float Y(Component c) => c.transform.position.y;

    protected static void Keys(string keys, int frames = 1) => Game.Run($"{keys} {frames}");

    protected static void Until(Func<bool> done, string keys = "-", int limit = 3000)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < limit, "timed out");
            Keys(keys);
        }
    }

    /// <summary>Presses E whenever the dialogue waits for it: a whole line shown and nobody walking.</summary>
    protected static void Talk(Func<bool> done)
    {
        Transform box = Find<Transform>("TB1");
        TMP_Text text = Find<TMP_Text>("TB2");
        Until(() =>
        {
            if (box.localPosition.y == -400 && text.maxVisibleCharacters >= (text.text?.Length ?? 1)
                && Player.controller.auto == 0 && (Boss == null || Boss.controller.auto == 0)) Keys("E");
            return done();
        });
    }

    protected static void Load(int scene)
    {
        Game.Click(scene);
        Until(() => Engine.scene == scene);
    }

    /// <summary>Through a door as a door trigger takes it, with this HP saved; done when the player has control.</summary>
    protected static void Enter(int room, int exit, int hp = 3)
    {
        PlayerScript before = Player;
        GM.hp = hp;
        GM.StartCoroutine(GM.changeScene(room, exit));
        Until(() => Engine.scene == room && Player != before && Player.canTrigger);
    }

    /// <summary>From room 3's door, through Juremo's cutscene until the boss fight starts.</summary>
    protected static void MeetJuremo()
    {
        Enter(3, 1);
        Until(() => GM.cutscene, "D");
        Talk(() => !GM.cutscene);
    }

    /// <summary>Touches Juremo while it is dizzy and jumps over its charges until it is dead.</summary>
    protected static void Fight()
    {
        while (Boss.HP > 0)
        {
            Until(() => Boss.isVulnerable || Boss.state == 2 && Math.Abs(X(Boss) - X(Player)) < 4.8f);
            if (Boss.isVulnerable) Until(() => !Boss.isVulnerable, X(Boss) < X(Player) ? "A" : "D");
            else Keys("W", 40);
        }
    }
}
