/*
 * A reusable muzzle-flash sprite. Respawn revives it with a new texture region, scale, pivot
 * origins and flip, then starts a scene interpolator that fades the tint. The interpolator's
 * completion callback marks the flash invalid, and Draw does nothing while it is invalid. Draw
 * picks the origin and horizontal flip from the shooter's facing, so one flash can serve both
 * directions.
 */
namespace ZomLib.Weapons
{
    using Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class MuzzleFlash
    {
    	/// <summary>
    	/// While false, Draw skips the flash. It is set by Respawn and cleared when the fade
    	/// completes.
    	/// </summary>
    	public bool IsValid;
    	public Texture2D Texture;
    	public Rectangle SourceRectangle;
    	public float CurrentTime;
        public Color Tint;

        public void Respawn(Vector2 size, Texture2D texture, Rectangle sourceRect, float time, bool flipVertical)
        {
            this.IsValid = true;
            this.Texture = texture;
            this.SourceRectangle = sourceRect;
            // Scale maps the source rectangle onto the requested size. For example, a 64x32 source
            // drawn at size 32x16 gives a scale of (0.5, 0.5).
            this.scale = new Vector2(size.X / sourceRect.Width, size.Y / sourceRect.Height);
            // Origin is in source pixels. A negative X places the sprite 64 source pixels ahead of
            // the draw position along its rotation. The flipped origin of 128 is used when the
            // sprite is mirrored for a left-facing shooter.
            this.origin = new Vector2(-64, sourceRect.Height / 2);
            this.flippedOrigin = new Vector2(128, sourceRect.Height / 2);
            if (flipVertical)
            {
                this.spriteEffects = SpriteEffects.FlipVertically;
            }
            else
            {
                this.spriteEffects = SpriteEffects.None;
            }

            // Both fade callbacks write to this same object's Tint, interpolator and IsValid. The
            // earlier fade is therefore stopped and dropped before a new one starts on the reused
            // flash.
            if (this.interpolator != null)
            {
                this.interpolator.Stop();
                this.interpolator = null;
            }

            this.interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1, 0, time, InterpolatorScales.Cubic, 
                                                        delegate(Interpolator step)
                                                        {
                                                            // Tint is white scaled by the interpolated value, so
                                                            // the flash dims as the value moves from 1 toward 0.
                                                            this.Tint = Color.White*step.Value;
                                                        }, 
                                                        delegate(Interpolator complete)
                                                        {
                                                            this.interpolator = null;
                                                            this.IsValid = false;
                                                        });

        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float rotation, bool facingRight)
        {
            if (IsValid)
            {
                spriteBatch.Draw(Texture,
                                 position,
                                 SourceRectangle,
                                 Tint,
                                 rotation,
                                 (facingRight) ? this.origin : this.flippedOrigin,
                                 this.scale,
                                 (facingRight) ? this.spriteEffects : this.spriteEffects | SpriteEffects.FlipHorizontally,
                                 0);
            }
        }

        protected Interpolator interpolator;
        protected Vector2 origin;
        protected Vector2 flippedOrigin;
        protected Vector2 scale;
        protected SpriteEffects spriteEffects;
    }

    
}
