// Stand-in for Unity's rendering, animation and sound output components (Camera, renderers, Material,
// TextMesh, Collider, Animation, AudioSource, Sprite, Font): they keep the values set on them and draw,
// animate or play nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A camera; its viewport follows Screen.</summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>Viewport as fractions of the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public int pixelWidth => (int)pixelRect.width;

        public int pixelHeight => (int)pixelRect.height;

        /// <summary>Screen pixels to world, as an orthographic camera sees them; z is the distance ahead.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            float u = (position.x - pixels.x) / pixels.width * 2f - 1f;
            float v = (position.y - pixels.y) / pixels.height * 2f - 1f;
            var local = new System.Numerics.Vector3(u * orthographicSize * pixels.width / pixels.height, v * orthographicSize, position.z);
            System.Numerics.Vector3 world = System.Numerics.Vector3.Transform(local, transform.World);
            return new Vector3(world.X, world.Y, world.Z);
        }

        /// <summary>The ray through a screen point, along the camera's view.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - origin);
        }
    }

    /// <summary>Draws a GameObject; here it only keeps its material and whether it is shown.</summary>
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material
        {
            get => _material ?? (_material = new Material());
            set => _material = value;
        }

        public Material[] materials => new[] { material };

        internal override void OnCloned()
        {
            _material = _material?.Copy();
        }
    }

    /// <summary>Renders a mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Renders a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>Renders a sprite.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>Renders a line.</summary>
    public class LineRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
    }

    /// <summary>3D text.</summary>
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public Font font { get; set; }
    }

    /// <summary>Shape for hit tests: a box in its object's local space, as the host sets it (Physics).</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }
    }

    /// <summary>Shader values by property name; color is "_Color" and mainTexture is "_MainTex".</summary>
    public class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        internal Material()
        {
        }

        public Color color
        {
            get => _colors.TryGetValue("_Color", out Color value) ? value : Color.white;
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => _textures.TryGetValue("_MainTex", out Texture value) ? value : null;
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureOffset { get; set; }

        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        internal Material Copy()
        {
            var copy = (Material)MemberwiseClone();
            copy._colors = new Dictionary<string, Color>(_colors);
            copy._textures = new Dictionary<string, Texture>(_textures);
            return copy;
        }
    }

    /// <summary>An image for a SpriteRenderer; only the scene provides them.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    /// <summary>A font.</summary>
    public sealed class Font : Object
    {
        private Font()
        {
        }

        /// <summary>A font named after the first of the given system fonts; nothing is drawn with it here.</summary>
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            return new Font { _name = fontnames.FirstOrDefault() ?? "" };
        }

        /// <summary>The material that draws this font's glyphs.</summary>
        public Material material { get; } = new Material();
    }

    /// <summary>Plays animation clips; here it only keeps the states of clips by name.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => _states.TryGetValue(name, out AnimationState state) ? state : _states[name] = new AnimationState();

        /// <summary>Nothing is animated here.</summary>
        public void Blend(string animation)
        {
        }

        /// <summary>Nothing is animated here.</summary>
        public void Stop(string name)
        {
        }

        public IEnumerator GetEnumerator() => _states.Values.ToList().GetEnumerator();
    }

    /// <summary>The playing state of one clip.</summary>
    public class AnimationState
    {
        internal AnimationState()
        {
        }

        public int layer { get; set; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public float weight { get; set; }
    }

    /// <summary>A sound source; it plays nothing here.</summary>
    public sealed class AudioSource : Behaviour
    {
        /// <summary>True from Play until Pause or Stop; nothing is heard.</summary>
        public bool isPlaying { get; private set; }

        public AudioClip clip { get; set; }

        /// <summary>Playback position in seconds.</summary>
        public float time { get; set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public bool playOnAwake { get; set; } = true;

        public float volume { get; set; } = 1f;
    }
}
