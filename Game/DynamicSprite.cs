using System;
using System.Net.Http;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a downloaded picture on an Image once its md5 matches.
/// </summary>
public static class DynamicSprite
{
    /// <summary>
    /// Downloads url (synchronously); on a failed download or md5 mismatch the Image is left as it is.
    /// </summary>
    public static void LoadDynamicSprite(Image image, string url, string md5)
    {
        byte[] bytes;
        try
        {
            using (HttpClient client = new HttpClient())
            {
                bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
            }
        }
        catch (Exception e)
        {
            Debug.Log("LoadDynamicSprite " + url + " failed: " + e.Message);
            return;
        }

        if (!string.Equals(Convert.ToHexString(MD5.HashData(bytes)), md5, StringComparison.OrdinalIgnoreCase))
        {
            Debug.Log("LoadDynamicSprite " + url + ": md5 mismatch");
            return;
        }

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(bytes);
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
