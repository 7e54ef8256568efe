// Stand-in for the Unity 4 engine's built-in components and assets (Renderer, MeshRenderer, MeshFilter,
// Material, Texture, Texture2D, Animation, AudioClip, AudioSource, Camera, Collider, Physics).
// Nothing is drawn or played: art and sound are blank placeholders with a name (and a length), and
// what plays is written to UnityHost.Log. Cameras are orthographic; colliders are boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's textures, materials, renderers, animation, audio, cameras and box colliders
    /// as plain state. A Renderer copies a material before handing it out. The orthographic Camera
    /// converts between world and screen points using UnityHost's screen size. Physics.Raycast
    /// tests each collider UnityHost lists as a box and keeps the nearest hit.
    /// </summary>
    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        internal Material()
        {
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (KeyValuePair<string, Vector2> p in source.m_offsets)
            {
                m_offsets[p.Key] = p.Value;
            }
            foreach (KeyValuePair<string, Texture> p in source.m_textures)
            {
                m_textures[p.Key] = p.Value;
            }
        }

        public Color color { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
        }
    }

    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private bool[] m_instanced = new bool[0];

        public bool enabled { get; set; } = true;

        /// <summary>
        /// The first material, made this renderer's own copy on first use (as Unity does).
        /// </summary>
        public Material material
        {
            get
            {
                if (m_materials.Length == 0)
                {
                    materials = new Material[] { new Material() };
                }
                Instance(0);
                return m_materials[0];
            }
            set
            {
                if (m_materials.Length == 0)
                {
                    materials = new Material[1];
                }
                m_materials[0] = value;
                m_instanced[0] = true;
            }
        }

        /// <summary>
        /// A copy of the array of this renderer's own materials; set it back as a whole.
        /// </summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_materials.Clone();
            }
            set
            {
                m_materials = (Material[])value.Clone();
                m_instanced = new bool[value.Length];
                for (int i = 0; i < m_instanced.Length; i++)
                {
                    m_instanced[i] = true;
                }
            }
        }

        private void Instance(int i)
        {
            if (!m_instanced[i] && m_materials[i] != null)
            {
                m_materials[i] = new Material(m_materials[i]);
            }
            m_instanced[i] = true;
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            Renderer r = (Renderer)clone;
            r.enabled = enabled;
            r.m_materials = (Material[])m_materials.Clone();
            r.m_instanced = new bool[m_materials.Length];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }

    public sealed class Animation : Behaviour
    {
        public WrapMode wrapMode { get; set; }

        /// <summary>
        /// Starts the named clip: nothing moves, the clip is written to UnityHost.Log.
        /// </summary>
        public bool Play(string animation)
        {
            UnityHost.Record("animation " + name + ": " + animation);
            // Returns true for any name, even one with no clip, whereas Unity's Animation.Play
            // returns false when the clip cannot be played.
            return true;
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            base.CopyTo(clone, copy);
            ((Animation)clone).wrapMode = wrapMode;
        }
    }

    public sealed class AudioClip : Object
    {
        private float m_length;

        public float length
        {
            get { return m_length; }
        }

        /// <summary>
        /// A silent clip of lengthSamples / frequency seconds.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, since nothing here ends the clip; in Unity it turns
            // false once a clip that does not loop has finished.
            isPlaying = clip != null;
            UnityHost.Record("play " + (clip != null ? clip.name : "(none)") + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip clip)
        {
            UnityHost.Record("play " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// An orthographic camera. Turned 90 degrees about x it looks down on the x/z plane (the card
    /// table); otherwise it looks along +z at the x/y plane (the UI). The screen is UnityHost's size.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in All())
                {
                    if (c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return All().ToArray(); }
        }

        private static List<Camera> All()
        {
            List<Camera> list = new List<Camera>();
            foreach (GameObject go in UnityHost.SceneObjects())
            {
                Camera c = go.GetComponent<Camera>();
                if (c != null && c.enabled && go.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        private bool LooksDown
        {
            get { return Math.Abs(transform.eulerAngles.x - 90f) < 1f; }
        }

        private float UnitsPerPixel
        {
            get { return 2f * orthographicSize / UnityHost.ScreenHeight; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float u = UnitsPerPixel;
            if (LooksDown)
            {
                return new Vector3(d.x / u + UnityHost.ScreenWidth / 2f, d.z / u + UnityHost.ScreenHeight / 2f, -d.y);
            }
            return new Vector3(d.x / u + UnityHost.ScreenWidth / 2f, d.y / u + UnityHost.ScreenHeight / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float u = UnitsPerPixel;
            float a = (position.x - UnityHost.ScreenWidth / 2f) * u;
            float b = (position.y - UnityHost.ScreenHeight / 2f) * u;
            if (LooksDown)
            {
                return transform.position + new Vector3(a, -position.z, b);
            }
            return transform.position + new Vector3(a, b, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / UnityHost.ScreenWidth, s.y / UnityHost.ScreenHeight, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * UnityHost.ScreenWidth, position.y * UnityHost.ScreenHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, LooksDown ? new Vector3(0f, -1f, 0f) : new Vector3(0f, 0f, 1f));
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            base.CopyTo(clone, copy);
            Camera c = (Camera)clone;
            c.orthographicSize = orthographicSize;
            c.cullingMask = cullingMask;
        }
    }

    /// <summary>
    /// A box collider: size and center in the object's local units, scaled by its world scale.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal void GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(s, center);
            Vector3 e = Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
            min = c - e;
            max = c + e;
        }

        internal bool Live
        {
            get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.IsPrefab; }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 amin, amax, bmin, bmax;
            GetBounds(out amin, out amax);
            other.GetBounds(out bmin, out bmax);
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        /// <summary>
        /// Distance along the ray to the box, or -1 when the ray misses it.
        /// </summary>
        internal float Hit(Ray ray)
        {
            Vector3 min, max;
            GetBounds(out min, out max);
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0f)
            {
                return -1f;
            }
            // A ray that starts inside the box hits it here at distance 0, whereas Unity's raycast
            // does not report a collider the ray starts inside.
            return Math.Max(near, 0f);
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            Collider c = (Collider)clone;
            c.enabled = enabled;
            c.isTrigger = isTrigger;
            c.center = center;
            c.size = size;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider along the ray within distance (triggers included, as in Unity 4).
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            Collider best = null;
            float bestT = float.PositiveInfinity;
            // No layer is left out here; Unity's overload without a mask skips colliders on the
            // Ignore Raycast layer.
            foreach (Collider c in UnityHost.Colliders())
            {
                float t = c.Hit(ray);
                if (t >= 0f && t <= distance && t < bestT)
                {
                    bestT = t;
                    best = c;
                }
            }
            hitInfo = best == null ? new RaycastHit() : new RaycastHit(ray.origin + ray.direction * bestT, best);
            return best != null;
        }
    }
}
