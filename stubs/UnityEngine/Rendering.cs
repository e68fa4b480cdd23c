// Stand-in for the Unity engine's rendering, animation, camera and audio components. Nothing is drawn
// and nothing sounds: each keeps the state that the game sets and reads. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.Live())
                    if (g.activeInHierarchy && g.CompareTag("MainCamera") && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height, tan = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (2 * p.x / Screen.width - 1), y = (2 * p.y / Screen.height - 1);
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0), transform.forward);
            return new Ray(transform.position, transform.rotation * new Vector3(x * tan * aspect, y * tan, 1));
        }
    }

    public class AudioListener : Behaviour { }

    /// <summary>Keeps its parameters and the state last played. A state's clip events fire at
    /// their time while it plays; playing the state that plays already goes on with it, as in Unity,
    /// and a deactivated animator is back at no state.</summary>
    public class Animator : MonoBehaviour
    {
        readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        [System.NonSerialized] public List<(string state, float time, string function, object argument, GameObject receiver)> Events = new List<(string, float, string, object, GameObject)>();
        [System.NonSerialized] int mPlay;
        /// <summary>The state that the animator plays as it is enabled, as its controller's default.</summary>
        public string DefaultState;
        /// <summary>The last state that Play asked for.</summary>
        public string CurrentState { get; private set; }

        /// <summary>An event of a state's clip, as the editor sets it: the function that the clip
        /// calls at that time, on the receiver (the animator's object by default).</summary>
        public void AddEvent(string state, float time, string function, object argument = null, GameObject receiver = null)
        {
            Events.Add((state, time, function, argument, receiver));
        }

        public void Play(string state, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (state == CurrentState && float.IsNegativeInfinity(normalizedTime)) return;
            CurrentState = state;
            int play = ++mPlay;
            foreach (var e in Events)
            {
                if (e.state != state) continue;
                var ev = e;
                Engine.After(ev.time, () =>
                {
                    GameObject target = ev.receiver ?? gameObject;
                    if (this && mPlay == play && target && target.activeInHierarchy)
                        target.SendMessage(ev.function, ev.argument, SendMessageOptions.DontRequireReceiver);
                });
            }
        }

        void OnEnable()
        {
            if (DefaultState != null) Play(DefaultState);
        }

        void OnDisable()
        {
            CurrentState = null;
            mPlay++;
        }

        public void SetBool(string name, bool value) { mParameters[name] = value; }
        public void SetTrigger(string name) { mParameters[name] = true; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public string LastPlayed { get; private set; }
        public bool Play(string animation) { LastPlayed = animation; isPlaying = true; return true; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get { return isPlaying ? 1 : 0; } }
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
    }

    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) { color = source.color; mainTextureOffset = source.mainTextureOffset; }
        public void SetTextureOffset(string name, Vector2 offset) { mainTextureOffset = offset; }
    }

    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); }

    public class Renderer : Component
    {
        [SerializeField] bool mEnabled = true;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public Material sharedMaterial = new Material();
        [System.NonSerialized] Material mOwn;
        public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get { if (mOwn == null) mOwn = new Material(sharedMaterial); return mOwn; }
            set { mOwn = value; }
        }
    }
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Vector3[] Positions = new Vector3[8];
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= Positions.Length) System.Array.Resize(ref Positions, index + 1);
            Positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer { public void Clear() { } }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot that the mixer last moved to.</summary>
        public static AudioMixerSnapshot Current { get; private set; }
        public void TransitionTo(float timeToReach) { Current = this; }
    }
}
