// Stand-in for Unity 4's UnityEngine (not the real engine): rendering types that only hold values (Renderer, SpriteRenderer, Sprite, Texture, Material, Shader, TrailRenderer, Animator, AnimationClip, Gizmos).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _material;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // Each renderer has its own material instance, made on first use.
        public Material material
        {
            get
            {
                // Unity copies the renderer's shared material on first access and names the copy
                // after that material. This stub has no shared material, so it makes a new one
                // with no shader and names it after the renderer instead.
                if (_material == null)
                {
                    _material = new Material((Shader)null);
                    _material.name = name + " (Instance)";
                }
                return _material;
            }
            set { _material = value; }
        }

        public string sortingLayerName { get; set; }

        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            Renderer r = (Renderer)source;
            _material = r._material == null ? null : new Material(r._material);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        // Driver helper: a blank sprite with a blank 1x1 texture of the same name.
        public static Sprite Create(string name)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.name = name;
            Sprite sprite = new Sprite();
            sprite.name = name;
            sprite.texture = texture;
            return sprite;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                int id;
                if (!_ids.TryGetValue(name, out id))
                {
                    id = _ids.Count + 1;
                    _ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = new Color(1f, 1f, 1f, 1f);
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (KeyValuePair<int, Texture> pair in source._textures)
            {
                _textures[pair.Key] = pair.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color { get; set; }

        public void SetTexture(int nameID, Texture value)
        {
            _textures[nameID] = value;
        }
    }

    public sealed class Animator : Behaviour
    {
    }

    public sealed class AnimationClip : Object
    {
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// The empty body draws nothing in this stub, unlike Unity, which draws the line in the
        /// Scene view when called from OnDrawGizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
