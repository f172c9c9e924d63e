// Stand-in for Unity's rendering types (Renderer, MeshRenderer, TrailRenderer, Material, Shader, Texture, Texture2D, Font, Gizmos):
// they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        DXT1 = 10,
    }

    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            // With no material assigned, this creates one blank material and keeps returning that
            // same object; Unity's getter hands out an instanced copy of the renderer's shared
            // material.
            get { return _material ?? (_material = new Material(null)); }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This stub always returns a new shader with the requested name, for any name; Unity's
            // Shader.Find returns null when no shader of that name exists.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        // A blank placeholder, for Resources.Load when no art stands behind a path.
        Material() : this(null)
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "Default-Material";
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        // A blank 4x4 placeholder, for Resources.Load when no art stands behind a path.
        Texture2D() : this(4, 4, TextureFormat.RGB24, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // The format and mipmap arguments are ignored here and only the size is kept; Unity's
            // texture keeps its format and mipmap chain.
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = Math.Max(w, 0);
            height = Math.Max(h, 0);
        }

        // Nothing is rendered, so there are no screen pixels to read.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Apply uploads the changed pixels to the graphics
        /// card.
        /// </summary>
        public void Apply()
        {
        }

        // Reads the size from a PNG or JPEG header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h))
            {
                Resize(8, 8);
                return false;
            }
            Resize(w, h);
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
            {
                return false;
            }
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    var marker = d[i + 1];
                    var length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class Font : Object
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
