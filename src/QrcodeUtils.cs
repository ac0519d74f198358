/*
 * Draws QR codes with ZXing and turns them into Unity textures and sprites. The plain path goes
 * from pixels to texture to sprite, with a caller-chosen error correction level. The logo path
 * encodes a bit matrix at level H and scales the logo so it covers logoPercentage of the code's
 * bounding area. It then draws the logo's fully opaque pixels at the center of the texture. All
 * methods are static and share only the read-only level map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

/// <summary>
/// 二维码工具
/// </summary>
public class QrcodeUtils : MonoBehaviour
{

    // 错误纠正级别
    private static readonly Dictionary<int, ErrorCorrectionLevel> _mapErrorCorrection = new Dictionary<int, ErrorCorrectionLevel>()
    {
        { 0, ErrorCorrectionLevel.L },
        { 1, ErrorCorrectionLevel.M },
        { 2, ErrorCorrectionLevel.Q },
        { 3, ErrorCorrectionLevel.H }
    };

    // 生成二维码像素
    public static Color32[] MakeQrcodePixels(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0)
    {
        // errorCorrectionLevel 0..3 maps to L, M, Q, H; any other value throws
        // KeyNotFoundException from the dictionary lookup.
        EncodingOptions options = new QrCodeEncodingOptions()
        {
            ErrorCorrection = _mapErrorCorrection[errorCorrectionLevel], // 错误纠正级别
            CharacterSet = "UTF-8",  // 编码
            Width = width, // 宽
            Height = height, // 高
            Margin = margin // 外边框
        };

        BarcodeWriter barcodeWriter = new BarcodeWriter();
        barcodeWriter.Format = BarcodeFormat.QR_CODE;
        barcodeWriter.Options = options;

        return barcodeWriter.Write(str);
    }

    // 生成二维码纹理
    public static Texture2D MakeQrcodeTexture(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0)
    {
        // SetPixels32 needs width * height colors, which is the size of the writer's output for
        // these options; Apply uploads the pixels.
        Texture2D qrcodeTexture = new Texture2D(width, height);
        qrcodeTexture.SetPixels32(MakeQrcodePixels(str, width, height, margin, errorCorrectionLevel));
        qrcodeTexture.Apply();

        return qrcodeTexture;
    }

    // 生成二维码精灵
    public static Sprite MakeQrcodeSprite(string str, int width, int height, int margin = 1, int errorCorrectionLevel = 0)
    {
        Texture2D texture = MakeQrcodeTexture(str, width, height, margin, errorCorrectionLevel);
        // Uses the whole texture as the sprite rect, with the pivot at the center.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    // 生成带Logo的二维码纹理
    public static Texture2D MakeQrcodeWithLogoTexture(string str, int width, int height, Texture2D logoTexture, float logoPercentage = 0.06f, int margin = 1)
    {
        // Only logs a warning; a large percentage is still applied.
        if (logoPercentage > 0.15)
        {
            Debug.LogWarning("Logo 面积占比过大会导致二维码难以被识别，请降低 logoPercentage 的值");
        }

        Texture2D qrcodeTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        var multiFormatWriter = new MultiFormatWriter();
        // Level H is fixed here regardless of any parameter, giving the most redundancy under the
        // covered center.
        var hints = new Dictionary<EncodeHintType, object>
        {
            {EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H},
            {EncodeHintType.CHARACTER_SET, "UTF-8"},
            {EncodeHintType.MARGIN, margin}
        };
        var bitMatrix = multiFormatWriter.encode(str, BarcodeFormat.QR_CODE, width, height, hints);

        // ZXing returns the rectangle as left, top, width, height; only width and height are used
        // for the area.
        var rect = bitMatrix.getEnclosingRectangle(); // 计算有效像素的外接矩形
        int rectWidth = rect[2], rectHeight = rect[3];
        var numSum = logoTexture.width * logoTexture.height;
        // Example: a 200x200 code rect and 0.06 give 2400 logo pixels; a 100x100 logo gives
        // sqrt(2400 / 10000) ≈ 0.49, so the logo becomes 48x48.
        var sizeScale = Mathf.Sqrt(rectWidth * rectHeight * logoPercentage / numSum); // 计算缩放比

        int targetWidth = (int)(logoTexture.width * sizeScale);
        int targetHeight = (int)(logoTexture.height * sizeScale);

        // Centered on the full texture, margin included. Example: width 256 and logo 48 give
        // startX 104.
        int startX = (width - targetWidth) / 2;
        int startY = (height - targetHeight) / 2;

        var logo2dTexture = TextureUtils.ScaleTexture(logoTexture, targetWidth, targetHeight);

        var barcodeWriter = new BarcodeWriter();
        // The QR pixels are written first, and the logo is painted over them.
        qrcodeTexture.SetPixels32(barcodeWriter.Write(bitMatrix));
        for (var x = 0; x < targetWidth; x++) // 绘制 logo
        {
            for (var y = 0; y < targetHeight; y++)
            {
                var logoColor = logo2dTexture.GetPixel(x, y);
                // Partly transparent edge pixels are skipped too, so the QR pixel under them stays
                // visible.
                if (logoColor.a < 1) continue; // 将 logo 透明的部分保留白底
                qrcodeTexture.SetPixel(startX + x, startY + y, logoColor);
            }
        }
        qrcodeTexture.Apply();

        return qrcodeTexture;
    }

    // 生成带Logo的二维码纹理
    public static Texture2D MakeQrcodeWithLogoTexture(string str, int width, int height, Sprite logoSprite, float logoPercentage = 0.06f, int margin = 1)
    {
        // Uses logoSprite.texture, the whole backing texture, not the sprite's own rect.
        return MakeQrcodeWithLogoTexture(str, width, height, logoSprite.texture, logoPercentage, margin);
    }

    // 生成带Logo的二维码精灵
    public static Sprite MakeQrcodeWithLogoSprite(string str, int width, int height, Texture2D logoTexture, float logoPercentage = 0.06f, int margin = 1)
    {
        Texture2D texture = MakeQrcodeWithLogoTexture(str, width, height, logoTexture, logoPercentage, margin);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    // 生成带Logo的二维码精灵
    public static Sprite MakeQrcodeWithLogoSprite(string str, int width, int height, Sprite logoSprite, float logoPercentage = 0.06f, int margin = 1)
    {
        // Same as the Texture2D overload, using the sprite's whole backing texture as the logo.
        Texture2D texture = MakeQrcodeWithLogoTexture(str, width, height, logoSprite.texture, logoPercentage, margin);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
