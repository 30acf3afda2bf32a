/*
 * Keeps blood splats and decals in fixed pools of 200 preallocated objects each. The pools are
 * reused round-robin, so once a pool is full a new entry overwrites the oldest and nothing is
 * allocated per hit. Static wall and floor decals live in separate growing lists with their own
 * draw methods, so the caller chooses when each layer is drawn. Every entry stores its source
 * rectangle with a scale of one over its pixel width, which makes the entry's own Scale its drawn
 * width in world units. LoadContent must run before any splat is drawn, because it supplies the
 * splat texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Core;

namespace ZomLib.Effects
{
    public class SplatSystem
    {
        /// <summary>
        /// These are the pool sizes, and the index arithmetic wraps by these same values, so each
        /// pool's length and its modulus must stay equal.
        /// </summary>
        protected static int MAX_SPLATS = 200;
        protected static int MAX_DECALS = 200;

        /// <summary>
        /// Slots are never removed. IsActive marks which ones Draw renders, and currentSplatIndex
        /// names the slot the next AddSplat takes.
        /// </summary>
        protected List<Splat> splatList;
        protected int currentSplatIndex;
        protected TextureData splatTextureData;

        protected List<Decal> decalList;
        protected int currentDecalIndex;

        /// <summary>
        /// Unlike the pools, these lists only grow, and nothing here removes or deactivates their
        /// entries.
        /// </summary>
        protected List<Decal> staticWallDecalList;
        protected List<Decal> staticFloorDecalList;

        /// <summary>
        /// Holds where a sprite sits on the sheet, its centre origin, and the scale that maps its
        /// pixel width to one world unit.
        /// </summary>
        public struct TextureData
        {
            public Texture2D Texture;
            public Rectangle SourceRect;
            public float Scale;
            public Vector2 Origin;
        }

        public SplatSystem()
        {
            splatList = new List<Splat>(MAX_SPLATS);
            // The list is filled to Capacity so every index the ring can reach already exists,
            // since AddSplat indexes without checking.
            for (int i = 0; i < splatList.Capacity; ++i)
            {
                splatList.Add(new Splat() { IsActive = false });
            }

            decalList = new List<Decal>(MAX_DECALS);
            for (int i = 0; i < decalList.Capacity; ++i)
            {
                decalList.Add(new Decal() { IsActive = false });
            }

            staticWallDecalList = new List<Decal>();
            staticFloorDecalList = new List<Decal>();
        }

        public void LoadContent(ContentManager content)
        {
            // Reads the sprite sheet of whichever scene is current at load time, so the splat
            // texture stays tied to that sheet.
            Rectangle sourceRect = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.SourceRectangle("splat");

            // The origin uses integer halves, so a 63-pixel-wide sprite centres at 31. Scale is
            // one over the width, so a 64-pixel splat drawn with Scale 2 is 2 units wide.
            splatTextureData = new TextureData
            {
                Texture = SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet.Texture,
                SourceRect = sourceRect,
                Origin = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2),
                Scale = 1.0f / sourceRect.Width,
            };
        }

        public void AddSplat(Vector2 position, float scale, Color color)
        {
            // Splat is a class, so editing newSplat changes the pooled slot in place, and any
            // splat already there is overwritten.
            Splat newSplat = splatList[currentSplatIndex];

            newSplat.Position = position;
            newSplat.Scale = scale;
            newSplat.IsActive = true;

            newSplat.BaseColor = color;
            // The outline is the same colour at half brightness with alpha kept, so (200, 40, 40,
            // 255) gives (100, 20, 20, 255).
            newSplat.OutlineColor = new Color((byte)(color.R * 0.5f), (byte)(color.G * 0.5f), (byte)(color.B * 0.5f), color.A);

            // With 200 slots the index runs from 0 to 199, and the 201st call returns to slot 0.
            currentSplatIndex = (currentSplatIndex + 1) % MAX_SPLATS;
        }

        public void AddDecal(Vector2 position, float scale, string textureName, Color tint, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // A name missing from the sheet is ignored entirely: no slot is used and the index
            // does not advance.
            if (spriteSheet.Contains(textureName))
            {
                Decal newDecal = decalList[currentDecalIndex];

                newDecal.Tint = tint;
                newDecal.Position = position;
                newDecal.Scale = scale;
                newDecal.IsActive = true;

                newDecal.TextureData.Texture = spriteSheet.Texture;
                newDecal.TextureData.SourceRect = spriteSheet.SourceRectangle(textureName);
                // This uses the same centre and one-over-width scaling as the splat texture, so a
                // decal's Scale is also its width in world units.
                newDecal.TextureData.Origin = new Vector2(newDecal.TextureData.SourceRect.Width / 2, newDecal.TextureData.SourceRect.Height / 2);
                newDecal.TextureData.Scale = 1.0f / newDecal.TextureData.SourceRect.Width;

                currentDecalIndex = (currentDecalIndex + 1) % MAX_DECALS;
            }
        }

        internal void AddStaticWallDecal(Vector2 position, float scale, string textureName, Color tint, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            if (spriteSheet.Contains(textureName))
            {
                // Each static decal is a fresh object appended to its list, so their count is
                // limited only by memory.
                Decal newDecal = new Decal();

                newDecal.Tint = tint;
                newDecal.Position = position;
                newDecal.Scale = scale;
                newDecal.IsActive = true;

                newDecal.TextureData.Texture = spriteSheet.Texture;
                newDecal.TextureData.SourceRect = spriteSheet.SourceRectangle(textureName);
                newDecal.TextureData.Origin = new Vector2(newDecal.TextureData.SourceRect.Width / 2, newDecal.TextureData.SourceRect.Height / 2);
                newDecal.TextureData.Scale = 1.0f / newDecal.TextureData.SourceRect.Width;

                this.staticWallDecalList.Add(newDecal);
            }
        }

        internal void AddStaticFloorDecal(Vector2 position, float scale, string textureName, Color tint, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            if (spriteSheet.Contains(textureName))
            {
                Decal newDecal = new Decal();

                newDecal.Tint = tint;
                newDecal.Position = position;
                newDecal.Scale = scale;
                newDecal.IsActive = true;

                newDecal.TextureData.Texture = spriteSheet.Texture;
                newDecal.TextureData.SourceRect = spriteSheet.SourceRectangle(textureName);
                newDecal.TextureData.Origin = new Vector2(newDecal.TextureData.SourceRect.Width / 2, newDecal.TextureData.SourceRect.Height / 2);
                newDecal.TextureData.Scale = 1.0f / newDecal.TextureData.SourceRect.Width;

                this.staticFloorDecalList.Add(newDecal);
            }
        }

        /// <summary>
        /// Does nothing, so splats and decals persist until their slot is reused.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // All outlines are drawn before any fill, so at equal depth each outline stays under
            // every splat's fill, not only its own.
            foreach (var splat in splatList)
            {
                if (splat.IsActive)
                {
                    // The outline is drawn 0.15 units wider than the fill, so a splat of Scale 1
                    // gets a 1.15-unit halo with about 0.075 units showing on each side.
                    spriteBatch.Draw(splatTextureData.Texture,
                                        splat.Position,
                                        splatTextureData.SourceRect,
                                        splat.OutlineColor,
                                        0.0f,
                                        splatTextureData.Origin,
                                        splatTextureData.Scale * (splat.Scale + 0.15f),
                                        SpriteEffects.None,
                                        0.0f);
                }
            }

            foreach (var splat in splatList)
            {
                if (splat.IsActive)
                {
                    spriteBatch.Draw(splatTextureData.Texture,
                                        splat.Position,
                                        splatTextureData.SourceRect,
                                        splat.BaseColor,
                                        0.0f,
                                        splatTextureData.Origin,
                                        splatTextureData.Scale * splat.Scale,
                                        SpriteEffects.None,
                                        0.0f);
                }
            }

            // Pooled decals are drawn after the splats in the same pass.
            foreach (var decal in decalList)
            {
                if (decal.IsActive)
                {
                    spriteBatch.Draw(decal.TextureData.Texture,
                                        decal.Position,
                                        decal.TextureData.SourceRect,
                                        decal.Tint,
                                        0.0f,
                                        decal.TextureData.Origin,
                                        decal.TextureData.Scale * decal.Scale,
                                        SpriteEffects.None,
                                        0.0f);
                }
            }
        }

        /// <summary>
        /// Static wall decals are drawn only here, which lets the caller place them in a different
        /// pass from the pooled effects.
        /// </summary>
        internal void DrawStaticWallDecals(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var decal in staticWallDecalList)
            {
                if (decal.IsActive)
                {
                    spriteBatch.Draw(decal.TextureData.Texture,
                                        decal.Position,
                                        decal.TextureData.SourceRect,
                                        decal.Tint,
                                        0.0f,
                                        decal.TextureData.Origin,
                                        decal.TextureData.Scale * decal.Scale,
                                        SpriteEffects.None,
                                        0.0f);
                }
            }
        }

        /// <summary>
        /// Floor decals are drawn the same way but kept separate, so floor and wall layers can be
        /// ordered around other scene content.
        /// </summary>
        internal void DrawStaticFloorDecals(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var decal in staticFloorDecalList)
            {
                if (decal.IsActive)
                {
                    spriteBatch.Draw(decal.TextureData.Texture,
                                        decal.Position,
                                        decal.TextureData.SourceRect,
                                        decal.Tint,
                                        0.0f,
                                        decal.TextureData.Origin,
                                        decal.TextureData.Scale * decal.Scale,
                                        SpriteEffects.None,
                                        0.0f);
                }
            }
        }
    }
}
