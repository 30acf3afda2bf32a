/*
 * Draws the aiming reticle where the player is aiming. With a gamepad it sits 200 units from a
 * fixed point along the last aim direction; with the mouse it follows the cursor. The sprite is
 * scaled to 32 pixels and centred on that point, and nothing moves or draws while Player is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Tweaker;
using HUD;
using Core;
using ZomLib.Input;

namespace ZomLib.HUD
{
    public class Crosshair : HUDComponent
    {
        protected float rotation;
        protected Vector2 position;
        protected Vector2 origin;
        protected Vector2 scale;
        protected bool shouldDraw;

        protected Color color;

        protected string spriteSheetIndex;
        private static float CROSSHAIR_DISTANCE = 200.0f;
        private static float CROSSHAIR_SIZE = 32.0f;
        private static Color CROSSHAIR_COLOR = Color.White * 0.7f;
        /// <summary>
        /// While this is null, Update leaves the position unchanged and Draw skips the sprite.
        /// </summary>
        public Player Player{ get; set; }

        public Crosshair(HUDManager hudManager)
            : base(hudManager, new Vector2(5f), false)
        {
            color = CROSSHAIR_COLOR;
        }

        public override void LoadContent(ContentManager content)
        {
            spriteSheetIndex = "crosshair";
            Rectangle currentSourceRectangle = hudManager.SpriteSheet.SourceRectangle(spriteSheetIndex);
            // The origin at the sprite's centre makes position the centre of the reticle.
            origin = new Vector2(currentSourceRectangle.Width / 2, currentSourceRectangle.Height / 2);
            // Scales the sprite to 32 pixels on each axis; for example, a 64 by 64 source gives a
            // scale of 0.5.
            scale = new Vector2(CROSSHAIR_SIZE / currentSourceRectangle.Width, CROSSHAIR_SIZE / currentSourceRectangle.Height);
        }

        public override void Update(GameTime gameTime)
        {
            if (Player != null)
            {

                bool result = true;
                result = SaveManager.Instance.UserSettings.ControlsMode == ControlsModeEnum.Gamepad;

                if (result)
                {
                    // A fixed point plus 200 units along LastAimingVector; an aim of (1, 0) puts
                    // the reticle at (840, 360).
                    position = new Vector2(640.0f, 360.0f) + CROSSHAIR_DISTANCE * Player.LastAimingVector;
                }
                else
                {
                    position = Player.PlayerInput.MousePosition;
                }                
            }            
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Player != null)
            {
                spriteBatch.Draw(hudManager.SpriteSheet.Texture, position, hudManager.SpriteSheet.SourceRectangle(spriteSheetIndex),
                                    color, rotation, origin, scale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
