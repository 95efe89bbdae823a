// Stand-in for the engine's textures (Texture, Texture2D, RenderTexture, TextureFormat): CPU pixel buffers; EncodeToPNG writes a real PNG of the pixels.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        /// <summary>
        /// Pixels row by row from the bottom-left corner, as the engine orders them.
        /// </summary>
        internal Color32[] m_pixels;

        public int width { get; protected set; }
        public int height { get; protected set; }

        internal Texture(int w, int h)
        {
            width = w;
            height = h;
            m_pixels = new Color32[w * h];
        }

        internal void Fill(Color32 c)
        {
            for (int i = 0; i < m_pixels.Length; i++)
            {
                m_pixels[i] = c;
            }
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Where ReadPixels reads from; null means the screen.
        /// </summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        /// <summary>
        /// Copies the source rectangle of the active render texture (or, with none, the screen: the main camera's
        /// background, since nothing is drawn) to destX, destY; parts outside either buffer are skipped.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture src = RenderTexture.active;
            if (src == null)
            {
                src = new RenderTexture(Screen.width, Screen.height, 0);
                Camera cam = Camera.main;
                src.Fill(cam != null ? cam.backgroundColor : Color.black);
            }
            int iX0 = (int)source.x, iY0 = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = iX0 + x, sy = iY0 + y, dx = destX + x, dy = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < src.width && sy < src.height && dx >= 0 && dy >= 0 && dx < width && dy < height)
                    {
                        m_pixels[dy * width + dx] = src.m_pixels[sy * src.width + sx];
                    }
                }
            }
        }

        /// <summary>
        /// The engine's upload to the graphics card; nothing is drawn here.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// An 8-bit RGB PNG (the one format, RGB24), top row first.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_pixels[y * width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                }
            }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8;
            ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] buf, int i, uint v)
        {
            buf[i] = (byte)(v >> 24);
            buf[i + 1] = (byte)(v >> 16);
            buf[i + 2] = (byte)(v >> 8);
            buf[i + 3] = (byte)v;
        }

        static void Chunk(Stream s, string strType, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)strType[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var tail = new byte[4];
            BigEndian(tail, 0, ~crc);
            s.Write(tail, 0, 4);
        }
    }
}
