/*
 * Base for level props. The constructor marks each prop active, activatable and showing a callout,
 * puts its fixture in collision category Cat1, and gives it a metal material; subclasses implement
 * Activate and may override these values. LoadContent draws from the current scene's prop sprite
 * sheet. A ray hit adds debris at the hit point before the base hit handling runs, and the minimap
 * icon is drawn with the normal Draw unless a subclass overrides it.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Weapons;

namespace ZomLib.Level.Props
{
    /// <summary>
    /// Base class for a Prop
    /// </summary>
    public abstract class Prop : PhysicsObject
    {
        public string Name { get; set; }
        public bool Activatable { get; set; }
        public bool ShowCallout { get; set; }
        public string MinimapIconName { get; set; }

        public abstract void Activate(Player player);

        public Prop(Fixture fixture) : base(fixture)
        {
            IsActive = true;
            Activatable = true;
            ShowCallout = true;

            // This is set on the fixture passed in, so subclasses that change the category must do
            // so after this constructor.
            fixture.CollisionFilter.CollisionCategories = Category.Cat1;

            MaterialType = Material.MaterialEnum.Metal;
        }

        /// <summary>
        /// Loads the content for the prop, using the default PropSpriteSheet.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            LoadContent(content, Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.PropSpriteSheet);
        }

        public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
        {
            // Debris is spawned facing along the hit normal, then the base handling runs.
            Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddDebris(data.HitPoint, data.Normal);
            base.OnRayCollision(data, weaponOwner);
        }

        public virtual void DrawMinimapIcon(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Draw(gameTime, spriteBatch);
        }
    }
}
