/*
 * Runs a floor trap that the player sets off by walking onto its sensor. Activate plays a trigger
 * sound and marks the trap as triggered. Chained scene timers then raise the spikes after 0.85 s,
 * keep the damage circle active for 1.75 s, lower them, and re-arm the trap after a further 4 s.
 * isTriggered is shared by these steps and blocks new triggers for the whole cycle, about 6.6 s
 * from trigger to re-arm. The same timers swap the sprite between the up and down frames.
 */
#region using statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Core;

using ZomLib.Input;
using ZomLib.Audio;

#endregion

namespace ZomLib.Level.Props
{
    /// <summary>
    /// A trap that damages the player
    /// </summary>
    public class FloorSpike : Prop
    {
        #region Constants
        /// <summary>
        /// Side length of the square sensor; the damage circle's radius is half of it, 1.5.
        /// </summary>
        static private float PHYSICS_WIDTH = 3f;
        static private float RENDER_WIDTH = 4f;
        static private float FORCE = 1000f;
        static private float TRIGGER_DELAY = 0.85f;
        static private float UP_TIME = 1.75f;
        static private float COOLDOWN = 4f;

        static private string SPIKES_UP_TEXTURE = "floor_spike_up";
        static private string SPIKES_DOWN_TEXTURE = "floor_spike_down"; 
        #endregion

        #region Fields
        /// <summary>
        /// True from the first trigger until the cooldown timer clears it, so overlapping triggers
        /// are ignored.
        /// </summary>
        protected bool isTriggered;
        protected DamageCircle damageCircle;
        #endregion

        #region Constructor
        public FloorSpike(Vector2 position, int damage) : base(FixtureFactory.CreateRectangle(SceneManager.Instance.CurrentScene.World, PHYSICS_WIDTH, PHYSICS_WIDTH, 1f, position))
        {  
            this.renderDimensions = new Vector2(RENDER_WIDTH);

            this.spriteSheetIndexName = SPIKES_DOWN_TEXTURE;
            this.Activatable = false;
            this.isTriggered = false;
            this.SolidToRayProjectiles = false;
            this.ShouldDrawShadow = false;
            
            // The fixture ends up in category Cat6 only. The second CollidesWith assignment
            // replaces the first, so it collides with Cat2 only.
            this.fixture.CollisionFilter.CollisionCategories = Category.None;
            this.fixture.CollisionFilter.AddCollisionCategory(Category.Cat6);
            this.fixture.CollisionFilter.CollidesWith = Category.None;
            this.fixture.CollisionFilter.CollidesWith = Category.Cat2;
            // As a sensor it reports overlaps without pushing bodies, so the player can walk onto
            // it.
            this.fixture.IsSensor = true;


            //damaging circle
            this.damageCircle = new DamageCircle(SceneManager.Instance.CurrentScene.World, PHYSICS_WIDTH / 2, null);
            // The damage circle is centred on the trap, but it damages nothing until SpikesUp
            // activates it.
            this.damageCircle.Fixture.Body.Position = this.fixture.Body.Position;
            this.damageCircle.Damage = damage;
            this.damageCircle.Force = FORCE;
            this.damageCircle.DamageType = DamageType.Melee;
            this.damageCircle.Owner = null;
            this.SortValue = -10000f; //nothing below this point
        } 
        #endregion


        public override bool OnPlayerCollision(Player player)
        {
            Activate(player);
            return false;
        }

        public override void Activate(Player player)
        {
            //if player hits the trap
            //the floor spikes up
            if(!isTriggered)
            {
                //lock off the trap so only ONE spike array will be dealt at any one time
                AudioManager.Instance.PlayCue("trap_trigger", this.fixture.Body.Position);

                isTriggered = true;
                // The lambda runs once (the false argument) after TRIGGER_DELAY, which gives the
                // player time to step off.
                SceneManager.Instance.CurrentScene.Timers.Create(TRIGGER_DELAY, false, delay => { SpikesUp(); });
            }
        }

        //the spikes go up and damage the player if hurt
        private void SpikesUp()
        {
            this.damageCircle.Activate(); //now damage things that collide here
            this.spriteSheetIndexName = SPIKES_UP_TEXTURE;

            AudioManager.Instance.PlayCue("spikes_up", this.fixture.Body.Position);
            // The spikes stay up and dangerous for UP_TIME before SpikesDown runs.
            SceneManager.Instance.CurrentScene.Timers.Create(UP_TIME, false, spikesDown => { SpikesDown(); });
        }
        //the spikes go back down and unlock the trigger
        //so the player can activate them again after a cooldown period
        private void SpikesDown()
        {
            this.damageCircle.Deactivate(); //stop damaging things that collide here
            this.spriteSheetIndexName = SPIKES_DOWN_TEXTURE;

            // isTriggered is cleared only after COOLDOWN, so the trap can't fire again until then.
            SceneManager.Instance.CurrentScene.Timers.Create(COOLDOWN, false, spikesDown => { isTriggered = false; });
        }
    }
}
