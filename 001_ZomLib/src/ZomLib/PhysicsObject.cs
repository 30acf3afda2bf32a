/*
 * Base for game objects that are backed by a Farseer fixture and drawn from a sprite sheet.
 * Assigning Fixture links the fixture back to this object through UserData and routes its
 * collision events to the virtual handlers, so code holding a fixture can reach the object.
 * LoadContent must run before drawing: it works out the sprite origin and scale from the sheet
 * rectangle and the wanted render size, and the same for the shadow. Drawing follows the body's
 * position and rotation. In fog of war, the object is drawn grey or skipped.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using ZomLib.Audio;
using SpriteSheetRuntime;
using ZomLib.Weapons;

namespace ZomLib
{
    public abstract class PhysicsObject : Entity, IPhysical
    {
        //PHYSICS
        [XmlIgnore]
        protected Fixture fixture;
        [XmlIgnore]
        public Fixture Fixture
        {
            get { return fixture; }
            // UserData is set to this object so collision and ray code can cast a fixture back to
            // its owner. A null value fails here, because the next line dereferences it.
            set
            {
                this.fixture = value;
                fixture.UserData = this;
                fixture.OnCollision += OnCollision;
                fixture.AfterCollision += AfterCollision;
            }
        }

        //RENDERING
        public bool IsRenderable { get; set; }

        /// <summary>
        /// Not serialized. Subclasses set it; floor tiles set it to int.MinValue.
        /// </summary>
        [XmlIgnore]
        public float SortValue;

        protected SpriteSheet spriteSheet;
        protected string spriteSheetIndexName;
        protected Vector2 textureOrigin;
        protected Vector2 scale;
        protected Vector2 renderDimensions;
        protected Vector2 renderOffset;

        protected Vector2 shadowTextureOrigin;
        protected Vector2 shadowScale;
        protected Vector2 shadowRenderOffset;

        public bool IsActive { get; set; }

        public bool SolidToRayProjectiles { get; set; }

        public Material.MaterialEnum MaterialType { get; set; }

        public string SpriteSheetIndexName
        {
            get { return spriteSheetIndexName; }
            set { spriteSheetIndexName = value; }
        }

        public SpriteSheet SpriteSheet
        {
            get { return spriteSheet; }
            set { spriteSheet = value; }
        }

        /// <summary>
        /// These are the layer depths passed to SpriteBatch.Draw. The shadow uses -0.45 against the
        /// body's -0.5, and subclasses may change both, as floor tiles do.
        /// </summary>
        protected float ENTITY_DEPTH = -0.5f;
        protected float ENTITY_SHADOW_DEPTH = -0.45f;

        public Vector2 RenderDimensions
        {
            get { return renderDimensions; }
            set{ renderDimensions = value; }
        }

        public bool HasBeenSeen { get; set; }

        public bool ShouldDrawShadow { get; set; }

        /// <summary>
        /// The color that the object gets rendered in by default (other than when it's damaged or being affected by something)
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// If true, then the object will be drawn when in gray mode by Fog of War. If false, it won't be drawn at all unless the player has line of sight.
        /// </summary>
        public bool ShouldDrawInFogOfWar { get; set; }

        /// <summary>
        /// HasBeenSeen starts as true, so in fog of war a new object is drawn grey rather than
        /// skipped. IsActive starts as false.
        /// </summary>
        public PhysicsObject()
        {
            IsActive = false;
            SolidToRayProjectiles = true;
            HasBeenSeen = true; 
            ShouldDrawShadow = true;
            Tint = Color.White;
            ShouldDrawInFogOfWar = false;
            IsRenderable = true;
        }

        /// <summary>
        /// Runs the default constructor first, then hooks up the fixture through the property, so
        /// UserData and the collision handlers are set.
        /// </summary>
        public PhysicsObject(Fixture fixture) : this()
        {
            Fixture = fixture;
            MaterialType = Material.MaterialEnum.None;
        }

        /// <summary>
        /// Loads all assets necessary to render the Object.
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content, SpriteSheet spriteSheet)
        {
            this.spriteSheet = spriteSheet;
            // Example: a 64x32 source rectangle with render dimensions of 2x1 gives an origin of
            // (32, 16) and a scale of (2/64, 1/32). The sprite is then centered on the body and
            // drawn at its world size.
            Rectangle sourceRectangle = spriteSheet.SourceRectangle(spriteSheetIndexName);
            textureOrigin = new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f);
            scale = new Vector2(renderDimensions.X / sourceRectangle.Width, renderDimensions.Y / sourceRectangle.Height);

            // The shadow sprite is treated as 128x128, centered at 64. Its size is the render
            // width plus 0.75 on both axes, so a width of 2 gives a scale of 2.75/128 each way. It
            // is offset along Y by 0.95 times half the render height; a height of 2 gives an
            // offset of 0.95.
            shadowTextureOrigin = new Vector2(64f);
            Vector2 shadowDimensions = new Vector2(renderDimensions.X + 0.75f);
            shadowScale = new Vector2(shadowDimensions.X / 128f, shadowDimensions.Y / 128f);
            shadowRenderOffset = new Vector2(0, renderDimensions.Y * 0.95f / 2);
        }

        public virtual void LoadContent(ContentManager content)
        {
            // Uses the current scene's shared sprite sheet. Callers that need another sheet can
            // use the overload that takes a sheet.
            LoadContent(content, SceneManager.Instance.CurrentScene.AssetManager.SpriteSheet);
        }

        /// <summary>
        /// Deal damage to an object, and do whatever reaction calculations we need or 
        /// designers want.
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="damageType"></param>
        /// <param name="direction"></param>
        /// <param name="hitPoint"></param>
        public virtual void  TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint)
        {

        }

        public virtual void  Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Draw(gameTime, spriteBatch, this.Tint);
        }

        /// <summary>
        /// In fog of war, objects never seen are skipped and seen ones are drawn grey. Outside fog
        /// of war the Tint is used, whatever HasBeenSeen says.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isFogOfWar)
        {
            //if we've seen this object in the past and we're in fog of war mode
            if (HasBeenSeen || !isFogOfWar)
            {
                Draw(gameTime, spriteBatch, isFogOfWar ? Color.Gray : this.Tint);
            }
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, Color color)
        {
            // The sprite is placed at the body's position plus renderOffset and turns with the
            // body. Both the fixture and LoadContent must be set before this runs.
            spriteBatch.Draw(spriteSheet.Texture, fixture.Body.Position + renderOffset, spriteSheet.SourceRectangle(spriteSheetIndexName), color, fixture.Body.Rotation, textureOrigin, scale, SpriteEffects.None, ENTITY_DEPTH);
        }

        public virtual void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (ShouldDrawShadow)
            {
                // The shadow always uses the "shadow" sprite with no rotation and White. It
                // ignores Tint and fog-of-war greying.
                spriteBatch.Draw(spriteSheet.Texture, fixture.Body.Position + shadowRenderOffset, spriteSheet.SourceRectangle("shadow"), Color.White, 0, shadowTextureOrigin, shadowScale, SpriteEffects.None, ENTITY_SHADOW_DEPTH);
            }
        }

        /// <summary>
        /// Looks up the hit sound for this object's material and plays it at the body's position.
        /// </summary>
        public virtual void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
            //Play a sound by default. This is useful because found guns won't make any noise otherwise
            AudioManager.Instance.PlayCue(Material.GetHitCueName(this.MaterialType), fixture.Body.Position);
        }

        /// <summary>
        /// Returning true lets Farseer resolve the contact. A subclass returns false to let bodies
        /// pass through.
        /// </summary>
        public virtual bool OnCollision(Fixture fixtureA, Fixture fixtureB, Contact manifold)
        {
            return true;
        }

        public virtual void AfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
        }

        /// <summary>
        /// Called when player collides with object. Return false if you don't want the collision to resolve
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public virtual bool OnPlayerCollision(Player player)
        {
            return true;
        }
    }
}
