/*
 * Base for physics pickups that stay out of the simulation until placed and drop out again when
 * collected. The constructor disables the body and sets heavy damping, a dynamic body type and
 * collision filtering; Respawn enables and moves it with its motion cleared, and Pickup, also
 * reached through Activate, disables it and marks it inactive, so the same object can be respawned
 * repeatedly.
 */
using ZomLib.Level.Props;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using FarseerPhysics;
using Core;

namespace ZomLib.Items
{
    public abstract class AbstractPickup : Prop
    {
        #region Constructor

        public AbstractPickup(Fixture fixture) : base(fixture)
        {
            // Starts disabled so the pickup takes no part in the simulation until Respawn.
            this.fixture.Body.Enabled = false;
            this.fixture.Friction = 0.96f;
            // High damping makes thrown pickups slow to a stop quickly.
            this.fixture.Body.LinearDamping = 0.95f;
            this.fixture.Body.AngularDamping = 0.95f;
            this.fixture.Body.BodyType = BodyType.Dynamic;
            this.fixture.CollisionFilter.CollisionCategories = Category.Cat4;
            // Clearing CollidesWith first leaves only the three categories added below.
            this.fixture.CollisionFilter.CollidesWith = Category.None;
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2); // player
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat1); // wall
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat4); // pickup
            SolidToRayProjectiles = false;
            ShouldDrawShadow = false;

            SortValue = -10000.0f;
        }

        #endregion

        public override void LoadContent(ContentManager content)
        {
            LoadContent(content, Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet);
        }

        public virtual void Pickup(Player newOwner)
        {
            fixture.Body.Enabled = false;
            IsActive = false;
        }

        public override void Activate(Player player)
        {
            Pickup(player);
        }

        public virtual void Respawn(Microsoft.Xna.Framework.Vector2 position)
        {
            IsActive = true;
            fixture.Body.Enabled = true;

            fixture.Body.Position = position;
            // Clears any velocity left from earlier use so the pickup appears at rest.
            fixture.Body.ResetDynamics();
        }
    }
}
