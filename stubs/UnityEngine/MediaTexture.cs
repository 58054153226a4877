// Stand-in for Unity's Texture, Texture2D, Sprite and Material (images are decoded for their size; nothing is drawn).
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Decodes a png/jpg/bmp/tga/gif for its size; on failure it becomes Unity's 8x8 error image.
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                width = 8;
                height = 8;
                return false;
            }
        }

        // Helpers for the player and the tests.
        public static Texture2D FromBytes(byte[] data, string name = "")
        {
            var texture = new Texture2D(2, 2) { name = name ?? "" };
            return texture.LoadImage(data) ? texture : null;
        }

        public static Texture2D FromFile(string path)
            => FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }          // in pixels, as Unity reports it
        public float pixelsPerUnit { get; private set; } = 100f;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Material : Object
    {
        public Material() { }
    }
}
