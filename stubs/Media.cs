// Stand-ins for what can't be seen or heard here (Unity's renderer, audio, animation and UI, and
// the TextMeshPro and Cinemachine packages): plain records of what the game asked for, readable by
// the host. Sprites and clips are blank placeholders with a name.
using System.Collections.Generic;
using EngineHost;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1;
        public AudioClip clip;

        public bool isPlaying { get; private set; }
        /// <summary>How many times Play was called: the host's record of what was heard.</summary>
        public int plays { get; private set; }

        public void Play()
        {
            isPlaying = true;
            plays++;
        }

        public void Pause() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>The state that Play last started.</summary>
        public string state { get; private set; }

        public void Play(string stateName) => state = stateName;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    /// <summary>An orthographic camera: its size is half the view's height in world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect,
                centre.y + (position.y / pixelHeight - 0.5f) * 2 * orthographicSize, position.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>The host wires its listeners, as a scene's inspector does.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: see Engine.SceneBuilder.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        public string text;
        public bool enableAutoSizing;
        public float fontSize = 36;

        /// <summary>Nothing is laid out here, so auto-sizing leaves fontSize as it is.</summary>
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Transform Follow;
        public LensSettings m_Lens;
    }
}

// The game names this namespace in a using line and uses none of it; a namespace is only seen
// through a type in it.
namespace AdventureGame.Dialogue
{
    internal static class Placeholder
    {
    }
}
