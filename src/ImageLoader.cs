using UnityEngine;

public class ImageLoader
{
    /// <summary>
    /// Returns null when the bytes are not an image LoadImage accepts; callers must handle that.
    /// </summary>
    public static Sprite OnImageDownloadSuccess(byte[] data)
    {
        // Create a texture and load the image data
        Texture2D texture = new Texture2D(2, 2); // Size will be adjusted when loaded

        // LoadImage resizes the 2x2 placeholder to the decoded image size, so the sprite rect uses
        // the real width and height.
        if (texture.LoadImage(data))
        {
            // Create a sprite from the texture
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            Debug.LogError("Failed to load image.");
            return null;
        }
    }
}
