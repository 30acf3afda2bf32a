/*
 * Stands in for the content-pipeline half of the XNA "sprite sheet" sample. mgcb loads this
 * assembly by /reference:. Input: a .sheet text file, one sprite name a line, optionally followed
 * by a width and a height in pixels (default 32 32) and "clear" for a transparent sprite; blank
 * lines and lines starting with '#' are skipped. Output: one placeholder texture holding every
 * sprite as a white (or transparent) rectangle, plus
 * the name -> rectangle table, read at run time by SpriteSheetRuntime.SpriteSheetReader (Stubs).
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SpriteSheetPipeline
{
    public class SpriteSheetContent
    {
        public Texture2DContent Texture;
        public List<KeyValuePair<string, Rectangle>> Sprites = new List<KeyValuePair<string, Rectangle>>();
    }

    [ContentImporter(".sheet", DisplayName = "Sprite Sheet List Importer", DefaultProcessor = "PassThroughProcessor")]
    public class SpriteSheetImporter : ContentImporter<SpriteSheetContent>
    {
        const int DefaultSize = 32;
        const int MaxRowWidth = 1024;

        public override SpriteSheetContent Import(string filename, ContentImporterContext context)
        {
            var sheet = new SpriteSheetContent();
            var seen = new HashSet<string>();
            var clear = new List<Rectangle>();
            int x = 0, y = 0, rowHeight = 0, width = 1, height = 1;
            foreach (string raw in File.ReadAllLines(filename))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string name = parts[0];
                int w = parts.Length > 2 ? int.Parse(parts[1]) : DefaultSize;
                int h = parts.Length > 2 ? int.Parse(parts[2]) : DefaultSize;
                if (!seen.Add(name))
                    throw new InvalidContentException("Duplicate sprite name '" + name + "' in " + filename);
                // Sprites run left to right and wrap to a new row, under the tallest sprite of the
                // row, once one would pass 1024 pixels; a wider sprite still gets a row of its
                // own, as x is 0 there. With 600 and 500 wide sprites, the second goes to (0,
                // height of the first).
                if (x > 0 && x + w > MaxRowWidth)
                {
                    x = 0;
                    y += rowHeight;
                    rowHeight = 0;
                }
                var rect = new Rectangle(x, y, w, h);
                sheet.Sprites.Add(new KeyValuePair<string, Rectangle>(name, rect));
                if (parts.Length > 3 && parts[3] == "clear")
                    clear.Add(rect);
                x += w;
                rowHeight = Math.Max(rowHeight, h);
                width = Math.Max(width, x);
                height = Math.Max(height, y + rowHeight);
            }

            // Every pixel starts opaque white, and each clear rectangle is zeroed row by row into
            // transparent black.
            var pixels = new byte[width * height * 4];
            Array.Fill(pixels, (byte)255);
            foreach (Rectangle r in clear)
                for (int row = r.Top; row < r.Bottom; row++)
                    Array.Clear(pixels, (row * width + r.Left) * 4, r.Width * 4);
            var bitmap = new PixelBitmapContent<Color>(width, height);
            bitmap.SetPixelData(pixels);
            sheet.Texture = new Texture2DContent();
            sheet.Texture.Mipmaps.Add(bitmap);
            return sheet;
        }
    }

    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.Texture);
            output.Write(value.Sprites.Count);
            foreach (var sprite in value.Sprites)
            {
                output.Write(sprite.Key);
                output.Write(sprite.Value.X);
                output.Write(sprite.Value.Y);
                output.Write(sprite.Value.Width);
                output.Write(sprite.Value.Height);
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, Stubs";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheet, Stubs";
        }
    }
}
