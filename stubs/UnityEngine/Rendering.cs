// Stand-in for the Unity engine: rendering holders (renderers, materials, shaders, textures, sprites, particles).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _materials = new Material[0];

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        // As in Unity: the first read gives this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    return null;
                }
                _materials[0] = OwnCopy(_materials[0]);
                return _materials[0];
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    _materials[i] = OwnCopy(_materials[i]);
                }
                return (Material[])_materials.Clone();
            }
        }

        private Material OwnCopy(Material shared)
        {
            if (shared == null || shared._owner == this)
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            copy._owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        private Dictionary<int, Vector2> _offsets = new Dictionary<int, Vector2>();

        // The renderer that made this copy through Renderer.material.
        internal Renderer _owner;

        // Nothing is drawn, so the shader is not kept.
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _floats = new Dictionary<int, float>(source._floats);
            _offsets = new Dictionary<int, Vector2>(source._offsets);
        }

        public void SetFloat(int nameID, float value) { _floats[nameID] = value; }
        public float GetFloat(string name) { return Get(_floats, Shader.PropertyToID(name), 0f); }

        public void SetTextureOffset(string name, Vector2 value) { _offsets[Shader.PropertyToID(name)] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(_offsets, Shader.PropertyToID(name), Vector2.zero); }

        private static T Get<T>(Dictionary<int, T> values, int id, T fallback)
        {
            T value;
            return values.TryGetValue(id, out value) ? value : fallback;
        }
    }

    public class Shader : Object
    {
        private static Dictionary<string, Shader> _registered = new Dictionary<string, Shader>();
        private static Dictionary<string, int> _propertyIDs = new Dictionary<string, int>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        // Host API: makes Shader.Find return a shader for this name.
        public static void Register(string name)
        {
            if (!_registered.ContainsKey(name))
            {
                _registered[name] = new Shader(name);
            }
        }

        /// <summary>
        /// Only names passed to Register are found here. Unity also finds shaders included in the
        /// build and gives null only for names it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            return _registered.TryGetValue(name, out shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!_propertyIDs.TryGetValue(name, out id))
            {
                id = _propertyIDs.Count + 1;
                _propertyIDs[name] = id;
            }
            return id;
        }

        // Called by EngineHost.Reset.
        internal static void ForgetRegistered()
        {
            _registered.Clear();
        }
    }

    public class Texture2D : Object
    {
        private readonly int _width;
        private readonly int _height;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width { get { return _width; } }
        public int height { get { return _height; } }
    }

    // The area of a texture a sprite uses; nothing here reads it back.
    public struct Rect
    {
        /// <summary>
        /// The values are dropped here, unlike Unity's Rect, which keeps x, y, width and height.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    // Nothing is drawn: a sprite only stands for its picture.
    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }

    // Set like serialized fields. It plays on awake, counted from the first IsAlive call (no lifecycle
    // for engine components); alive while emitting and for one particle lifetime after.
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private float _startLifetime = 5f;
        [SerializeField] private bool _playOnAwake = true;
        private bool _started;
        private float _emitEnd = float.NegativeInfinity;

        public bool IsAlive(bool withChildren = true)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
            foreach (ParticleSystem system in systems)
            {
                if (Time.time < system.EmitEnd() + system._startLifetime)
                {
                    return true;
                }
            }
            return false;
        }

        private float EmitEnd()
        {
            if (!_started && _playOnAwake)
            {
                _emitEnd = _loop ? float.PositiveInfinity : Time.time + _duration;
            }
            _started = true;
            return _emitEnd;
        }
    }
}

namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
    }
}
