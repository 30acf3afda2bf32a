/*
 * Pulses red bands along the screen edges while the player's health is below a threshold. The
 * lower the health, the stronger and faster the pulse. Draws with the blank sprite of the screen
 * sprite sheet, stretched to the back buffer, in its own sprite batch.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using ZomLib.Stats;

namespace ZomLib.Effects
{
    public class HealthWarning
    {
        protected static float LOW_HEALTH_PERCENTAGE = 0.35f;
        protected static float MAX_ALPHA = 0.5f;
        /// <summary>
        /// Band width as a fraction of the smaller screen side.
        /// </summary>
        protected static float BAND_SIZE = 0.06f;

        protected SpriteSheet spriteSheet;
        protected float phase;
        protected float strength;

        public void LoadContent(ContentManager content)
        {
            spriteSheet = ScreenManager.Instance.ScreenSpriteSheet;
        }

        public void Update(GameTime gameTime)
        {
            PlayerStats stats = SceneManager.Instance.CurrentScene.Player.Stats;
            float ratio = (float)stats.Health / stats.MaxHealth;

            // 0 at the threshold, 1 at zero health; e.g. half the threshold gives 0.5.
            strength = MathHelper.Clamp(1f - ratio / LOW_HEALTH_PERCENTAGE, 0f, 1f);
            // One to three pulses a second, rising as health falls.
            phase += (float)gameTime.ElapsedGameTime.TotalSeconds * MathHelper.TwoPi * (1f + 2f * strength);
            phase %= MathHelper.TwoPi;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (strength <= 0)
            {
                return;
            }

            float alpha = MAX_ALPHA * (0.5f + 0.5f * strength) * (0.5f + 0.5f * (float)Math.Sin(phase));
            Color color = Color.Red * alpha;
            int width = RenderManager.Instance.BackBufferWidth;
            int height = RenderManager.Instance.BackBufferHeight;
            int band = (int)(Math.Min(width, height) * BAND_SIZE);
            Rectangle source = spriteSheet.SourceRectangle("blank");

            spriteBatch.Begin();
            spriteBatch.Draw(spriteSheet.Texture, new Rectangle(0, 0, width, band), source, color);
            spriteBatch.Draw(spriteSheet.Texture, new Rectangle(0, height - band, width, band), source, color);
            spriteBatch.Draw(spriteSheet.Texture, new Rectangle(0, band, band, height - 2 * band), source, color);
            spriteBatch.Draw(spriteSheet.Texture, new Rectangle(width - band, band, band, height - 2 * band), source, color);
            spriteBatch.End();
        }
    }
}
