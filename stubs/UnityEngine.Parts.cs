// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Audio): physics,
// rendering, animation, audio and UI parts. Not Unity's code; plain data that the game's scripts
// read and write, with a small 2D physics step so bodies move, joints hold and triggers fire.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, drag, angularDrag = 0.05f, gravityScale = 1, mass = 1;
        public bool isKinematic;
        /// <summary>
        /// Velocity changes at once here, even on a kinematic body; Unity applies forces during the
        /// next physics step and kinematic bodies ignore them.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime / mass;
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
            Vector2 r = position - (Vector2)transform.position;
            angularVelocity += (r.x * force.y - r.y * force.x) * Time.fixedDeltaTime / mass * 180 / Mathf.PI;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Vector2 Size => Vector2.zero;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Extent { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) / 2; } }
        internal bool Contains(Vector2 p) => Math.Abs(p.x - Center.x) <= Extent.x && Math.Abs(p.y - Center.y) <= Extent.y;
        internal bool Overlaps(Collider2D o) =>
            Math.Abs(Center.x - o.Center.x) < Extent.x + o.Extent.x && Math.Abs(Center.y - o.Center.y) < Extent.y + o.Extent.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class HingeJoint2D : Joint2D
    {
        public Vector2 anchor, connectedAnchor;
    }

    public struct JointTranslationLimits2D
    {
        public float min, max;
    }

    /// <summary>On an object without a Rigidbody2D the anchor is a world point.</summary>
    public class SliderJoint2D : Joint2D
    {
        public Vector2 anchor;
        public float angle;
        public JointTranslationLimits2D limits = new JointTranslationLimits2D { min = -1e6f, max = 1e6f };
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<T> Live<T>() where T : Component =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToList();
        internal static IEnumerable<Collider2D> Colliders() => Live<Collider2D>().Where(c => c.enabled);

        internal static void Step(float dt)
        {
            var bodies = Live<Rigidbody2D>();
            var start = bodies.ToDictionary(b => b, b => (Vector2)b.transform.position);
            foreach (Rigidbody2D b in bodies.Where(b => !b.isKinematic))
            {
                b.velocity += gravity * b.gravityScale * dt;
                b.velocity *= 1 / (1 + b.drag * dt);
                b.angularVelocity *= 1 / (1 + b.angularDrag * dt);
                b.transform.position += (Vector3)(b.velocity * dt);
                b.transform.rotation = Quaternion.Euler(0, 0, b.angularVelocity * dt) * b.transform.rotation;
            }
            var jointed = new HashSet<Rigidbody2D>();
            var hinges = Live<HingeJoint2D>().Where(h => h.enabled && h.connectedBody).ToList();
            foreach (HingeJoint2D h in hinges)
            {
                h.connectedBody.transform.position = h.transform.TransformPoint(h.anchor) - h.connectedBody.transform.rotation * (Vector3)h.connectedAnchor;
                jointed.Add(h.connectedBody);
            }
            foreach (SliderJoint2D s in Live<SliderJoint2D>().Where(s => s.enabled && s.connectedBody))
            {
                Vector2 a = s.GetComponent<Rigidbody2D>() ? (Vector2)s.transform.TransformPoint(s.anchor) : s.anchor;
                float r = s.angle * Mathf.PI / 180;
                Vector2 dir = new Vector2(Mathf.Cos(r), Mathf.Sin(r));
                Vector2 d = (Vector2)s.connectedBody.transform.position - a;
                float along = Mathf.Clamp(d.x * dir.x + d.y * dir.y, s.limits.min, s.limits.max);
                Vector2 p = a + dir * along;
                s.connectedBody.transform.position = new Vector3(p.x, p.y, s.connectedBody.transform.position.z);
                jointed.Add(s.connectedBody);
            }
            // A body hinged to two others is refit between them: the bogies carry the train.
            foreach (var g in hinges.GroupBy(h => h.gameObject).Where(g => g.Count() >= 2))
            {
                HingeJoint2D h0 = g.ElementAt(0), h1 = g.ElementAt(1);
                Transform t = g.Key.transform;
                Vector2 p0 = h0.connectedBody.transform.position, p1 = h1.connectedBody.transform.position;
                Vector2 local = Vector3.Scale(h1.anchor - h0.anchor, t.lossyScale);
                float angle = (Mathf.Atan2(p1.y - p0.y, p1.x - p0.x) - Mathf.Atan2(local.y, local.x)) * 180 / Mathf.PI;
                t.rotation = Quaternion.Euler(0, 0, angle);
                Vector3 mid = t.TransformPoint((h0.anchor + h1.anchor) / 2) - t.position;
                t.position = new Vector3((p0.x + p1.x) / 2 - mid.x, (p0.y + p1.y) / 2 - mid.y, t.position.z);
                if (t.GetComponent<Rigidbody2D>()) jointed.Add(t.GetComponent<Rigidbody2D>());
            }
            foreach (Rigidbody2D b in jointed.Where(b => start.ContainsKey(b)))
                b.velocity = ((Vector2)b.transform.position - start[b]) / dt;
            Contacts();
        }

        static void Contacts()
        {
            var all = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all.Where(c => c.attachedRigidbody))
                foreach (Collider2D b in all)
                {
                    if (a == b || b.attachedRigidbody == a.attachedRigidbody || !a.Overlaps(b)) continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    // Only enter messages are sent, once when a pair first overlaps; Unity also
                    // sends stay and exit messages, and unlike Unity, overlapping solid colliders
                    // are never pushed apart here.
                    if (!now.Add(pair) || touching.Contains(pair)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Send(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
                        if (pair.Item2) Engine.Send(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
                    }
                    else
                    {
                        Engine.Send(pair.Item1.gameObject, "OnCollisionEnter2D", new Collision2D { collider = pair.Item2 });
                        if (pair.Item2) Engine.Send(pair.Item2.gameObject, "OnCollisionEnter2D", new Collision2D { collider = pair.Item1 });
                    }
                }
            touching = now;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public Color backgroundColor;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
        float Unit => pixelHeight / (2 * orthographicSize);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - pixelWidth / 2f) / Unit, transform.position.y + (p.y - pixelHeight / 2f) / Unit, transform.position.z + p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) * Unit + pixelWidth / 2f, (p.y - transform.position.y) * Unit + pixelHeight / 2f, p.z - transform.position.z);
    }

    public class Texture : Object
    {
        public int width, height;
    }

    /// <summary>Pixels kept in memory, row by row from the bottom, as Unity reads them.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Color GetPixel(int x, int y) => pixels[x + y * width];
        public void SetPixel(int x, int y, Color c) => pixels[x + y * width] = c;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            Color[] r = new Color[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++) r[i + j * w] = pixels[x + i + (y + j) * width];
            return r;
        }
        public void SetPixels(Color[] c) => pixels = (Color[])c.Clone();
        /// <summary>
        /// Does nothing in this stub; in Unity, Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public void SetVector(string n, Vector4 v) => vectors[n] = v;
        public Vector4 GetVector(string n) => vectors.TryGetValue(n, out Vector4 v) ? v : default;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial = new Material();
        /// <summary>
        /// Reads and writes the shared material itself; Unity's material getter gives the renderer
        /// its own copy, so a change here reaches every user of sharedMaterial.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Keeps the parameters that scripts set; no animation is played.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters[n] = false;
        public bool GetBool(string n) => parameters.TryGetValue(n, out object v) && v is bool b && b;
        public int GetInteger(string n) => parameters.TryGetValue(n, out object v) && v is int i ? i : 0;
        public float GetFloat(string n) => parameters.TryGetValue(n, out object v) && v is float f ? f : 0;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object
    {
        public float length = 1;
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Plays nothing: each clip started is written to Engine.sounds.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public int priority = 128;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; if (clip != null) Engine.sounds.Add(clip.name); }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { if (c != null) Engine.sounds.Add(c.name); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true is returned; Unity returns false for a name that is not an
        /// exposed parameter.
        /// </summary>
        public bool SetFloat(string n, float v) { values[n] = v; return true; }
        public bool GetFloat(string n, out float v) => values.TryGetValue(n, out v);
    }
}

namespace UnityEngine.UI
{
    public class RectTransform
    {
        internal Transform owner;
        public Vector2 anchoredPosition
        {
            get => owner.localPosition;
            set => owner.localPosition = new Vector3(value.x, value.y, owner.localPosition.z);
        }
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        /// <summary>
        /// A new RectTransform is made on each read, unlike Unity, where rectTransform is the
        /// object's own transform.
        /// </summary>
        public RectTransform rectTransform => new RectTransform { owner = transform };
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}
