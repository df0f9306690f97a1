// The example plays Unity's part: it builds each room in code, as its scene would hold it
// (placeholder boxes, named blank clips and sprites, the Inspector's fields), loads scene 0, then
// reads one command a line from standard input and prints a status line after each.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every room's objects in code and drives the engine: Start registers a builder per build
/// index, Run turns one text command into held-key frames or a click, and Status reads the live
/// objects back into one line.
/// </summary>
public static class Game
{
    /// <summary>
    /// These are created once and reused by every room build, so each load gives the scripts the
    /// same clip objects and Status prints the same names.
    /// </summary>
    static readonly AudioClip roomClip = new AudioClip("room"), bossClip = new AudioClip("boss"), roar = new AudioClip("roar"),
        squish = new AudioClip("squish"), step = new AudioClip("step"), jump = new AudioClip("jump"), damage = new AudioClip("damage");
    static readonly Sprite[] gameOverSprites = { new Sprite("gameover0"), new Sprite("gameover1"), new Sprite("gameover2") };

    /// <summary>An empty world with the rooms registered by build index and scene 0 loaded.</summary>
    public static void Start()
    {
        Engine.Reset();
        // This static reference outlives the engine's object list, so it is cleared to keep a
        // previous world's manager from being seen after the reset.
        GlobalManagerScript.GlobalManager = null;
        // Only indices 0, 2, 3, 4, 10 and 11 get a builder.
        Engine.Register(0, Menu);
        Engine.Register(2, FirstRoom);
        Engine.Register(3, CutsceneRoom);
        Engine.Register(4, Arena);
        Engine.Register(10, GameOverRoom);
        Engine.Register(11, Buttons);
        // Loading only takes effect at the start of a frame, so the Frame call below is what
        // builds scene 0; without it, Status would find no text box or manager.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y are offsets in the parent's space. w and
    /// h become localScale, which also scales the offsets of any children.
    /// </summary>
    static GameObject Thing(string name, string tag, float x, float y, float w, float h, Transform parent = null)
    {
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, 0);
        o.transform.localScale = new Vector3(w, h, 1);
        return o;
    }

    static CollisionBox Box(string name, string tag, float x, float y, float w, float h, Transform parent = null) =>
        Thing(name, tag, x, y, w, h, parent).AddComponent<CollisionBox>();

    static TriggerScript Trigger(float x, float y, float w, float h, int id, int room, int exit, int enterDir = 0, int vertical = 0)
    {
        // Each door's exit equals the ID of the trigger it leads to in the target room, and room
        // is that room's build index.
        TriggerScript t = Box("Trigger", "TRIGGER", x, y, w, h).gameObject.AddComponent<TriggerScript>();
        t.ID = id;
        t.room = room;
        t.exit = exit;
        t.enterDir = enterDir;
        t.vertical = vertical;
        return t;
    }

    /// <summary>A body's mover, with its sprite (the Animator) as a child, since the scripts rescale it.</summary>
    static GlobalController Controller(GameObject body)
    {
        GlobalController c = body.AddComponent<GlobalController>();
        // The sprite child sits at the body's origin with unit scale. Status reports its
        // Animator's state as the player's animation.
        c.anim = Thing(body.name + "Sprite", "Untagged", 0, 0, 1, 1, body.transform).AddComponent<Animator>();
        return c;
    }

    static void Player(float x, float y)
    {
        GameObject o = Box("Player", "PLAYER", x, y, 0.8f, 1.5f).gameObject;
        GlobalController c = Controller(o);
        // Fields set after AddComponent are already in place when Awake runs, because Awake waits
        // for the next frame to start.
        PlayerScript p = o.AddComponent<PlayerScript>();
        // The sound components hang on the sprite child, not on the body.
        p.audioS = c.anim.gameObject.AddComponent<playerAnimScript>();
        p.audioS.audio = c.anim.gameObject.AddComponent<AudioSource>();
        p.audioS.run = step;
        p.audioS.jump = jump;
        p.audioS.dmg = damage;
        o.AddComponent<GlobalPhysics>();
    }

    /// <summary>Its first child is the ground probe, on the side it first walks.</summary>
    static void Rat(float x, float y)
    {
        GameObject o = Box("Rat", "ENEMY", x, y, 1, 0.8f).gameObject;
        // With the rat's scale of (1, 0.8), the probe's local (-0.4, -0.7) lands at world (-7.4,
        // -3.14), below and left of the rat.
        Box("Probe", "Untagged", -0.4f, -0.7f, 0.2f, 0.2f, o.transform);
        GlobalController c = Controller(o);
        // Only the rat sets these two flags; Juremo's controller keeps whatever values the
        // component starts with.
        c.isAwake = true;
        c.gambiarradokrl = false;
        RatAI rat = o.AddComponent<RatAI>();
        rat.audio = o.AddComponent<AudioSource>();
        rat.audio.clip = squish;
        o.AddComponent<GlobalPhysics>();
    }

    static void Juremo(float x, float y)
    {
        GameObject o = Box("Juremo", "JUREMO", x, y, 1.2f, 1.8f).gameObject;
        Controller(o);
        JuremoAI j = o.AddComponent<JuremoAI>();
        j.audio = o.AddComponent<AudioSource>();
        j.audio.clip = roar;
        o.AddComponent<GlobalPhysics>();
    }

    static ManagerScript Room(int size, bool should)
    {
        ManagerScript m = Thing("Manager", "MANAGER", 0, 0, 1, 1).AddComponent<ManagerScript>();
        m.size = size;
        m.should = should;
        m.thisClip = roomClip;
        // Every room gets its own camera, and Status finds it by the MainCamera tag.
        Thing("Camera", "MainCamera", 0, 0, 1, 1).AddComponent<CameraScript>();
        return m;
    }

    /// <summary>
    /// Click finds this object by its MENU tag.
    /// </summary>
    static void Buttons() => Thing("Buttons", "MENU", 0, 0, 1, 1).AddComponent<SceneManagerScript>();

    static void Menu()
    {
        GameObject g = Thing("GlobalManager", "Untagged", 0, 0, 1, 1);
        GlobalManagerScript gm = g.AddComponent<GlobalManagerScript>();
        gm.audio = g.AddComponent<AudioSource>();
        gm.bossClip = bossClip;
        Image blackout = Thing("Blackout", "BLACKOUT", 0, 0, 1, 1, g.transform).AddComponent<Image>();
        blackout.color = new Color(0, 0, 0, 0);
        blackout.enabled = false;
        // Status treats a box at -1200 or lower as hidden. The tests press E only once it sits at
        // -400.
        Transform box = Thing("TextBox", "TB1", 0, -1200, 1, 1, g.transform).transform;
        Thing("Text", "TB2", 0, 0, 1, 1, box).AddComponent<TMP_Text>();
        Thing("BoxSprite", "TB3", 0, 0, 1, 1, box).AddComponent<Image>();
        Buttons();
    }

    /// <summary>A ledge against the left wall for the rat, a low ceiling, and a side door to room 3.</summary>
    static void FirstRoom()
    {
        Room(1, true);
        Box("Floor", "SOLID", 0, -4.5f, 30, 1);
        Box("Wall", "SOLID", -10, 0, 1, 10);
        Box("Ledge", "SOLID", -7, -3.5f, 5, 1);
        Box("Ceiling", "SOLID", 3, -1.75f, 3, 1);
        Rat(-7, -2.58f);
        // This trigger pairs with room 3's trigger with ID 1, which leads back here. The two
        // triggers have opposite enterDir values.
        Trigger(9, -3.12f, 1, 2, 1, 3, 1, enterDir: 1);
        Player(0, -3.23f);
    }

    /// <summary>The side door back to room 2, a hole down to the arena under a lid (the gate), the cutscene trigger and Juremo.</summary>
    static void CutsceneRoom()
    {
        ManagerScript m = Room(2, true);
        Box("Floor", "SOLID", -10.5f, -4.5f, 9, 1);
        // If each box spans its scale, the two floors leave a gap from x -6 to -4.4. The 1.6-wide
        // lid centred on -5.2 fills that gap.
        Box("Floor", "SOLID", 5.3f, -4.5f, 19.4f, 1);
        Box("Wall", "SOLID", 13, 0, 1, 10);
        Transform toggle = Thing("Toggle", "Toggle", 0, 10, 1, 1).transform;
        // The Toggle sits at y 10 with unit scale, so the lid's world y is 10 - 14.5 = -4.5, level
        // with the floors.
        m.thatCollider = Box("Lid", "SOLID", -5.2f, -14.5f, 1.6f, 1, toggle);
        Trigger(-11, -3.12f, 1, 2, 1, 2, 1, enterDir: -1);
        // This trigger sits under the gap and leads to the arena's trigger with ID 3.
        Trigger(-5.2f, -6.5f, 1.6f, 1, 2, 4, 3, vertical: -1);
        // This trigger has no door numbers; only its cutscene flag is set.
        Trigger(0, -3, 1, 2, 0, 0, 0).cutscene = true;
        Juremo(3.5f, -3.08f);
        Player(0, 0);
    }

    /// <summary>The player drops in from above; a lid closes over the way in and a gate behind Juremo.</summary>
    static void Arena()
    {
        ManagerScript m = Room(3, false);
        Box("Floor", "SOLID", 0, -4.5f, 30, 1);
        Box("Wall", "SOLID", -13, 0, 1, 10);
        Box("Wall", "SOLID", 13, 0, 1, 10);
        Transform toggle = Thing("Toggle", "Toggle", 0, 0, 1, 1).transform;
        // With the Toggle at the origin, the lid starts at world y 16.5 and the gate at y 7.5,
        // both far above the floor.
        m.thatCollider = Box("Lid", "SOLID", -8, 16.5f, 3, 0.5f, toggle);
        m.thatCollider3 = Box("Gate", "SOLID", 6, 7.5f, 0.5f, 3, toggle);
        // This is the way back up, to the cutscene room's trigger with ID 2.
        Trigger(-8, 2.5f, 1, 1, 3, 3, 2, vertical: 1);
        Juremo(10, -3.08f);
        Player(0, 0);
    }

    static void GameOverRoom()
    {
        GameObject o = Thing("GameOverScreen", "GAMEOVER", 0, 0, 1, 1);
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<GameOverScreen>().sprites = gameOverSprites;
        Buttons();
    }

    /// <summary>The component T of the first object with this tag, or none.</summary>
    public static T Find<T>(string tag) => GameObject.FindGameObjectWithTag(tag) is GameObject o ? o.GetComponent<T>() : default;

    /// <summary>The current scene's button, as its OnClick would call it.</summary>
    public static void Click(int scene)
    {
        SceneManagerScript buttons = Find<SceneManagerScript>("MENU");
        if (buttons == null) Console.WriteLine("no button here");
        else buttons.changeScene(scene);
    }

    /// <summary>"KEYS N": holds KEYS (letters among A, D, W, E, or - for none) for N frames; "click N".</summary>
    public static void Run(string line)
    {
        // For example, "ad 30" holds A and D for 30 frames, "- 5" waits 5 frames, and "W" presses
        // W for one frame. "click x" falls through and fails the key check on its 'c'.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "click" && words.Length == 2 && int.TryParse(words[1], out int scene))
        {
            Click(scene);
            return;
        }
        int frames = 1;
        // The parse is tried only when a count is given; a single word keeps frames at 1. A
        // negative count passes and runs no frames.
        if (words.Length > 2 || words.Length == 2 && !int.TryParse(words[1], out frames)
            || words[0] != "-" && words[0].Any(k => !"ADWE".Contains(char.ToUpper(k))))
        {
            Console.WriteLine("commands: KEYS N (KEYS among A, D, W, E, or -), click N");
            return;
        }
        // Keys may repeat and may be lower case; each letter is parsed as the KeyCode of the same
        // name.
        KeyCode[] keys = words[0].Where(k => k != '-').Select(k => Enum.Parse<KeyCode>(char.ToUpper(k).ToString())).ToArray();
        for (int i = 0; i < frames; i++) Engine.Frame(keys);
    }

    public static string Status()
    {
        GlobalManagerScript gm = GlobalManagerScript.GlobalManager;
        string s = $"frame {Time.frameCount} scene {Engine.scene}";
        PlayerScript p = Find<PlayerScript>("PLAYER");
        // These numbers use the invariant culture set in Main, so the decimal point is always a
        // dot.
        if (p != null) s += $" | player {p.transform.position.x:0.00},{p.transform.position.y:0.00} hp {p.HP} {p.controller.anim.state}";
        CameraScript cam = Find<CameraScript>("MainCamera");
        if (cam != null) s += $" | camera {cam.transform.position.x:0.00}";
        TMP_Text text = Find<TMP_Text>("TB2");
        // The box counts as shown once raised above -1200. Only the typed part is printed: text
        // "Hello" with maxVisibleCharacters 2 gives "He", and the default of 99999 gives the whole
        // text.
        if (text.transform.parent.localPosition.y > -1200 && text.text != null)
            s += $" | \"{text.text.Substring(0, Math.Min(text.maxVisibleCharacters, text.text.Length))}\"";
        // With no clip assigned, the music field reads "none".
        s += $" | fade {gm.blackout.color.a:0.00} | music {gm.audio.clip?.name ?? "none"}";
        JuremoAI boss = Find<JuremoAI>("JUREMO");
        if (boss != null) s += $" | boss state {boss.state} hp {boss.HP}";
        ManagerScript m = Find<ManagerScript>("MANAGER");
        if (m != null) s += $" | enemies {m.EnemyList.Count}";
        SpriteRenderer screen = Find<SpriteRenderer>("GAMEOVER");
        if (screen != null) s += $" | {screen.sprite.name}";
        return s;
    }

    static void Main()
    {
        // This makes number formatting in Status and parsing in Run the same on every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        Console.WriteLine(Status());
        string line;
        // The loop ends at end of input, when ReadLine returns null.
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
            Console.WriteLine(Status());
        }
    }
}
