/*
 * Must be started as a coroutine. It captures the whole screen, scales it down to 640x360 by
 * bilinear sampling, writes it as CameraScreenshot.png under Application.dataPath, and then
 * destroys both textures.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace GameProject
{
    public class Screenshot : MonoBehaviour
    {
        public IEnumerator GetScreenshot()
        {
            // ReadPixels needs the frame to be fully rendered, so the capture waits for the end of
            // the frame.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            var tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
            Rect rect = new Rect(0, 0, width, height);
            tex.ReadPixels(rect, 0, 0);
            tex.Apply();

            var newTex = ScaleTexture(tex, (int) 640, (int) 360);
            byte[] png = newTex.EncodeToPNG();
            File.WriteAllBytes(Application.dataPath + "/CameraScreenshot.png", png);
            Destroy(tex);
            Destroy(newTex);
        }

        private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            var result = new Texture2D(targetWidth, targetHeight, source.format, true);
            var rpixels = result.GetPixels(0);
            // Each step reduces to 1/target size, a UV step per target pixel. For example, with a
            // width of 640, pixel px=1281 is column 1 and row 2, so it samples u=1/640 and
            // v=2/360.
            float incX = 1.0f / source.width * ((float) source.width / targetWidth);
            float incY = 1.0f / source.height * ((float) source.height / targetHeight);
            for (int px = 0; px < rpixels.Length; px++)
            {
                rpixels[px] = source.GetPixelBilinear(incX * ((float) px % targetWidth),
                    incY * ((float) Mathf.Floor(px / targetWidth)));
            }

            result.SetPixels(rpixels, 0);
            result.Apply();
            return result;
        }
    }
}
