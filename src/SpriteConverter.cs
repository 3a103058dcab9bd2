/*
 * Converts JPEG or PNG bytes from the loader into a Unity sprite, choosing support from the
 * content's media type alone.
 */
using System;
using System.Linq;
using System.Net.Mime;
using System.Text;
using Silphid.Loadzup;
using UnityEngine;

public class SpriteConverter : IConverter
{
    private readonly string[] _imageMediaTypes = {"image/jpeg", "image/png"};

    public bool Supports<T>(byte[] bytes, ContentType contentType) =>
        _imageMediaTypes.Contains(contentType.MediaType);

    public T Convert<T>(byte[] bytes, ContentType contentType, Encoding encoding)
    {
        // LoadImage replaces the 2x2 placeholder with the image's own size. The sprite covers the
        // whole texture with a centred pivot, and the cast through object throws unless T is
        // Sprite or one of its base types.
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        return (T)(object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.50f, 0.50f));
    }
}
