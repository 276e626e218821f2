// Stand-in for UnityEngine's assets and Resources: text assets come from Resources/ beside the binary; art is blank placeholders
// (opaque white, a brush's clear).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine.U2D;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width;
        internal int _height;

        public int width { get { return _width; } }
        public int height { get { return _height; } }
    }

    // Pixels are kept row by row from the bottom left, as in Unity; until something writes them,
    // every pixel is opaque white (a blank texture).
    public class Texture2D : Texture
    {
        private Color[] _pixels;
        private readonly TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored, so there are no mip levels as Unity would make; the format is kept
        /// only for EncodeToPNG, where RGB24 drops alpha.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            _format = textureFormat;
        }

        private Color[] Pixels
        {
            get
            {
                if (_pixels == null)
                {
                    _pixels = new Color[_width * _height];
                    for (int i = 0; i < _pixels.Length; i++)
                    {
                        _pixels[i] = Color.white;
                    }
                }
                return _pixels;
            }
        }

        // Coordinates outside the texture repeat, Unity's default wrap mode.
        public Color GetPixel(int x, int y)
        {
            if (_pixels == null || _width == 0 || _height == 0)
            {
                return Color.white;
            }
            x = ((x % _width) + _width) % _width;
            y = ((y % _height) + _height) % _height;
            return _pixels[y * _width + x];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] block = new Color[blockWidth * blockHeight];
            Color[] pixels = Pixels;
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(pixels, (y + row) * _width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Color[] pixels = Pixels;
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * _width + x, blockWidth);
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
        }

        /// <summary>
        /// Empty here: Unity's Apply uploads the CPU pixels to the GPU (rebuilding mipmaps by
        /// default); with no GPU copy in this stub, reads already see SetPixels.
        /// </summary>
        public void Apply()
        {
        }

        // Nothing is rendered here, so the pixels read from the active render target are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = Math.Min((int)source.width, _width - destX), h = Math.Min((int)source.height, _height - destY);
            Color[] pixels = Pixels;
            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    pixels[(destY + row) * _width + destX + col] = Color.black;
                }
            }
        }

        // A plain PNG: 8-bit RGB or RGBA, no filtering, one zlib stream.
        public byte[] EncodeToPNG()
        {
            bool alpha = _format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] line = new byte[1 + _width * channels];
                for (int y = _height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < _width; x++)
                    {
                        Color c = GetPixel(x, y);
                        int o = 1 + x * channels;
                        line[o] = ToByte(c.r);
                        line[o + 1] = ToByte(c.g);
                        line[o + 2] = ToByte(c.b);
                        if (alpha)
                        {
                            line[o + 3] = ToByte(c.a);
                        }
                    }
                    z.Write(line, 0, line.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)_width);
            WriteBigEndian(header, 4, (uint)_height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Takes the size of a PNG or JPEG image; the pixels stay blank (no decoding).
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            if (w <= 0 || h <= 0)
            {
                return false;
            }
            _width = w;
            _height = h;
            _pixels = null;
            return true;
        }

        protected internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy._pixels = _pixels == null ? null : (Color[])_pixels.Clone();
            return copy;
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            byte[] number = new byte[4];
            WriteBigEndian(number, 0, (uint)data.Length);
            s.Write(number, 0, 4);
            s.Write(typeAndData, 0, typeAndData.Length);
            WriteBigEndian(number, 0, Crc32(typeAndData));
            s.Write(number, 0, 4);
        }

        private static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    // No camera draws into it; it only has a size.
    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth and format are dropped, and Create and Release do nothing, where Unity allocates
        /// and frees a GPU surface.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Only stored: in Unity it is the target that ReadPixels reads from, but this stub's
        /// ReadPixels never looks at it.
        /// </summary>
        public static RenderTexture active { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        private Vector2 _pivot;
        public float pixelsPerUnit { get; private set; }

        // pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - _pivot) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Unity's Material is built from a Shader or another Material; this stub's only
        /// constructor takes a name and is internal.
        /// </summary>
        internal Material(string name)
        {
            this.name = name;
        }
    }

    public class Font : Object
    {
        private Material _material;

        public string[] fontNames
        {
            get { return new[] { name }; }
        }

        public Material material
        {
            get { return _material ?? (_material = new Material(name)); }
            set { _material = value; }
        }
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes { get { return _bytes; } }

        public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes" };
        private static readonly Dictionary<string, Object> Placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            // Asks for Object, which no placeholder kind matches, so art loaded this way gives
            // null where Unity would give the asset; only text files come back.
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // A text file at the path gives a TextAsset; art (a sprite, texture, font, atlas or Spine
        // skeleton) gives a blank placeholder named after the path; anything else (prefabs...) is
        // not there, so null.
        private static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindTextFile(path.Replace('\\', '/'));
                if (file != null)
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    return asset;
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            // Unity gives null when no asset is at the path; here a sprite, texture, font, atlas
            // or skeleton type gets a placeholder for any path, so a missing one never shows as
            // null.
            return Placeholder(path, type, path.Substring(path.Replace('\\', '/').LastIndexOf('/') + 1));
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            // Gives a blank Font named after the file ("Arial.ttf" gives "Arial"), with no glyphs,
            // in place of Unity's built-in one.
            return Placeholder(path, typeof(T), Path.GetFileNameWithoutExtension(path)) as T;
        }

        /// <summary>
        /// Unloads nothing: placeholders stay cached in Placeholders, and the operation is already
        /// done, while Unity's runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }

        // The same path gives the same object each time, as an asset would.
        private static Object Placeholder(string path, Type type, string name)
        {
            string key = type.FullName + ":" + path;
            Object found;
            if (Placeholders.TryGetValue(key, out found) && found != null)
            {
                return found;
            }
            Object made;
            if (type == typeof(Sprite))
            {
                made = Sprite.Create(BlankTexture(name), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D))
            {
                made = BlankTexture(name);
            }
            else if (type == typeof(Font))
            {
                made = new Font();
            }
            else if (type == typeof(SpriteAtlas))
            {
                made = new SpriteAtlas();
            }
            else if (type == typeof(Spine.Unity.SkeletonDataAsset))
            {
                made = Spine.Unity.SkeletonDataAsset.Blank(name);
            }
            else
            {
                return null;
            }
            made.name = name;
            Placeholders[key] = made;
            return made;
        }

        // Blank art is opaque white, but a brush's (art named "brush...") is clear: a brush stamps its alpha on what it
        // scrubs, so its blank wipes rather than keeps.
        internal static Texture2D BlankTexture(string name)
        {
            Texture2D texture = new Texture2D(100, 100);
            texture.name = name;
            if (name.StartsWith("brush", StringComparison.OrdinalIgnoreCase))
            {
                texture.SetPixels(0, 0, 100, 100, new Color[100 * 100]);
            }
            return texture;
        }

        // Unity's Resources paths ignore case; the files here may not.
        private static string FindTextFile(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(folder))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string next = null;
                foreach (string entry in Directory.EnumerateFileSystemEntries(folder))
                {
                    string entryName = Path.GetFileName(entry);
                    if (last)
                    {
                        string ext = Path.GetExtension(entryName).ToLowerInvariant();
                        if (Array.IndexOf(TextExtensions, ext) >= 0 && File.Exists(entry)
                            && string.Equals(Path.GetFileNameWithoutExtension(entryName), parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            return entry;
                        }
                    }
                    else if (string.Equals(entryName, parts[i], StringComparison.OrdinalIgnoreCase) && Directory.Exists(entry))
                    {
                        next = entry;
                        if (entryName == parts[i])
                        {
                            break;
                        }
                    }
                }
                if (last || next == null)
                {
                    return null;
                }
                folder = next;
            }
            return null;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // Every name gives a blank sprite of that name.
        public Sprite GetSprite(string name)
        {
            // Unity's GetSprite gives null for a name the atlas lacks; here any name gets a new
            // blank sprite on each call.
            Sprite sprite = Sprite.Create(Resources.BlankTexture(name), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
