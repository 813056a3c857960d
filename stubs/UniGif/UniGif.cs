// Stand-in for the UniGif plug-in: GIF bytes to textures, decoded by the NuGet package Sdcb.SimdCodecs.Gif.
using System.Collections.Generic;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;

public static class UniGif
{
    /// <summary>A decoded frame.</summary>
    public class GifTexture
    {
        public Texture2D texture2d;
        public GifTexture(Texture2D tex) { texture2d = tex; }
    }

    /// <summary>
    /// Decodes the first frame (the canvas as a viewer shows it) into a texture, rows bottom-up as Unity
    /// keeps them. loopCount is the stored NETSCAPE2.0 count (0: forever), -1 without one.
    /// Returns an empty list when the bytes are not a decodable GIF.
    /// </summary>
    public static List<GifTexture> GetTextureList(byte[] bytes, out int width, out int height, out int loopCount,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        width = height = 0;
        loopCount = -1;
        if (bytes == null || !GifDecoder.TryReadInfo(bytes, out var info)) { if (debugLog) Debug.Log("UniGif: not a GIF"); return new List<GifTexture>(); }
        byte[] rgba;
        try { rgba = GifDecoder.Decode(bytes).Rgba; }
        catch (System.IO.InvalidDataException e) { if (debugLog) Debug.Log("UniGif: " + e.Message); return new List<GifTexture>(); }

        width = info.Width;
        height = info.Height;
        loopCount = info.LoopCount ?? -1;
        var pixels = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            int src = (height - 1 - y) * width * 4, dst = y * width;
            for (int x = 0; x < width; x++, src += 4)
                pixels[dst + x] = new Color32(rgba[src], rgba[src + 1], rgba[src + 2], rgba[src + 3]);
        }
        var tex = new Texture2D(width, height, TextureFormat.ARGB32, false) { filterMode = filterMode, wrapMode = wrapMode };
        tex.SetPixels32(pixels);
        tex.Apply();
        if (debugLog) Debug.Log("UniGif: " + width + "x" + height + ", " + info.FrameCount + " frame(s)");
        return new List<GifTexture> { new GifTexture(tex) };
    }
}
