// Stand-in for the game engine (UnityEngine): the plain renderer, animation and sound. Nothing is
// drawn or played; each member keeps or computes what the game reads back (materials copied on
// first read, render textures, cameras, lines, particles, probes, gizmo lines, animator parameters
// and state time, audio play time).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Sprite : Object { }
    public class Avatar : Object { }
    public class AvatarMask : Object { }

    public enum RenderTextureFormat { Default, R8 }

    public class RenderTexture : Texture
    {
        internal static readonly List<RenderTexture> temporaries = new List<RenderTexture>();
        public RenderTextureFormat format { get; set; }
        /// <summary>What was last copied in.</summary>
        public Texture blitSource { get; internal set; }

        internal RenderTexture(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }
        public bool Create() => true;

        public static RenderTexture GetTemporary(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = new RenderTexture(width, height, depth, format);
            temporaries.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture rt)
        {
            temporaries.Remove(rt);
            rt.destroyed = true;
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Unlike Unity, which draws the source into dest through the material (or onto the screen
        /// when dest is null), nothing is drawn here: the material is ignored and dest only records
        /// the source in blitSource.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
            if (dest == null) return;
            dest.blitSource = source;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        internal Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }
        public float GetFloat(string n) => floats.TryGetValue(n, out float f) ? f : 0f;
        public void SetFloat(string n, float v) => floats[n] = v;
        public Texture GetTexture(string n) => textures.TryGetValue(n, out Texture t) ? t : null;
        public void SetTexture(string n, Texture t) => textures[n] = t;
    }

    public class Renderer : Component
    {
        bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own material: a copy of the shared one is made on first read.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public int positionCount
        {
            get => positions.Count;
            set { while (positions.Count < value) positions.Add(Vector3.zero); if (positions.Count > value) positions.RemoveRange(value, positions.Count - value); }
        }
        /// <summary>
        /// Unlike Unity, which rejects an index at or past positionCount, this stub grows the list
        /// to index + 1, filling the new slots with zero.
        /// </summary>
        public void SetPosition(int index, Vector3 p)
        {
            if (index >= positionCount) positionCount = index + 1;
            positions[index] = p;
        }
        public Vector3 GetPosition(int index) => positions[index];
        /// <summary>
        /// Unlike Unity, where SetColors sets both the start and the end colour, the end colour is
        /// dropped here because this stub keeps only startColor.
        /// </summary>
        public void SetColors(Color start, Color end) => startColor = start;
    }

    public class ParticleSystem : Component
    {
        public int emitted { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public float startRotation { get; set; }
        public void Emit(int count) => emitted += count;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public Rect pixelRect { get; set; } = new Rect(0, 0, 1280, 720);
        /// <summary>The replacement shader of the last RenderWithShader and how many times it ran.</summary>
        public Shader replacementShader { get; private set; }
        public int renders { get; private set; }

        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

        public void CopyFrom(Camera other)
        {
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask;
            targetTexture = other.targetTexture;
            projectionMatrix = other.projectionMatrix;
            pixelRect = other.pixelRect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// Unlike Unity, which renders the scene with the replacement shader, this stub only
        /// records the shader and counts the call. It also clears any blitSource left on the target
        /// texture, and it ignores the tag.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            renders++;
            if (targetTexture != null) targetTexture.blitSource = null;
        }
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class LightProbes : Object
    {
        Rendering.SphericalHarmonicsL2[] baked = new Rendering.SphericalHarmonicsL2[0];
        public Vector3[] positions { get; set; } = new Vector3[0];
        public int count => positions.Length;
        /// <summary>Reading gives a copy; writing stores the probes.</summary>
        public Rendering.SphericalHarmonicsL2[] bakedProbes
        {
            get => baked.Select(p => p.Copy()).ToArray();
            set => baked = value.Select(p => p.Copy()).ToArray();
        }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public static class Gizmos
    {
        internal static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();
        public static Color color { get; set; } = Color.white;
        /// <summary>The lines drawn so far (stand-in: the editor would show them).</summary>
        public static IReadOnlyList<(Vector3 from, Vector3 to, Color color)> Lines => lines;
        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to, color));
        /// <summary>
        /// Unlike Unity, whose wire sphere shows circles around all three axes, this stub draws
        /// only one ring, flat in the x-z plane. The ring is built from 24 lines, each spanning 15
        /// degrees.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
            for (int i = 0; i < 24; i++)
            {
                float a = i * Mathf.PI / 12, b = (i + 1) * Mathf.PI / 12;
                DrawLine(center + new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * radius, center + new Vector3(Mathf.Cos(b), 0, Mathf.Sin(b)) * radius);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour, IFrameUpdated
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        string state = "";
        float stateTime;

        public bool GetBool(string n) => bools.TryGetValue(n, out bool b) && b;
        public void SetBool(string n, bool v) => bools[n] = v;
        public void SetInteger(string n, int v) => ints[n] = v;
        public void SetFloat(string n, float v) => floats[n] = v;
        /// <summary>
        /// Unity sets a trigger parameter that a state machine consumes. Here the state never
        /// changes, and the trigger only sets the flag and restarts the state time at zero.
        /// </summary>
        public void SetTrigger(string n) { bools[n] = true; stateTime = 0; }
        public void ResetTrigger(string n) => bools[n] = false;
        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1 : 0;
        public void SetLayerWeight(int layer, float w) => weights[layer] = w;
        /// <summary>
        /// Unity gives a normalizedTime that is a fraction of the clip's length. This stub's
        /// normalizedTime is the seconds since the last SetTrigger, added up from Time.deltaTime,
        /// and its state name is always empty.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, normalizedTime = stateTime };
        public bool IsInTransition(int layer) => false;
        void IFrameUpdated.FrameUpdate() => stateTime += Time.deltaTime;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour, IFrameUpdated
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        float time;
        public bool isPlaying => playing && !paused;

        public void Play()
        {
            if (!paused) time = 0;
            playing = clip != null;
            paused = false;
        }
        public void Pause() => paused = true;
        void Stop() { playing = paused = false; time = 0; }

        void IFrameUpdated.FrameUpdate()
        {
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            if (time >= clip.length)
            {
                if (loop) time %= Math.Max(clip.length, 1e-3f);
                else Stop();
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Order-2 spherical harmonics, 3 colour channels by 9 coefficients.</summary>
    public struct SphericalHarmonicsL2
    {
        float[] c;
        float[] C => c ??= new float[27];
        public float this[int rgb, int coefficient]
        {
            get => C[rgb * 9 + coefficient];
            set => C[rgb * 9 + coefficient] = value;
        }
        internal SphericalHarmonicsL2 Copy() => new SphericalHarmonicsL2 { c = (float[])C.Clone() };
        public void Clear() => Array.Clear(C, 0, 27);

        public void AddAmbientLight(Color color)
        {
            // A constant colour only has the first (constant) coefficient.
            C[0] += color.r; C[9] += color.g; C[18] += color.b;
        }

        public void AddDirectionalLight(Vector3 direction, Color color, float intensity)
        {
            Vector3 d = direction.normalized;
            float[] basis =
            {
                0.2820948f, 0.4886025f * d.y, 0.4886025f * d.z, 0.4886025f * d.x,
                1.0925484f * d.x * d.y, 1.0925484f * d.y * d.z, 0.3153916f * (3 * d.z * d.z - 1),
                1.0925484f * d.x * d.z, 0.5462742f * (d.x * d.x - d.y * d.y)
            };
            for (int k = 0; k < 9; k++)
            {
                C[k] += basis[k] * color.r * intensity;
                C[9 + k] += basis[k] * color.g * intensity;
                C[18 + k] += basis[k] * color.b * intensity;
            }
        }
    }
}
