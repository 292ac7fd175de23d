// Stand-in for Unity's drawing: textures in memory (PNG through BigGustave), sprites, sprite
// renderers, and a camera that composites the sprites it sees into a render texture.
using System;
using System.Collections.Generic;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, RGBA32 }
    public enum FilterMode { Point, Bilinear }

    public class Texture2D : Object
    {
        internal Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        private TextureFormat format;
        public FilterMode filterMode = FilterMode.Bilinear;

        /// <summary>
        /// The mipmap argument is ignored here and no mip levels exist, unlike Unity, which builds
        /// them when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[width * height];
        }

        /// <summary>Row 0 is the bottom row.</summary>
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Opaque(colors[i]);
        }

        /// <summary>
        /// This does nothing here because the pixels live only in memory; in Unity, Apply uploads
        /// the changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }

        private Color32 Opaque(Color32 c)
        {
            if (format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        /// <summary>Takes the size of the PNG image and its pixels.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png = Png.Open(data, (IChunkVisitor)null);
            width = png.Width;
            height = png.Height;
            format = png.HasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }

        /// <summary>
        /// Always with alpha (an RGB24 texture's pixels are written opaque): BigGustave then writes
        /// 8-bit RGBA, as its palette rows come out a byte short at odd widths.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = Opaque(pixels[y * width + x]);
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            return builder.Save();
        }

        /// <summary>Copies a rectangle of the active render texture to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= rt.width || sy >= rt.height || dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = Opaque(rt.pixels[sy * rt.width + sx]);
                }
        }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        internal Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Normalized pivot, (0, 0) at the bottom-left.</summary>
        internal Vector2 pivot;
        internal float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class Material : Object { }

    public class Font : Object { }

    public class Renderer : Component
    {
        public int sortingOrder;
        /// <summary>The index of the sorting layer: Default, Drawing, Page, Stamps.</summary>
        public int sortingLayerID;
        internal static readonly string[] SortingLayers = { "Default", "Drawing", "Page", "Stamps" };

        public string sortingLayerName
        {
            get { return SortingLayers[sortingLayerID]; }
            set { sortingLayerID = Math.Max(0, Array.IndexOf(SortingLayers, value)); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, transform.position);
                // Rotation is ignored here, while Unity's bounds enclose the rotated sprite.
                Vector3 s = transform.lossyScale;
                float w = sprite.rect.width / sprite.pixelsPerUnit * s.x, h = sprite.rect.height / sprite.pixelsPerUnit * s.y;
                Vector3 min = transform.position - new Vector3(sprite.pivot.x * w, sprite.pivot.y * h, 0);
                return new Bounds(min, min + new Vector3(w, h, 0));
            }
        }
    }

    public class BoxCollider2D : Component { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        /// <summary>
        /// Draws every active sprite on a layer in the culling mask into the target texture, by
        /// sorting layer then order, nearest pixel, tinted by its colour and alpha-blended.
        /// </summary>
        public void Render()
        {
            // Only an orthographic view of sprites is drawn, always over opaque black. A null
            // targetTexture throws here, whereas Unity renders a camera without a target to the
            // screen.
            RenderTexture target = targetTexture;
            Array.Fill(target.pixels, new Color32(0, 0, 0, 255));
            float unitsPerPixel = 2f * orthographicSize / target.height;
            float left = transform.position.x - unitsPerPixel * target.width / 2f;
            float bottom = transform.position.y - orthographicSize;
            IEnumerable<SpriteRenderer> visible = PlayerLoop.ActiveComponents(typeof(SpriteRenderer)).Cast<SpriteRenderer>()
                .Where(r => r.sprite != null && (cullingMask & (1 << r.gameObject.layer)) != 0)
                .OrderBy(r => r.sortingLayerID).ThenBy(r => r.sortingOrder);
            foreach (SpriteRenderer r in visible) Draw(r, target, left, bottom, unitsPerPixel);
        }

        private static void Draw(SpriteRenderer r, RenderTexture target, float left, float bottom, float unitsPerPixel)
        {
            Bounds b = r.bounds;
            if (b.size.x <= 0 || b.size.y <= 0) return;
            Sprite sprite = r.sprite;
            Color32 tint = r.color;
            int x0 = Math.Max(0, (int)Math.Floor((b.min.x - left) / unitsPerPixel));
            int x1 = Math.Min(target.width, (int)Math.Ceiling((b.max.x - left) / unitsPerPixel));
            int y0 = Math.Max(0, (int)Math.Floor((b.min.y - bottom) / unitsPerPixel));
            int y1 = Math.Min(target.height, (int)Math.Ceiling((b.max.y - bottom) / unitsPerPixel));
            for (int py = y0; py < y1; py++)
            {
                float v = (bottom + (py + 0.5f) * unitsPerPixel - b.min.y) / b.size.y;
                if (v < 0 || v >= 1) continue;
                int ty = (int)(sprite.rect.y + v * sprite.rect.height);
                for (int px = x0; px < x1; px++)
                {
                    float u = (left + (px + 0.5f) * unitsPerPixel - b.min.x) / b.size.x;
                    if (u < 0 || u >= 1) continue;
                    int tx = (int)(sprite.rect.x + u * sprite.rect.width);
                    Color32 c = sprite.texture.pixels[ty * sprite.texture.width + tx];
                    int alpha = c.a * tint.a / 255;
                    if (alpha == 0) continue;
                    ref Color32 d = ref target.pixels[py * target.width + px];
                    d.r = (byte)((c.r * tint.r / 255 * alpha + d.r * (255 - alpha)) / 255);
                    d.g = (byte)((c.g * tint.g / 255 * alpha + d.g * (255 - alpha)) / 255);
                    d.b = (byte)((c.b * tint.b / 255 * alpha + d.b * (255 - alpha)) / 255);
                    d.a = (byte)(alpha + d.a * (255 - alpha) / 255);
                }
            }
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Each change is printed: this is the UI that the stand-in shows.</summary>
        public void SetBool(string name, bool value)
        {
            // Any parameter name is accepted and stored here, while Unity's Animator only knows
            // the parameters of its controller and warns on others.
            if (GetBool(name) == value) return;
            bools[name] = value;
            Debug.Log("[" + gameObject.name + "] " + name + " = " + value);
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool value) && value;
        }
    }
}
