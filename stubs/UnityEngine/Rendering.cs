// Stand-in for UnityEngine's rendering types (Unity is not here): Renderer, MeshRenderer, Material,
// Texture, Texture2D, RenderTexture, TextureFormat, Rect, Sprite and TextMesh. Nothing is drawn: the
// screen print (Engine.ScreenText) shows renderers by material name and TextMeshes by text, and a
// texture read from the screen holds blank (black) pixels that EncodeToPNG writes as a real PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        internal Renderer owner; // the renderer whose own copy this is (Renderer.material)
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        Material mMaterial;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return mMaterial; } set { mMaterial = value; } }
        // As in Unity, the first use of material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (mMaterial == null || mMaterial.owner != this)
                    mMaterial = new Material(mMaterial ?? new Material("Default-Material")) { owner = this };
                return mMaterial;
            }
            set { mMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat mFormat;
        readonly byte[] mPixels; // RGBA, bottom row first as in Unity

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            mFormat = format;
            mPixels = new byte[width * height * 4];
        }


        // Copies the source rectangle of the active render target to (destX, destY). Nothing was
        // drawn there, so the copied pixels are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    int i = (ty * width + tx) * 4;
                    mPixels[i] = mPixels[i + 1] = mPixels[i + 2] = 0;
                    mPixels[i + 3] = 255;
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            bool alpha = mFormat != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * bpp]; // filter byte 0, then the pixels
                for (int y = height - 1; y >= 0; y--) // PNG rows go top down
                {
                    for (int x = 0; x < width; x++)
                        Array.Copy(mPixels, (y * width + x) * 4, row, 1 + x * bpp, bpp);
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;                         // bit depth
            header[9] = (byte)(alpha ? 6 : 2);     // colour type: RGBA or RGB
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }
}
