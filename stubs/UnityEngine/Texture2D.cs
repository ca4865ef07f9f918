// Stand-in for Unity's UnityEngine.Texture, Texture2D and TextureFormat (engine, not rebuilt): a pixel buffer; ReadPixels copies
// the (never drawn, so blank) screen, EncodeToPNG writes real PNG bytes.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGB565 = 7,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private readonly int m_Width;
        private readonly int m_Height;
        private readonly TextureFormat m_Format;
        private readonly Color32[] m_Pixels; // row 0 is the bottom row, as in Unity

        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept, whereas Unity allocates a full
        /// mip chain when it is true; ReadPixels's recalculateMipMaps likewise has no effect here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be positive");
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color32[width * height];
            name = "";
        }

        public override int width { get { return m_Width; } set { throw new InvalidOperationException("Texture2D size is fixed"); } }
        public override int height { get { return m_Height; } set { throw new InvalidOperationException("Texture2D size is fixed"); } }

        /// <summary>Copies the screen area into the texture at (destX, destY). Nothing is drawn, so the area is opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int w = (int)source.width, h = (int)source.height;
            var blank = new Color32(0, 0, 0, 255);
            for (int y = 0; y < h; y++)
            {
                int ty = destY + y;
                if (ty < 0 || ty >= m_Height) continue;
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x;
                    if (tx < 0 || tx >= m_Width) continue;
                    m_Pixels[ty * m_Width + tx] = blank;
                }
            }
        }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        /// <summary>
        /// The body is empty here, where Unity uploads changed pixels to the GPU; EncodeToPNG reads
        /// m_Pixels directly, so nothing in this stub waits on Apply.
        /// </summary>
        public void Apply() { }

        /// <summary>PNG of the texture: RGB for formats without alpha, else RGBA; 8 bits a channel.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565;
            int channels = alpha ? 4 : 3;
            int stride = 1 + m_Width * channels;
            byte[] raw = new byte[stride * m_Height];
            for (int row = 0; row < m_Height; row++)
            {
                int y = m_Height - 1 - row; // PNG stores the top row first
                int o = row * stride;
                raw[o++] = 0; // filter: none
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] ihdr = new byte[13];
                PutBE(ihdr, 0, (uint)m_Width);
                PutBE(ihdr, 4, (uint)m_Height);
                ihdr[8] = 8;                   // bit depth
                ihdr[9] = (byte)(alpha ? 6 : 2); // colour type: RGBA or RGB
                ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void PutBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            PutBE(c, 0, crc);
            s.Write(c, 0, 4);
        }

        private static uint[] s_CrcTable;

        private static uint Crc32(byte[] data, int offset, int count, uint crc)
        {
            if (s_CrcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_CrcTable = t;
            }
            for (int i = offset; i < offset + count; i++) crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
