/*
 * Checks the lower-level rules that the job tests rest on. These are landing and stopping at walls
 * and ceilings, jump buffering, coyote time and jumps cut short by letting go, camera clamping,
 * the height rule for rat contact, door placement on vertical exits and the game-over sprite
 * choice. Highest runs frames with the given keys and returns the greatest player y seen, starting
 * from the current y.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : Play
{
    static float Highest(string keys, int frames)
    {
        float top = Y(Player);
        for (int i = 0; i < frames; i++)
        {
            Keys(keys);
            top = Math.Max(top, Y(Player));
        }
        return top;
    }

    [Fact]
    public void BodiesLandAndStopAtWallsFromEitherSideAndAtCeilings()
    {
        Enter(4, 3);
        Assert.Equal(-3.25f, Y(Player), 3);
        Until(() => Player.controller.physics.collideL, "A");
        Keys("A", 5);
        Assert.Equal(-12.1f, X(Player), 3);
        Until(() => Player.controller.physics.collideR, "D");
        Keys("D", 5);
        Assert.Equal(12.1f, X(Player), 3);
        Enter(2, 1);
        Until(() => X(Player) <= 3, "A");
        // Near x 3 in room 2 a low ceiling caps the jump at -3, only 0.25 above the standing
        // height of -3.25, and the vertical speed is no longer upward.
        Assert.Equal(-3f, Highest("W", 12), 3);
        Assert.True(Player.controller.physics.vy <= 0);
        Keys("-", 40);
        Assert.Equal(-3.25f, Y(Player), 3);
    }

    [Fact]
    public void JumpIsBufferedHasCoyoteTimeAndIsCutByLettingGo()
    {
        Enter(2, 1);
        float full = Highest("W", 60);
        Keys("-");
        // W held for 10 frames then released must peak more than 0.5 below the 60-frame full jump.
        // The Max covers a peak reached in either phase.
        Assert.True(Math.Max(Highest("W", 10), Highest("-", 50)) < full - 0.5f);
        Keys("W");
        Assert.True(Highest("-", 50) < -3f);
        GlobalPhysics body = Player.controller.physics;
        Keys("W", 10);
        // W is pressed again once the body is falling just above the ground. The jump must then
        // start within 6 frames, so the press is kept until landing.
        Until(() => body.vy < 0 && Y(Player) < -2.9f);
        Keys("W");
        Until(() => body.vy > 0, "-", 6);
        Until(() => body.vy < 0 && Y(Player) < -1.5f);
        Keys("W");
        Keys("-", 30);
        Assert.True(body.isOnGround);

        Enter(3, 1);
        GM.toggle(0);
        Until(() => !Player.controller.physics.isOnGround, "D");
        // Jumping on the first frame after walking off the ledge still goes upward.
        Keys("DW", 12);
        Assert.True(Player.controller.physics.vy > 0);
        Enter(3, 1);
        GM.toggle(0);
        Until(() => !Player.controller.physics.isOnGround, "D");
        Keys("D", 6);
        // Jumping 6 frames, 0.12 s, after leaving the ground no longer does, which bounds the
        // coyote window.
        Keys("DW", 2);
        Assert.True(Player.controller.physics.vy < 0);
    }

    [Fact]
    public void CameraClampsToTheRoomSize()
    {
        CameraScript camera() => Find<CameraScript>("MainCamera");
        Enter(2, 1);
        Assert.Equal(0f, camera().transform.position.x);
        Until(() => X(Player) < -2, "A");
        Assert.Equal(0f, camera().transform.position.x);
        Enter(3, 1);
        // Each room has its own camera clamp: 0 in room 2 even with the player left of -2, and -5
        // at room 3's entrance.
        Assert.Equal(-5f, camera().transform.position.x);
        Enter(4, 3);
        Until(() => Player.controller.physics.collideL, "A");
        // At room 4's left wall the player stands at -12.1 and the camera stops at -11.1.
        Assert.Equal(-11.1f, camera().transform.position.x);
    }

    [Fact]
    public void RatHurtsAPlayerStandingAsHighAsIt()
    {
        Enter(2, 1);
        GameObject rat = GameObject.FindGameObjectWithTag("ENEMY");
        Until(() => X(Player) <= -3f, "A");
        Until(() => X(rat.transform) < -8.5f);
        Until(() => X(Player) <= -4.1f, "A");
        Keys("AW", 10);
        Until(() => Player.controller.physics.isOnGround, "A");
        // The player stands on a ledge at -2.25, one unit above the floor, and is still hurt by
        // the rat without squashing it.
        Assert.Equal(-2.25f, Y(Player), 3);
        Until(() => Player.HP < 3);
        Assert.Single(Find<ManagerScript>("MANAGER").EnemyList);
    }

    [Fact]
    public void VerticalDoorsPlaceThePlayerAboveOrBelowJumping()
    {
        Enter(2, 1);
        GM.StartCoroutine(GM.changeScene(4, 3));
        Until(() => Engine.scene == 4);
        Assert.Equal(-8f, X(Player));
        // The player comes in from above at x -8 near y 5, falling faster than 10 units per
        // second.
        Assert.InRange(Y(Player), 4.7f, 5f);
        Assert.True(Player.controller.physics.vy < -10);
        GM.StartCoroutine(GM.changeScene(3, 2));
        Until(() => Engine.scene == 3);
        Assert.Equal(-5.2f, X(Player), 3);
        Assert.InRange(Y(Player), -9f, -8.6f);
        // Coming up from below, the player is placed near y -8.8 at x -5.2, rising faster than 17
        // units per second.
        Assert.True(Player.controller.physics.vy > 17);
    }

    [Fact]
    public void GameOverScreenShowsEachOfItsThreeSprites()
    {
        HashSet<string> seen = new HashSet<string>();
        // Forty reloads of scene 10, each waiting for a new renderer. If each load picks one of
        // three sprites evenly, the chance of missing one is about 3 × (2/3)^40, near 3 in 10
        // million.
        for (int i = 0; i < 40; i++)
        {
            SpriteRenderer screen = Find<SpriteRenderer>("GAMEOVER");
            Game.Click(10);
            Until(() => Find<SpriteRenderer>("GAMEOVER") is SpriteRenderer s && s != screen);
            seen.Add(Find<SpriteRenderer>("GAMEOVER").sprite.name);
        }
        Assert.Equal(new HashSet<string> { "gameover0", "gameover1", "gameover2" }, seen);
    }
}
