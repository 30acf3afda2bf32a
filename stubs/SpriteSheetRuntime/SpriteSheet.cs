/*
 * Stands in for the SpriteSheetRuntime library of the XNA "sprite sheet" content sample: one
 * texture plus a name -> source rectangle table, read from an .xnb written by the content-pipeline
 * piece in stubs/SpriteSheetPipeline (SpriteSheetWriter).
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private readonly Dictionary<string, Rectangle> rectangles = new Dictionary<string, Rectangle>();

        internal Texture2D texture;

        /// <summary>Get-only, so XmlSerializer (which clones the player) passes it by.</summary>
        public Texture2D Texture { get { return texture; } }

        /// <summary>An unknown name throws KeyNotFoundException.</summary>
        public Rectangle SourceRectangle(string name)
        {
            return rectangles[name];
        }

        public bool Contains(string name)
        {
            return name != null && rectangles.ContainsKey(name);
        }

        internal void Add(string name, Rectangle rectangle)
        {
            rectangles[name] = rectangle;
        }
    }

    /// <summary>
    /// Layout written by SpriteSheetWriter: the texture, the sprite count, then per sprite its name
    /// and X, Y, Width, Height as Int32.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            var sheet = existingInstance ?? new SpriteSheet();
            sheet.texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                sheet.Add(name, new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));
            }
            return sheet;
        }
    }
}
