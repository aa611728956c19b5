/*
 * Captures the screen at the end of the frame, crops it to the central 16:9 region with even
 * dimensions, scales it on the GPU to the requested size and hands the result to a callback. The
 * requested size and callback sit in fields that the coroutine reads only after its wait, so a
 * second request before then replaces both for any pending capture.
 */
using System;
using System.Collections;
using MoreMountains.Tools;
using UnityEngine;

namespace DefaultNamespace
{
    public class ScreenshotTool: MMSingleton<ScreenshotTool>
    {
        public Action<Texture2D> OnScreenshotCaptured;
        
        public int width;
        public int height;
        
        // 其他比例特殊处理
        private const float TARGET_RATIO = 16.0f / 9.0f;
        
        public void CaptureScreenshot(int targetWidth,int targetHeight, Action<Texture2D> onScreenshotCaptured)
        {
            width = targetWidth;
            height = targetHeight;
            OnScreenshotCaptured = onScreenshotCaptured;
            StartCoroutine(CoSaveScreenshot());
        }

        public IEnumerator CoSaveScreenshot()
        {
            // ReadPixels copies from the current render target, so waiting until rendering has
            // finished captures the completed frame.
            yield return new WaitForEndOfFrame();
            var source = CaptureScreen();
            var medium= ResizeTextureGpu(source, width, height);
            // The full-size capture is freed here; the callback receives only the scaled texture
            // and owns it.
            Destroy(source);
            OnScreenshotCaptured?.Invoke(medium);
        }
        
        private Texture2D ResizeTextureGpu(Texture2D source, int targetX, int targetY)
        {
            // 创建目标分辨率的 RenderTexture
            RenderTexture rt = RenderTexture.GetTemporary(targetX, targetY, 24);

            // 绘制到 RenderTexture 上
            RenderTexture.active = rt;
            // Blit scales the source to the target size, and ReadPixels then reads from
            // RenderTexture.active, so rt must stay active until the read is done.
            Graphics.Blit(source, rt); // 仅在 GPU 端执行缩放

            // 将 RenderTexture 中的结果读取回 Texture2D
            Texture2D resizedTexture = new Texture2D(targetX, targetY, source.format, false);
            resizedTexture.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
            resizedTexture.Apply();

            // 释放资源
            RenderTexture.ReleaseTemporary(rt);
            RenderTexture.active = null;

            return resizedTexture;
        }
        
        /// <summary>
        /// 捕获当前屏幕内容，截取16:9区域并返回一个 Texture2D
        /// </summary>
        public static Texture2D CaptureScreen()
        {
            return CaptureScreen(new Rect(0, 0, Screen.width, Screen.height));
        }

        public static Texture2D CaptureScreen(Rect rect)
        {
            return CaptureScreen(TextureFormat.RGB24, rect);
        }

        /// <summary>
        /// 指定格式捕获屏幕内容，截取16:9区域
        /// </summary>
        public static Texture2D CaptureScreen(TextureFormat format, Rect rect)
        {
            // 获取截取区域的宽高
            int screenWidth = (int)rect.width;
            int screenHeight = (int)rect.height;

            // 当前屏幕比例
            float currentRatio = (float)screenWidth / screenHeight;

            int cropWidth, cropHeight, offsetX, offsetY;

            // 比较当前屏幕比例和目标比例
            if (Mathf.Approximately(currentRatio, TARGET_RATIO))
            {
                // 当前屏幕比例正好是16:9，无需裁剪
                cropWidth = screenWidth;
                cropHeight = screenHeight;
                offsetX = 0;
                offsetY = 0;
            }
            else if (currentRatio > TARGET_RATIO)
            {
                // 当前屏幕较宽，裁剪左右部分
                cropHeight = screenHeight;
                // Wider screen, e.g. 2560x1080: crop width is floor(1080*16/9)=1920 and offset
                // (2560-1920)/2=320 on each side.
                cropWidth = Mathf.FloorToInt(screenHeight * TARGET_RATIO);
                offsetX = (screenWidth - cropWidth) / 2;
                offsetY = 0;
            }
            else
            {
                // 当前屏幕较窄，裁剪上下部分
                cropWidth = screenWidth;
                // Narrower screen, e.g. 1280x1024: crop height is floor(1280/(16/9))=720 and
                // offset (1024-720)/2=152.
                cropHeight = Mathf.FloorToInt(screenWidth / TARGET_RATIO);
                offsetX = 0;
                offsetY = (screenHeight - cropHeight) / 2;
            }
            
            // 将宽高调整为偶数（避免奇数分辨率带来的小块）  
            cropWidth = (cropWidth % 2 == 0) ? cropWidth : cropWidth - 1;
            // Together with the width line above: 1366x768 is slightly wider than 16:9, giving
            // width 1365, which becomes 1364; the offsets keep the values computed before this
            // rounding.
            cropHeight = (cropHeight % 2 == 0) ? cropHeight : cropHeight - 1;
            
            Debug.Log($"[Screenshot] 屏幕 {screenWidth}x{screenHeight} → 截取 {cropWidth}x{cropHeight}，偏移({offsetX},{offsetY})");

            

            // 创建一个 Texture2D 用于保存截取的区域
            Texture2D screenShot = new Texture2D(cropWidth, cropHeight, format, false);

            // 读取屏幕的像素数据
            try
            {
                //截取的区域
                screenShot.ReadPixels(new Rect(rect.x + offsetX, rect.y + offsetY, cropWidth, cropHeight), 0, 0);
                screenShot.Apply(); // 应用修改
            }
            catch
            {
            }


            // If ReadPixels throws, the exception is swallowed and the texture is still returned
            // without the read.
            return screenShot;
        }
    }
}
