// Stands in for the Unity engine's textures: Texture, Texture2D, RenderTexture, Cubemap and their enums.
// Nothing reaches a GPU: each texture keeps its pixels in memory, bottom row first as the engine lays
// them out, so SetPixels/GetPixels/ReadPixels/EncodeToPNG work on real data.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum CubemapFace
    {
        PositiveX = 0,
        NegativeX = 1,
        PositiveY = 2,
        NegativeY = 3,
        PositiveZ = 4,
        NegativeZ = 5,
    }

    /// <summary>The base of every texture: a size in pixels.</summary>
    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    /// <summary>A 2D texture whose pixels are kept in memory.</summary>
    public class Texture2D : Texture
    {
        [SerializeField] internal TextureFormat m_Format;
        internal Color[] m_Pixels;

        /// <summary>A width x height RGBA32 texture, every pixel clear (the engine's new texture is undefined; zero here).</summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = format;
            m_Pixels = new Color[Math.Max(0, width) * Math.Max(0, height)];
        }

        // Sized to the texture, also when the size came from data after construction.
        Color[] Pixels
        {
            get
            {
                int count = Math.Max(0, m_Width) * Math.Max(0, m_Height);
                if (m_Pixels == null || m_Pixels.Length != count) m_Pixels = new Color[count];
                return m_Pixels;
            }
        }

        /// <summary>Sets every pixel, row by row from the bottom; the array must cover width x height.</summary>
        public void SetPixels(Color[] colors)
        {
            Color[] pixels = Pixels;
            if (colors == null || colors.Length < pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        /// <summary>A copy of every pixel, row by row from the bottom.</summary>
        public Color[] GetPixels() => (Color[])Pixels.Clone();

        /// <summary>
        /// Copies the rect of the active render target (RenderTexture.active; the screen when null) into
        /// this texture at (destX, destY). The screen shows nothing here, so reading it copies nothing;
        /// parts of the rect outside either texture are left as they are.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            if (active == null) return;
            Color[] from = active.Pixels;
            Color[] to = Pixels;
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                int sy = sy0 + row, dy = destY + row;
                if (sy < 0 || sy >= active.height || dy < 0 || dy >= m_Height) continue;
                for (int col = 0; col < w; col++)
                {
                    int sx = sx0 + col, dx = destX + col;
                    if (sx < 0 || sx >= active.width || dx < 0 || dx >= m_Width) continue;
                    to[dy * m_Width + dx] = Stored(from[sy * active.width + sx]);
                }
            }
        }

        /// <summary>Uploads the pixels to the GPU; there is none, so the pixels in memory are already final.</summary>
        public void Apply()
        {
        }

        /// <summary>The pixels as a PNG file: 8 bits a channel, RGB for RGB24, RGBA otherwise, top row first.</summary>
        public byte[] EncodeToPNG() => Png.Encode(Pixels, m_Width, m_Height, m_Format != TextureFormat.RGB24);

        // A format without alpha stores every pixel opaque.
        Color Stored(Color c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 1f;
            return c;
        }
    }

    /// <summary>A render target; a camera that renders into it clears it and draws nothing else.</summary>
    public class RenderTexture : Texture
    {
        /// <summary>The target that ReadPixels reads from; null means the screen.</summary>
        public static RenderTexture active { get; set; }

        Color[] m_Pixels;

        internal Color[] Pixels
        {
            get
            {
                int count = Math.Max(0, m_Width) * Math.Max(0, m_Height);
                if (m_Pixels == null || m_Pixels.Length != count) m_Pixels = new Color[count];
                return m_Pixels;
            }
        }
    }

    /// <summary>A six-faced texture, each face size x size, kept in memory.</summary>
    public class Cubemap : Texture
    {
        readonly Color[][] m_Faces = new Color[6][];

        public Cubemap(int size, TextureFormat format, bool mipmap)
        {
            m_Width = size;
            m_Height = size;
        }

        internal Color[] Face(CubemapFace face)
        {
            int count = Math.Max(0, m_Width) * Math.Max(0, m_Height);
            return m_Faces[(int)face] ??= new Color[count];
        }

        /// <summary>A copy of the face's pixels, row by row from the bottom.</summary>
        public Color[] GetPixels(CubemapFace face) => (Color[])Face(face).Clone();
    }

    // A plain PNG writer: one IDAT chunk of zlib-compressed scanlines, each with filter type 0.
    static class Png
    {
        static readonly uint[] s_Crc = MakeCrcTable();

        internal static byte[] Encode(Color[] pixels, int width, int height, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var raw = new byte[(width * channels + 1) * height];
            int o = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[o++] = 0;
                for (int col = 0; col < width; col++)
                {
                    Color c = pixels[row * width + col];
                    raw[o++] = ToByte(c.r);
                    raw[o++] = ToByte(c.g);
                    raw[o++] = ToByte(c.b);
                    if (alpha) raw[o++] = ToByte(c.a);
                }
            }

            byte[] compressed;
            using (var packed = new MemoryStream())
            {
                using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = packed.ToArray();
            }

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new byte[13];
                PutInt(header, 0, width);
                PutInt(header, 4, height);
                header[8] = 8;
                header[9] = (byte)(alpha ? 6 : 2);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static byte ToByte(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255f);

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = s_Crc[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
