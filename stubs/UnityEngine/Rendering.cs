// Stand-in for the Unity engine: meshes, renderers, camera, animation, particles and sound keep the state set on them; nothing is drawn or heard, and sounds print a line.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        /// <summary>
        /// Both do nothing here, while Unity computes the mesh's normals and bounds.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Material : Object
    {
        internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class Sprite : Object { }

    public class Camera : Component
    {
        public Color backgroundColor;

        public static Camera main
        {
            // Any live object with this tag and a Camera counts, unlike Unity, which also requires
            // the camera to be enabled.
            get { return Engine.objects.Where(g => g.live && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class Animator : Component
    {
        public float speed = 1;
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal bool stopped;

        /// <summary>
        /// Values are only stored and no state machine reads them, so speed and Stop change nothing
        /// else either, unlike Unity's Animator.
        /// </summary>
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void Stop() { stopped = true; }
    }

    public class AnimationCurve
    {
        float startTime, startValue, endTime, endValue;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { startTime = timeStart, startValue = valueStart, endTime = timeEnd, endValue = valueEnd };
        }

        public float Evaluate(float time) { return Mathf.Lerp(startValue, endValue, Mathf.InverseLerp(startTime, endTime, time)); }
    }

    public class ParticleSystem : Component
    {
        internal int emitted;

        public void Emit(int count) { emitted += count; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("(music plays)");
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log("(music stops)");
        }

        public void PlayOneShot(AudioClip clip) { Debug.Log("(sound: " + clip.name + ")"); }
    }
}
