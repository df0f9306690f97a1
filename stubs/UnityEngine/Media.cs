// Stand-in for the Unity engine, not Unity itself: animation, sound, sprites, UI, text and scene
// loading. Nothing is drawn or heard: each part records what the scripts asked of it.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>Records the state last played.</summary>
    public class Animator : Behaviour
    {
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    /// <summary>Records how often it was played; the clip it plays is its clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int plays;
        public void Play() => plays++;
    }

    /// <summary>A named blank placeholder: no sound.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>A named blank placeholder: no art.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the start of the next frame, from the builder registered for this index.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
    }
}

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : Behaviour
    {
        public string text;
        public int maxVisibleCharacters = 99999;
        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = text?.Length ?? 0 };
    }
}
