// Stand-in for Unity's rendering types: Graphics.Blit, Camera, Canvas, Cursor, Renderer and SpriteRenderer.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>Scales the whole source onto dest (bilinear); a null dest (the screen) shows nothing here.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null) return;
            int dw = dest.width, dh = dest.height;
            var p = dest.Pixels;
            for (int y = 0; y < dh; y++)
                for (int x = 0; x < dw; x++)
                    p[y * dw + x] = source.Sample((x + 0.5f) / dw, (y + 0.5f) / dh, false);
        }
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour { }

    public static class Cursor
    {
        public static bool visible { get => UIState.cursorVisible; set => UIState.cursorVisible = value; }
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
