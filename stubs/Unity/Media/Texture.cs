// Stand-in for the Unity engine's textures (Texture, Texture2D, RenderTexture, Sprite, Graphics.Blit, ImageConversion):
// pixels are kept in memory as RGBA8, bottom row first; PNGs are written and read as 8-bit RGBA with filter 0.
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        internal int w, h;
        Color32[] px;
        public int width => w;
        public int height => h;
        internal Color32[] Pixels { get => px ??= new Color32[w * h]; set => px = value; }
        internal void Resize(int width, int height)
        {
            w = width;
            h = height;
            px = null;
        }
        internal Color32 Sample(float u, float v)
        {
            int x = Mathf.Clamp((int)(u * w), 0, w - 1), y = Mathf.Clamp((int)(v * h), 0, h - 1);
            return Pixels[y * w + x];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) => Resize(width, height);
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Resize(width, height);

        /// <summary>
        /// When no RenderTexture is active this reads nothing, whereas Unity reads from the screen.
        /// Pixels that fall outside either texture are skipped.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            if (src == null) return;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int fx = sx + x, fy = sy + y, tx = destX + x, ty = destY + y;
                    if (fx < 0 || fy < 0 || tx < 0 || ty < 0 || fx >= src.w || fy >= src.h || tx >= w || ty >= h) continue;
                    Pixels[ty * w + tx] = src.Pixels[fy * src.w + fx];
                }
        }

        /// <summary>
        /// Empty: Blit samples the in-memory pixels directly, so SetPixel changes reach it without
        /// Apply, whereas Unity's Blit only sees what Apply has uploaded to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge, whereas Unity clamps or
        /// repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = color;
        }
        public Color[] GetPixels() => Array.ConvertAll(Pixels, c => (Color)c);
        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < colors.Length && i < w * h; i++) Pixels[i] = colors[i];
        }
    }

    public struct RenderTextureDescriptor
    {
        public int width, height, depthBufferBits;
        public GraphicsFormat graphicsFormat;
    }

    public class RenderTexture : Texture
    {
        bool cleared;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public GraphicsFormat graphicsFormat { get; set; }
        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor { width = w, height = h, depthBufferBits = depth, graphicsFormat = graphicsFormat };

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
            this.depth = depth;
        }
        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, desc.depthBufferBits) => graphicsFormat = desc.graphicsFormat;

        public bool Create() => Pixels != null;
        /// <summary>
        /// Each call makes a new texture, whereas Unity hands out pooled textures and may reuse one
        /// released earlier.
        /// </summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new RenderTexture(desc);
        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp.Pixels = null;
            temp.Written();
        }

        internal void Fill(Color32 c)
        {
            if (cleared) return;
            Array.Fill(Pixels, c);
            cleared = true;
        }
        internal void Written() => cleared = false;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);

        // Each destination pixel samples the source at uv * scale + offset (nearest pixel).
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            // A null destination does nothing, whereas Unity blits to the screen. UVs outside 0..1
            // clamp to the edge pixel instead of following the source's wrap mode.
            if (source == null || dest == null) return;
            var result = new Color32[dest.w * dest.h];
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                    result[y * dest.w + x] = source.Sample((x + 0.5f) / dest.w * scale.x + offset.x, (y + 0.5f) / dest.h * scale.y + offset.y);
            dest.Pixels = result;
            dest.Written();
        }
    }

    public static class ImageConversion
    {
        static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest))
            {
                var row = new byte[tex.w * 4 + 1];
                for (int y = tex.h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < tex.w; x++)
                    {
                        Color32 c = tex.Pixels[y * tex.w + x];
                        row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(signature);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)tex.w);
            WriteBE(ihdr, 4, (uint)tex.h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>
        /// JPEG data, interlaced PNGs and the other PNG kinds the header excludes all return false,
        /// whereas Unity decodes them. markNonReadable is ignored and chunk CRCs are not checked.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(signature)) return false;
            int width = 0, height = 0;
            var idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int len = (int)ReadBE(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (len < 0 || pos + 12 + len > data.Length) return false;
                if (type == "IHDR")
                {
                    width = (int)ReadBE(data, pos + 8);
                    height = (int)ReadBE(data, pos + 12);
                    if (data[pos + 16] != 8 || data[pos + 17] != 6 || data[pos + 20] != 0) return false;
                }
                else if (type == "IDAT") idat.Write(data, pos + 8, len);
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            if (width <= 0 || height <= 0) return false;
            var rows = new byte[(width * 4 + 1) * height];
            try
            {
                idat.Position = 0;
                using var z = new ZLibStream(idat, CompressionMode.Decompress);
                z.ReadExactly(rows);
            }
            catch (Exception)
            {
                return false;
            }
            var pixels = new Color32[width * height];
            for (int r = 0; r < height; r++)
            {
                int o = r * (width * 4 + 1);
                if (rows[o] != 0) return false;
                for (int x = 0; x < width; x++)
                    pixels[(height - 1 - r) * width + x] = new Color32(rows[o + 1 + x * 4], rows[o + 2 + x * 4], rows[o + 3 + x * 4], rows[o + 4 + x * 4]);
            }
            tex.Resize(width, height);
            tex.Pixels = pixels;
            return true;
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(body);
            uint crc = Crc(Crc(0xFFFFFFFFu, head.AsSpan(4)), body) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteBE(tail, 0, crc);
            s.Write(tail);
        }

        static uint Crc(uint crc, ReadOnlySpan<byte> bytes)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            foreach (byte b in bytes) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void WriteBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }
        static uint ReadBE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            var centre = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { texture = texture, rect = rect, bounds = new Bounds(centre, size), name = texture != null ? texture.name : "" };
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None, R8G8B8A8_UNorm }
}
