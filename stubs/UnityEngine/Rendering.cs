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

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; }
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
            set { sharedMaterial = value; }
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
            set { sharedMaterials = value; }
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
        private Shader _shader;
        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        private Dictionary<int, Vector2> _offsets = new Dictionary<int, Vector2>();

        // The renderer that made this copy through Renderer.material.
        internal Renderer _owner;

        public Material(Shader shader)
        {
            _shader = shader;
        }

        public Material(Material source)
        {
            _shader = source._shader;
            name = source.name;
            _floats = new Dictionary<int, float>(source._floats);
            _offsets = new Dictionary<int, Vector2>(source._offsets);
        }

        public Shader shader { get { return _shader; } set { _shader = value; } }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { _floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(_floats, nameID, 0f); }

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

    public class Texture : Object
    {
        internal int _width;
        internal int _height;

        public int width { get { return _width; } }
        public int height { get { return _height; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }
    }

    // The area of a texture a sprite uses.
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x { get { return _x; } }
        public float y { get { return _y; } }
        public float width { get { return _width; } }
        public float height { get { return _height; } }
    }

    public class Sprite : Object
    {
        private Texture2D _texture;

        private Sprite()
        {
        }

        public Texture2D texture { get { return _texture; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite._texture = texture;
            return sprite;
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
