/*
 * Resamples a texture to a new size with bilinear sampling and returns a new ARGB32 texture
 * without mipmaps. QrcodeUtils uses it to size the logo, and the source must be readable for
 * GetPixelBilinear.
 */
using UnityEngine;

/// <summary>
/// 纹理工具类
/// </summary>
public class TextureUtils : MonoBehaviour
{
    /// <summary>
    /// 缩放纹理
    /// </summary>
    /// <param name="source">原始纹理</param>
    /// <param name="targetWidth">目标宽度</param>
    /// <param name="targetHeight">目标高度</param>
    /// <returns>缩放后的纹理</returns>
    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, TextureFormat.ARGB32, false);

        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                // The UV is the pixel index divided by the size. Example: width 4 gives 0, 0.25,
                // 0.5, 0.75, so sampling starts at the left edge and never reaches u = 1.
                Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                result.SetPixel(j, i, newColor);
            }
        }

        // Apply is called once, after every SetPixel call.
        result.Apply();
        return result;
    }
}
