// Stand-in for UnityEngine's drawing components (renderers, particles, text mesh, canvas, audio source, gizmos): they hold their settings; nothing is drawn or played, but a camera's canvas is kept in front of its camera.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public Material material { get; set; }

        // A renderer without a shape of its own takes no room at its position.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Vector2 _size;

        public Color color { get; set; } = Color.white;

        // Assigning a sprite sets size to the sprite's size in world units.
        public Sprite sprite
        {
            get { return _sprite; }
            set
            {
                _sprite = value;
                _size = value != null ? (Vector2)value.bounds.size : Vector2.zero;
            }
        }

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        // Axis-aligned, from the sprite's box scaled by the transform (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                if (_sprite == null)
                {
                    return base.bounds;
                }
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.TransformPoint(_sprite.bounds.center);
                return new Bounds(center, new Vector3(_size.x * Math.Abs(scale.x), _size.y * Math.Abs(scale.y), 0f));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }
    }

    // No particles are simulated: Play and Stop have nothing to start or stop.
    public class ParticleSystem : Component
    {
        private MinMaxGradient _startColor = new MinMaxGradient(Color.white);

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        // As in Unity, a copy of the module still changes its particle system.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        private Font _font;

        public string text { get; set; } = "";

        // Arial until another font is set, as for a text mesh made in the editor.
        public Font font
        {
            get { return _font ?? (_font = Resources.GetBuiltinResource<Font>("Arial.ttf")); }
            set { _font = value; }
        }

        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public bool richText { get; set; } = true;
        public float tabSize { get; set; } = 4f;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }

        /// <summary>
        /// Where Unity keeps a root Screen Space - Camera canvas as it draws, each frame: planeDistance in front of its
        /// camera, facing it, one unit to a pixel of the camera's view.
        /// </summary>
        internal static void FollowCameras()
        {
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                Camera camera = canvas.worldCamera;
                if (canvas.enabled && canvas.renderMode == RenderMode.ScreenSpaceCamera && camera != null && canvas.rootCanvas == canvas)
                {
                    canvas.transform.position = camera.transform.position + camera.transform.forward * canvas.planeDistance;
                    canvas.transform.rotation = camera.transform.rotation;
                    canvas.transform.localScale = Vector3.one * (2f * camera.orthographicSize / camera.pixelHeight);
                }
            }
        }

        /// <summary>The topmost canvas above this one (itself if none), whose camera its nested canvases share.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    root = t.GetComponent<Canvas>() ?? root;
                }
                return root;
            }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public class CanvasRenderer : Component
    {
        private Texture _texture;

        public void SetTexture(Texture texture)
        {
            _texture = texture;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        // There is no sound device here.
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
