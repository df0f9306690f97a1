/*
 * Plays the example game through the stub engine, with one test for each job. Each test loads a
 * scene or goes through a door, holds keys for a count of frames or until a condition holds, and
 * then asserts on the live objects: positions, animation states, audio plays, HP, blackout colour
 * and the loaded scene index. Objects are found by tag and through
 * GlobalManagerScript.GlobalManager, so every check reads state left by the frames just run.
 * Play's constructor redirects the error stream and starts the game, and Dispose fails the test if
 * anything was written there.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of shared/DESIGN.md, played through the example's rooms.</summary>
public class JobTests : Play
{
    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        GlobalManagerScript first = GM;
        Keys("E");
        Game.Click(10);
        // Ten frames after the click the blackout should be part way through its fade, with alpha
        // between 0.3 and 0.5.
        Keys("-", 10);
        Assert.InRange(GM.blackout.color.a, 0.3f, 0.5f);
        Until(() => Engine.scene == 10);
        Load(0);
        // Returning to the menu must keep the same global manager and leave only one BLACKOUT
        // object, so the persistent objects are not duplicated by a reload.
        Assert.Same(first, GM);
        Assert.Single(GameObject.FindGameObjectsWithTag("BLACKOUT"));
        Load(11);
        Load(0);
        Game.Click(2);
        Assert.True(GM.gameStart);
        Until(() => Engine.scene == 2);
    }

    [Fact]
    public void OpeningTypesThreeLinesThenGivesControl()
    {
        Load(2);
        Transform box = Find<Transform>("TB1");
        TMP_Text text = Find<TMP_Text>("TB2");
        Keys("D", 25);
        // After 25 frames with D held, the text box is still sliding in below its resting y of
        // -400.
        Assert.InRange(box.localPosition.y, -1000f, -400.1f);
        Keys("E");
        Until(() => text.text != null, "D");
        Assert.Equal(-400f, box.localPosition.y);
        // D was held through the slide-in, so an x still at 0 shows the player had no control
        // during the opening.
        Assert.Equal(0f, X(Player));
        Keys("-", 20);
        // Twenty frames of typing show 9 to 11 characters, about one character every two frames of
        // 0.02 s.
        Assert.InRange(text.maxVisibleCharacters, 9, 11);
        Keys("E");
        Keys("-");
        // E pressed while a line is still typing shows the whole line at once, without moving to
        // the next line.
        Assert.Equal("Ugh... Como isso aconteceu??".Length, text.maxVisibleCharacters);
        Keys("E");
        Assert.Equal("Como isso aconteceu tão rápido?", text.text);
        // The last line is shown and the box goes back down to -1200 before the blackout, which
        // starts fully opaque, fades out.
        Talk(() => text.text == "Preciso achar um jeito de achar ela..." && box.localPosition.y == -1200);
        Assert.Equal(1f, GM.blackout.color.a);
        Until(() => GM.blackout.color.a == 0);
        Assert.True(Player.controller.isAwake);
        Assert.Equal(3, Player.HP);
        Keys("D", 10);
        Assert.True(X(Player) > 0.5f);
    }

    [Fact]
    public void WalksAndJumps()
    {
        Enter(2, 1);
        float x = X(Player);
        Keys("A", 10);
        // Ten frames of 0.02 s covering one unit means a running speed of 5 units per second.
        Assert.Equal(x - 1, X(Player), 2);
        Assert.Equal("Run", Player.controller.anim.state);
        Assert.True(Player.controller.anim.transform.localScale.x < 0);
        Keys("D");
        // One tap of D only turns the sprite; the two idle frames after it let the animation
        // settle back to Idle.
        Keys("-", 2);
        Assert.Equal("Idle", Player.controller.anim.state);
        Assert.True(Player.controller.anim.transform.localScale.x > 0);
        Keys("W", 15);
        Assert.True(Y(Player) > -2f);
        Assert.Equal("Jump", Player.controller.anim.state);
        // Forty-five more frames with W held must end with the player landed on the floor at y
        // -3.25.
        Keys("W", 45);
        Assert.Equal(-3.25f, Y(Player), 3);
    }

    [Fact]
    public void CameraFollowsThePlayer()
    {
        Enter(3, 1);
        Keys("D", 70);
        Keys("-");
        // Seventy frames moving right and one idle frame leave the camera centred on the player's
        // x.
        Assert.Equal(X(Player), Find<CameraScript>("MainCamera").transform.position.x, 3);
    }

    [Fact]
    public void RatsTurnAtTheWallAndTheLedge()
    {
        Enter(2, 1);
        GameObject rat = GameObject.FindGameObjectWithTag("ENEMY");
        float min = 0, max = -10;
        // A loop of 500 frames, 10 s of stub time, records the rat's leftmost and rightmost x. The
        // wall and the ledge should bound these at -9 and -4.8.
        for (int i = 0; i < 500; i++)
        {
            Keys("-");
            min = System.Math.Min(min, X(rat.transform));
            max = System.Math.Max(max, X(rat.transform));
        }
        Assert.Equal(-9f, min, 1);
        Assert.Equal(-4.8f, max, 1);
    }

    [Fact]
    public void StompingARatSquishesIt()
    {
        Enter(2, 1);
        GameObject rat = GameObject.FindGameObjectWithTag("ENEMY");
        Until(() => X(Player) <= 0, "A");
        // The wait lasts until the rat is right of -5.69 and its sprite has a positive x scale, so
        // the player's jump that follows comes down on top of it.
        Until(() => X(rat.transform) > -5.69f && rat.GetComponent<GlobalController>().anim.transform.localScale.x > 0);
        Keys("A", 5);
        Until(() => Find<ManagerScript>("MANAGER").EnemyList.Count == 0, "AW", 40);
        Assert.Equal("Dead", rat.GetComponent<GlobalController>().anim.state);
        Assert.Equal(1, rat.GetComponent<AudioSource>().plays);
        // A positive vertical speed after the stomp means the player bounced off the rat, and an
        // HP of 3 means it took no damage.
        Assert.True(Player.controller.physics.vy > 0);
        Assert.Equal(3, Player.HP);
    }

    [Fact]
    public void TouchingARatHurts()
    {
        Enter(2, 1);
        Until(() => Player.HP < 3, "A");
        Assert.Equal(2, Player.HP);
        Assert.Equal("damage", Player.audioS.audio.clip.name);
        Assert.Equal("Launch", Player.controller.anim.state);
        float x = X(Player);
        Until(() => Player.controller.isAwake);
        // The knockback carries the player more than 3 units right before control returns.
        Assert.True(X(Player) > x + 3);
    }

    [Fact]
    public void LosingTheLastHpEndsTheGame()
    {
        Enter(2, 1, hp: 1);
        Until(() => Player.HP == 0, "A");
        Assert.Null(GM.audio.clip);
        // The game-over slow motion halves timeScale. Twenty-five frames, 0.5 s of unscaled time,
        // must be enough for it to return to 1.
        Assert.Equal(0.5f, Time.timeScale);
        Keys("-", 25);
        Assert.Equal(1f, Time.timeScale);
        Until(() => Engine.scene == 10);
        Assert.StartsWith("gameover", Find<SpriteRenderer>("GAMEOVER").sprite.name);
        Until(() => GM.blackout.color.a == 0 && !GM.blackout.enabled);
    }

    [Fact]
    public void DoorsCarryHpToTheNextRoom()
    {
        Enter(2, 1);
        Until(() => Player.HP < 3, "A");
        Until(() => Player.controller.isAwake);
        Until(() => Engine.scene == 3, "D");
        Assert.Equal(2, GM.hp);
        // The player arrives at x -12 to -11.8 without control and walks itself in to about -9.5.
        // Only then does control return, with the HP of 2 carried from the last room.
        Assert.InRange(X(Player), -12f, -11.8f);
        Assert.False(Player.controller.isAwake);
        Until(() => Player.controller.isAwake);
        Assert.InRange(X(Player), -9.6f, -9.3f);
        Assert.Equal(2, Player.HP);
    }

    [Fact]
    public void RoomsRestartTheMusicOnlyWhenItDiffers()
    {
        Enter(2, 1);
        Assert.Equal("room", GM.audio.clip.name);
        Assert.Equal(1, GM.audio.plays);
        Enter(3, 1);
        // Room 3 uses the same clip as room 2, so the play count stays at 1.
        Assert.Equal(1, GM.audio.plays);
        GM.audio.clip = GM.bossClip;
        // A boss clip that is already playing is kept on entering room 4.
        Enter(4, 3);
        Assert.Same(GM.bossClip, GM.audio.clip);
    }

    [Fact]
    public void JuremoWakesAndChases()
    {
        MeetJuremo();
        Assert.Equal(1, Boss.audio.plays);
        Assert.Equal(0f, Y(Find<Transform>("Toggle")));
        Assert.Same(GM.bossClip, GM.audio.clip);
        Assert.True(GM.bossfight);
        Assert.Equal(1, Boss.state);
        float x = X(Boss);
        Until(() => Player.HP < 3);
        // The boss closes in from the right, so its x shrinks before it hurts the player.
        Assert.True(X(Boss) < x);
    }

    [Fact]
    public void BossFightTakesThreeHits()
    {
        MeetJuremo();
        Until(() => Engine.scene == 4, "A");
        ManagerScript room = Find<ManagerScript>("MANAGER");
        // After the chase reaches room 4, the Toggle object sits at y -10 rather than the 0 seen
        // in room 3.
        Assert.Equal(-10f, Y(Find<Transform>("Toggle")));
        Assert.Equal(6.75f, room.thatCollider.U);
        Until(() => Boss.state == 0);
        Assert.True(X(Boss) < 4.5f);
        Assert.Equal(-1f, room.thatCollider3.U);
        Until(() => Boss.state == 2);
        Until(() => Player.HP < 3);
        float x = X(Player);
        Until(() => Player.controller.isAwake);
        Assert.True(X(Player) > x + 3);
        Until(() => Boss.isVulnerable);
        Assert.Equal("Dizzy", Boss.controller.anim.state);
        // The player walks into the dizzy boss to hit it. The boss's HP falls below 3 while the
        // player keeps the HP of 2 left from the earlier charge.
        Until(() => Boss.HP < 3, "A");
        Assert.Equal(2, Player.HP);
        x = X(Player);
        Until(() => Player.controller.isAwake);
        Assert.True(X(Player) > x + 3);
        Fight();
        Assert.Equal(2, Player.HP);
        Assert.False(GM.bossfight);
        // The fight ends with the bossfight flag cleared and no music clip.
        Assert.Null(GM.audio.clip);
    }

    [Fact]
    public void WinningPlaysTheEnding()
    {
        MeetJuremo();
        Until(() => Engine.scene == 4, "A");
        Fight();
        Until(() => GM.blackout.color.a == 1);
        Assert.Equal(1f, GM.blackout.color.r);
        // The defeated boss ends at exactly x 2.1 in its Dead state, before the ending cutscene
        // starts.
        Until(() => X(Boss) == 2.1f);
        Assert.Equal("Dead", Boss.controller.anim.state);
        Until(() => GM.cutscene);
        TMP_Text text = Find<TMP_Text>("TB2");
        Talk(() => text.text == "Só espero não ter que lidar com outros como você pelo caminho.");
        // The ending dialogue runs to its last line and then loads scene 11.
        Talk(() => Engine.scene == 11);
        Until(() => GM.blackout.color.a == 0);
    }
}
