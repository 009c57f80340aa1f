// Stands in for the TextureScale helper script; a plain stand-in doing a real bilinear resize of a Texture2D in place.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        int w = tex.width, h = tex.height;
        Color[] src = tex.GetPixels();
        var dst = new Color[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
        {
            // Centre of the destination pixel, in source pixel coordinates.
            float sy = Mathf.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0, h - 1);
            int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, h - 1);
            float fy = sy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sx = Mathf.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0, w - 1);
                int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, w - 1);
                float fx = sx - x0;
                Color top = Mix(src[y0 * w + x0], src[y0 * w + x1], fx);
                Color bottom = Mix(src[y1 * w + x0], src[y1 * w + x1], fx);
                dst[y * newWidth + x] = Mix(top, bottom, fy);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }

    static Color Mix(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
