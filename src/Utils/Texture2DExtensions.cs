using UnityEngine;

/// <summary>
/// Resizing of textures loaded at run time (file browser previews).
/// </summary>
public static class Texture2DExtensions
{
	/// <summary>Resamples the texture to width x height (bilinear) in place.</summary>
	public static void Scale(this Texture2D tex, int width, int height)
	{
		if (tex == null || width <= 0 || height <= 0)
		{
			return;
		}
		var pixels = new Color[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				pixels[y * width + x] = tex.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
			}
		}
		tex.Reinitialize(width, height);
		tex.SetPixels(pixels);
		tex.Apply();
	}
}
