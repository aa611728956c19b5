// Stand-in for Unity's textures: Texture, Texture2D (keeps pixels, reads/writes real PNG bytes), TextureFormat, RenderTexture and Sprite.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Pixels are kept bottom row first (y = 0 at the bottom, as in Unity), allocated on first use.</summary>
    public abstract class Texture : Object
    {
        internal int w, h;
        Color[] px;

        public int width => w;
        public int height => h;

        internal Color[] Pixels
        {
            get
            {
                if (px == null) { px = new Color[w * h]; for (int i = 0; i < px.Length; i++) px[i] = Color.black; }
                return px;
            }
            set => px = value;
        }

        /// <summary>Bilinear sample at texture coordinates u, v (0..1), wrapping (repeat) or clamping at the edges.</summary>
        internal Color Sample(float u, float v, bool repeat)
        {
            if (w <= 0 || h <= 0) return Color.black;
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            var p = Pixels;
            Color At(int i, int j)
            {
                i = repeat ? ((i % w) + w) % w : Math.Clamp(i, 0, w - 1);
                j = repeat ? ((j % h) + h) % h : Math.Clamp(j, 0, h - 1);
                return p[j * w + i];
            }
            // fx, fy are in 0..1, so Lerp's clamp leaves them as they are.
            return Color.Lerp(Color.Lerp(At(x0, y0), At(x0 + 1, y0), fx), Color.Lerp(At(x0, y0 + 1), At(x0 + 1, y0 + 1), fx), fy);
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored in this stub, so there is only one level and the miplevel arguments
        /// of GetPixels and SetPixels have no effect; in Unity a mip chain adds smaller levels that
        /// those arguments select.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width; h = height; format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        bool HasAlpha => format != TextureFormat.RGB24;

        Color Fit(Color c) { if (!HasAlpha) c.a = 1f; return c; }

        public Color[] GetPixels(int miplevel = 0) { return (Color[])Pixels.Clone(); }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length != w * h)
                throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
            var p = Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = Fit(colors[i]);
        }

        public Color GetPixelBilinear(float u, float v) { return Sample(u, v, true); }

        /// <summary>Copies the rect from RenderTexture.active, or from the screen (blank black,
        /// Screen.width x Screen.height) when none is active, to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            int sw = rt != null ? rt.width : UnityEngine.Screen.width, sh = rt != null ? rt.height : UnityEngine.Screen.height;
            var src = rt != null ? rt.Pixels : null;
            int rx = (int)source.x, ry = (int)source.y, rw = (int)source.width, rh = (int)source.height;
            var dst = Pixels;
            for (int j = 0; j < rh; j++)
                for (int i = 0; i < rw; i++)
                {
                    int dx = destX + i, dy = destY + j, sx = rx + i, sy = ry + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    bool inside = sx >= 0 && sy >= 0 && sx < sw && sy < sh;
                    dst[dy * w + dx] = Fit(src != null && inside ? src[sy * sw + sx] : Color.black);
                }
        }

        /// <summary>
        /// Apply does nothing in this stub; in Unity it uploads the pixel changes to the GPU, while
        /// here Blit and EncodeToPNG read the same pixel array, so changes show without it.
        /// </summary>
        public void Apply() { }

        /// <summary>PNG bytes: 8-bit RGBA (RGB for RGB24), top row first.</summary>
        public byte[] EncodeToPNG() { return Png.Encode(w, h, Pixels, HasAlpha); }

        /// <summary>Reads a PNG (8-bit RGB or RGBA, not interlaced); the texture takes its size and pixels.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is read in this stub, unlike Unity, which also loads JPG; other data
            // returns false and leaves the texture as it was.
            if (!Png.Decode(data, out int pw, out int ph, out var pixels, out bool alpha)) return false;
            w = pw; h = ph; Pixels = pixels;
            format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }

        public static RenderTexture active { get => UIState.activeRT; set => UIState.activeRT = value; }

        /// <summary>
        /// Each call in this stub makes a new RenderTexture, and ReleaseTemporary does nothing;
        /// Unity keeps a pool and may hand back a released texture of the same size.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are ignored in this stub: the sprite keeps only the rect, whereas
        /// a Unity sprite also refers to its texture and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect };
        }
    }

    internal static class Crc32
    {
        static readonly uint[] table = Make();

        static uint[] Make()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        public static uint Compute(byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (var b in data) c = table[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
    }

    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        static byte B(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }

        public static byte[] Encode(int w, int h, Color[] px, bool alpha)
        {
            int bpp = alpha ? 4 : 3, o = 0;
            var raw = new byte[(w * bpp + 1) * h];
            for (int r = 0; r < h; r++)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    var c = px[(h - 1 - r) * w + x];
                    raw[o++] = B(c.r); raw[o++] = B(c.g); raw[o++] = B(c.b);
                    if (alpha) raw[o++] = B(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var header = new byte[13];
            BE(header, 0, w); BE(header, 4, h);
            header[8] = 8; header[9] = (byte)(alpha ? 6 : 2);
            var file = new MemoryStream();
            file.Write(Signature, 0, 8);
            Chunk(file, "IHDR", header);
            Chunk(file, "IDAT", z.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        static void BE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static int ReadBE(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            Array.Copy(data, 0, body, 4, data.Length);
            var n = new byte[4];
            BE(n, 0, data.Length); s.Write(n, 0, 4);
            s.Write(body, 0, body.Length);
            BE(n, 0, (int)Crc32.Compute(body)); s.Write(n, 0, 4);
        }

        public static bool Decode(byte[] data, out int w, out int h, out Color[] px, out bool alpha)
        {
            w = h = 0; px = null; alpha = false;
            try
            {
                if (data == null || data.Length < 8) return false;
                for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;
                int pos = 8, colorType = -1;
                var idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int len = ReadBE(data, pos);
                    string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                    int body = pos + 8;
                    if (type == "IHDR")
                    {
                        w = ReadBE(data, body); h = ReadBE(data, body + 4);
                        colorType = data[body + 9];
                        if (data[body + 8] != 8 || data[body + 12] != 0 || (colorType != 2 && colorType != 6)) return false;
                    }
                    else if (type == "IDAT") idat.Write(data, body, len);
                    else if (type == "IEND") break;
                    pos = body + len + 4;
                }
                if (colorType < 0 || w <= 0 || h <= 0) return false;
                alpha = colorType == 6;
                int bpp = alpha ? 4 : 3, stride = w * bpp;
                idat.Position = 0;
                var raw = new MemoryStream();
                using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                var bytes = raw.ToArray();
                if (bytes.Length < (stride + 1) * h) return false;
                var prev = new byte[stride];
                var cur = new byte[stride];
                px = new Color[w * h];
                for (int r = 0, p = 0; r < h; r++)
                {
                    int filter = bytes[p++];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = bytes[p++];
                        switch (filter)
                        {
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) / 2; break;
                            case 4: x += Paeth(a, b, c); break;
                            case 0: break;
                            default: return false;
                        }
                        cur[i] = (byte)x;
                    }
                    for (int x = 0; x < w; x++)
                    {
                        int o = x * bpp;
                        px[(h - 1 - r) * w + x] = new Color(cur[o] / 255f, cur[o + 1] / 255f, cur[o + 2] / 255f, alpha ? cur[o + 3] / 255f : 1f);
                    }
                    var t = prev; prev = cur; cur = t;
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
