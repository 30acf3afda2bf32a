/*
 * Pooled circular physics projectiles: each is built once with a disabled body and then reused.
 * Respawn copies a ProjectileData into the instance, enables and launches the body, rebuilds its
 * collision filter for the owner and starts a lifetime timer plus an optional particle-trail
 * timer. OnCollision applies damage and knockback, puts a short per-target collision cooldown in
 * place, and sets flaggedForDeath instead of shutting down directly. Update counts those cooldowns
 * down. Once the flag is set by a collision or by the lifetime timer, Update calls Die, which
 * disables the body, stops the timers and plays the ending for the projectile type.
 */
namespace ZomLib
{
    using System;
    using System.Collections.Generic;
    using Core;
    using FarseerPhysics.Dynamics;
    using FarseerPhysics.Factories;
    using GameStateManagement;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ZomLib.Audio;
    using ZomLib.Weapons;

    /// <summary>
    /// Physics Object representing a projectile fired from the weapons
    /// </summary>
    public class Projectile : PhysicsObject
    {
        /// <summary>
        /// The number of seconds this projectile exists, unless it collides first
        /// </summary>
        protected static readonly float TIME_TO_LIVE = 2.5f;

        /// <summary>
        /// The cooldown time between hits to a single monster, useful when a bouncing projectile
        /// hits the same monster multiple times in a row
        /// </summary>
        protected static float REPEAT_DAMAGE_COOLDOWN = 0.3f;

        /// <summary>
        /// The cooldown for dropping smoke puffs for the smoke trail projectile
        /// </summary>
        protected static float SMOKE_RATE = 0.04f;

        /// <summary>
        /// The cooldown for dropping fairy dust for the fairy projectile
        /// </summary>
        protected static float FAIRY_RATE = 0.04f;

        /// <summary>
        /// Flagged for death
        /// </summary>
        protected bool flaggedForDeath;

        /// <summary>
        /// The timer that controls how long this projectile stays alive for
        /// </summary>
        protected Timer expirationTimer;

        /// <summary>
        /// The timer that drops smoke particles
        /// </summary>
        protected Timer smokeTimer;

        /// <summary>
        /// List of fixtures that this projectile will cause damage to.
        /// Disabled on states are used for objects that are destructable but use
        /// physics objects that won't collide with objects of the same type.
        /// </summary>
        protected List<DisabledOnData> disabledOnFixtures;

        /// <summary>
        /// The explosion that we create when a projectile collides with someone
        /// </summary>
        protected Explosion explosion;

        /// <summary>
        /// Gets the actor that owns this projectile
        /// </summary>
        public IWeaponUser Owner { get; protected set; }

        /// <summary>
        /// Gets or sets the amount of damage to do to objects hit
        /// </summary>
        public int Damage { get; set; }

        /// <summary>
        /// Gets or sets the force to apply upon hitting an object
        /// </summary>
        public float Force { get; set; }

        /// <summary>
        /// Gets or sets the radius for an explosion at the place the projectile
        /// hits, if the projectile is an explosive
        /// </summary>
        public float ExplosionRadius { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the projectile should go through
        /// anything it hits and keep on going until it goes out of bounds
        /// </summary>
        public bool Piercing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the projectile should bounce off walls
        /// </summary>
        public bool Bouncing { get; set; }

        /// <summary>
        /// Gets or sets the ProjectileTypeEnum describing the type of
        /// the projectile.
        /// </summary>
        public ZomDataTypes.ProjectileTypeEnum ProjectileType { get; set; }

        /// <summary>
        /// Initializes a new instance of the Projectile class
        /// </summary>
        public Projectile()
            : this(FixtureFactory.CreateCircle(SceneManager.Instance.CurrentScene.World, 0.5f, 1f), 1f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Projectile class
        /// </summary>
        /// <param name="fixture">The fixture to use</param>
        /// <param name="circumference">The circumference the object is rendered at</param>
        public Projectile(Fixture fixture, float circumference)
            : base(fixture)
        {
            // Holds the fixtures this projectile is currently ignoring, each with the seconds left
            // before collision with it is restored; OnCollision fills it, Update drains it and
            // Respawn clears it.
            this.disabledOnFixtures = new List<DisabledOnData>();

            // A newly built projectile is idle: inactive, not flagged and with its body disabled,
            // so it neither simulates nor collides until Respawn turns it on.
            this.IsActive = false;
            this.flaggedForDeath = false;

            this.Fixture.Body.Enabled = false;
            this.Fixture.Body.BodyType = BodyType.Dynamic;
            // Full restitution and no friction let a bouncing projectile leave a wall at the speed
            // it arrived with and without picking up spin from the contact.
            fixture.Restitution = 1f;
            fixture.Friction = 0f;

            // Player ownership is only a starting value; Respawn rebuilds the filter from the real
            // owner every time.
            this.UpdateCollisionCategories(true);

            // The sprite name and render size set here only last until Respawn replaces them with
            // the projectile data's values.
            this.spriteSheetIndexName = "projectile_razor";
            this.renderDimensions = new Vector2(circumference);

            this.SolidToRayProjectiles = false;

            // One Explosion is built per projectile and reused by every Rocket death across
            // respawns.
            this.explosion = new Explosion();
            this.explosion.Initialize();
        }

        /// <summary>
        /// Update the collision categories based on the owner of a weapon
        /// </summary>
        /// <param name="belongsToPlayer">True if this belongs to the player</param>
        private void UpdateCollisionCategories(bool belongsToPlayer)
        {
            // Cat5 is the category the projectile itself belongs to. CollidesWith is cleared
            // first, so a projectile reused by a different owner keeps none of the previous
            // owner's targets.
            this.fixture.CollisionFilter.CollisionCategories = Category.Cat5;

            // Default collide with nothing and add things it will
            // collide with. This way it will be easy to add other monsters
            // here as well
            this.fixture.CollisionFilter.CollidesWith = Category.None;
            // Player-fired projectiles can hit Cat3 and Cat6 fixtures, and anything else fired
            // hits Cat2. None of these masks includes Cat5, so projectiles never collide with each
            // other.
            if (belongsToPlayer)
            {
                this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat3);
                this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat6);
            }
            else
            {
                this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2);
            }

            // Cat1 is always added, whoever fired; OnCollision treats any Cat1 fixture as a wall.
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat1);
        }

        /// <summary>
        /// Using the XNA object pool, respawn a projectile with the data defined
        /// </summary>
        /// <param name="weaponOwner">The owner firing the projectile</param>
        /// <param name="position">The position to start at</param>
        /// <param name="direction">The direction to head towards</param>
        /// <param name="data">The projectile data to use</param>
        /// <param name="projectileSpriteName">The name of the sprite in the sprite sheet to use</param>
        public void Respawn(IWeaponUser weaponOwner, Vector2 position, Vector2 direction, ZomLib.Weapons.ProjectileData data, string projectileSpriteName)
        {
            // Every field a previous flight may have changed is overwritten here, because the same
            // instance serves many shots.
            this.Owner = weaponOwner;

            this.IsActive = true;
            this.flaggedForDeath = false;
            this.Damage = data.Damage;
            this.Force = data.Force;
            this.Piercing = data.Piercing;
            this.Bouncing = data.Bouncing;
            this.spriteSheetIndexName = projectileSpriteName;
            this.ProjectileType = data.ProjectileType;
            this.ExplosionRadius = data.ExplosionRadius;
            this.renderDimensions = new Vector2(data.Radius * 2);
            // The scale maps the sprite's source rectangle onto the physical diameter: Radius 0.5
            // gives a render size of 1 unit, so a 32-pixel region is drawn at 1/32. The sprite
            // sheet must already be loaded for this lookup.
            Microsoft.Xna.Framework.Rectangle sourceRect = this.spriteSheet.SourceRectangle(this.spriteSheetIndexName);
            this.scale = new Vector2(this.renderDimensions.X / sourceRect.Width, this.renderDimensions.Y / sourceRect.Height);

            // The circle's radius is changed in place, so the collision size follows the data on
            // each respawn.
            this.Fixture.Shape.Radius = data.Radius;
            this.Fixture.Body.Enabled = true;
            this.Fixture.Body.Position = position;
            // ResetDynamics clears the velocity and spin left from the previous flight, which
            // would otherwise add to the launch. The impulse is direction times Speed, so the
            // launch speed also depends on the length of direction and on the body's mass.
            this.Fixture.Body.ResetDynamics();
            this.Fixture.Body.ApplyLinearImpulse(direction * data.Speed);

            // Razor gets a fixed spin impulse. Rocket, Unicorn and None are turned to face
            // the flight direction, e.g. a direction of (0, 1) gives a rotation of π/2. Other
            // types keep the body's existing rotation.
            if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Razor)
            {
                // Spin the shuriken
                this.fixture.Body.ApplyAngularImpulse(10.0f);
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Rocket ||
                     this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Unicorn ||
                     this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.None)
            {
                // Directional projectiles need to be angled to show where they're heading
                this.fixture.Body.Rotation = (float)Math.Atan2(direction.Y, direction.X);
            }

            // Make sure we can collide with things we just hit again.
            foreach (DisabledOnData data2 in this.disabledOnFixtures)
            {
                // Fixtures ignored during the previous flight are made collidable again before the
                // list is cleared, so a recycled projectile can hit them straight away.
                this.fixture.CollisionFilter.RestoreCollisionWith(data2.Fixture);
            }

            // After this cleanup the filter is rebuilt: a Player owner gets the player target set,
            // and every other IWeaponUser gets the other one.
            this.disabledOnFixtures.Clear();

            // Update what categories we belong to and what we collide with
            this.UpdateCollisionCategories(weaponOwner as Player != null);

            // Start a timer to remove this projectile from playing when the timer expires
            this.expirationTimer = SceneManager.Instance.CurrentScene.Timers.Create(TIME_TO_LIVE, false, (expire) =>
            {
                // After TIME_TO_LIVE (2.5 s) this callback only sets the flag, and Update makes
                // the actual Die call. The field is nulled so Die does not stop a timer that has
                // already fired.
                this.flaggedForDeath = true;
                this.expirationTimer = null;
            });

            // The trail timers start last, once the body is enabled and moving, because each tick
            // reads the current velocity.
            if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Rocket)
            {
                this.CreateSmokeTrail();
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Unicorn)
            {
                this.CreateFairyTrail();
            }
        }

        /// <summary>
        /// Update the Physics Object Logic
        /// </summary>
        /// <param name="gameTime">Game Time Object</param>
        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The index only advances when an entry is kept, because RemoveAt shifts the next
            // entry into slot i, which must then be examined too. With dt at 1/60 s, a fresh 0.3 s
            // cooldown runs out after about 18 updates.
            for (int i = 0; i < this.disabledOnFixtures.Count; )
            {
                float timeLeft = this.disabledOnFixtures[i].Cooldown - dt;
                if (timeLeft <= 0)
                {
                    // Cooldowns' done - remove the cooldown and start colliding again
                    this.Fixture.CollisionFilter.RestoreCollisionWith(this.disabledOnFixtures[i].Fixture);
                    // Collision is restored before the entry is removed, so no fixture stays
                    // ignored once its entry is gone.
                    this.disabledOnFixtures.RemoveAt(i);
                }
                else
                {
                    // Update the cooldown
                    this.disabledOnFixtures[i] = new DisabledOnData()
                    {
                        Cooldown = timeLeft,
                        Fixture = this.disabledOnFixtures[i].Fixture
                    };

                    // Advance
                    i++;
                }
            }

            // A death requested by OnCollision or by the lifetime timer is carried out here, on
            // the first Update after the flag is set.
            if (this.flaggedForDeath)
            {
                // Die
                this.Die();
            }
        }

        /// <summary>
        /// Create the smoke trail emitted by a grenade
        /// </summary>
        private void CreateSmokeTrail()
        {
            // Each tick emits one smoke puff and schedules the next one, giving a puff every
            // SMOKE_RATE seconds (25 per second at 0.04) for as long as the projectile is active.
            this.smokeTimer = SceneManager.Instance.CurrentScene.Timers.Create(SMOKE_RATE, false, (emitSmoke) =>
            {
                // The puff drifts against the direction of travel at speed 2: a velocity of (3, 4)
                // normalises to (0.6, 0.8) and becomes (-1.2, -1.6).
                Vector2 vel = -this.fixture.Body.LinearVelocity;
                vel.Normalize();
                vel *= 2;

                SceneManager.Instance.CurrentScene.EffectsManager.AddSmoke(this.fixture.Body.Position, vel);

                // The field is cleared before rescheduling so that it always refers to the pending
                // timer, which is the one Die stops. Once IsActive is false, the chain ends.
                this.smokeTimer = null;
                if (this.IsActive)
                {
                    this.CreateSmokeTrail();
                }
            });
        }

        /// <summary>
        /// Create the fairy trail emitted by a good fairy
        /// </summary>
        private void CreateFairyTrail()
        {
            // This is the same self-rescheduling chain as the smoke trail, ticking at FAIRY_RATE
            // and emitting pink particles. It shares smokeTimer with the smoke trail, since a
            // projectile runs at most one of the two.
            this.smokeTimer = SceneManager.Instance.CurrentScene.Timers.Create(FAIRY_RATE, false, (emitFairyDust) =>
            {
                Vector2 vel = -this.fixture.Body.LinearVelocity;
                vel.Normalize();
                vel *= 2;

                SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(this.fixture.Body.Position, vel, Color.Pink, 1);

                this.smokeTimer = null;
                if (this.IsActive)
                {
                    this.CreateFairyTrail();
                }
            });
        }

        /// <summary>
        /// Called when we've actually collided with an object
        /// </summary>
        /// <param name="fixtureA">The first fixture in the collision pair</param>
        /// <param name="fixtureB">The second fixture in the collision pair</param>
        /// <param name="manifold">The contact with details about the collision</param>
        /// <returns>True if we collide with this object</returns>
        public override bool OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact manifold)
        {
            // Don't collide with other things this projectile belongs to
            if (fixtureB.UserData == this.Owner)
            {
                // fixtureA is taken to be this projectile and fixtureB the other object. Returning
                // false for the owner's own fixture makes the physics step ignore the contact.
                return false;
            }

            // Walls are recognised by collision category Cat1 and shields by the type of their
            // user data; both end a non-bouncing projectile further down.
            bool hitWall = fixtureB.CollisionFilter.IsInCollisionCategory(Category.Cat1);
            bool hitShield = fixtureB.UserData as ZomLib.Monsters.Shield != null;

            // Cause damage to anything that isn't the wall that has user data
            if (fixtureB.UserData != null && this.ProjectileType != ZomDataTypes.ProjectileTypeEnum.Rocket)
            {
                // Any fixture with user data is cast to PhysicsObject and damaged, walls included.
                // Rocket projectiles skip direct damage and hurt only through the explosion in
                // Die.
                PhysicsObject physObj = (PhysicsObject)fixtureB.UserData;
                // The knockback direction runs from the projectile's body to the target's body and
                // is normalised, so Force alone sets the size of the impulse.
                Vector2 dir = fixtureB.Body.Position - fixtureA.Body.Position;
                dir.Normalize();
                physObj.TakeDamage(this.Damage, DamageType.Projectile, this.Owner, dir, fixtureB.Body.Position);
                physObj.Fixture.Body.ApplyLinearImpulse(dir * this.Force);

                // Wall hits get no cooldown, so a bouncing razor can hit walls again and again and
                // plays its bounce cue every time.
                if (hitWall)
                {
                    if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Razor)
                    {
                        // Play bounce cue here if shuriken
                        AudioManager.Instance.PlayCue("razor_bounce", this.fixture.Body.Position);
                    }
                }
                else
                {
                    // Cooldown, and disable collision
                    this.disabledOnFixtures.Add(new DisabledOnData()
                    {
                        Cooldown = REPEAT_DAMAGE_COOLDOWN,
                        Fixture = physObj.Fixture
                    });
                    // Other targets are ignored for REPEAT_DAMAGE_COOLDOWN (0.3 s), so a
                    // projectile still touching a body, or bouncing back into it, does not damage
                    // it on every step. Update lifts the ignore when the time runs out.
                    this.Fixture.CollisionFilter.IgnoreCollisionWith(physObj.Fixture);
                }
            }

            // Die on these cases
            if (hitWall || hitShield)
            {
                // Only die right now if we're not bouncing
                this.flaggedForDeath = this.flaggedForDeath || !this.Bouncing;
                // Returning true lets the contact resolve physically, which with restitution 1
                // makes a Bouncing projectile rebound. A non-bouncing projectile is flagged and
                // removed on the next Update.
                return true;
            }

            // A piercing projectile returns false, so the contact is ignored and it flies on; the
            // target it just damaged is already on the ignore list.
            if (this.Piercing)
            {
                // Don't collide when hitting something, keep going
                return false;
            }
            else
            {
                // Blow up/Fire particles/whatever
                this.flaggedForDeath = true;
                // A non-piercing hit on anything other than a wall or shield ends the projectile,
                // and the base class decides the collision result.
                return base.OnCollision(fixtureA, fixtureB, manifold);
            }
        }

        /// <summary>
        /// Collides with a player. We return false always so this projectile goes
        /// through the player.
        /// </summary>
        /// <param name="player">The player we've collided with</param>
        /// <returns>False on hitting the actor that fired us</returns>
        public override bool OnPlayerCollision(Player player)
        {
            // Don't collide with the actor that fired us, keep going
            if (player == this.Owner)
            {
                // The firing player is passed through; any other player is handled by the base
                // class.
                return false;
            }

            return base.OnPlayerCollision(player);
        }

        /// <summary>
        /// Perform projectile specific shutdown logic
        /// </summary>
        protected virtual void Die()
        {
            // Remove this projectile from being alive
            this.IsActive = false;
            // Deactivating first also ends the trail chains, whose callbacks reschedule only while
            // IsActive is true.
            this.Fixture.Body.Enabled = false;

            // Stop the timers
            if (this.expirationTimer != null)
            {
                // Both timers are stopped and nulled, so neither fires against a dead or respawned
                // projectile.
                this.expirationTimer.Stop();
                this.expirationTimer = null;
            }

            if (this.smokeTimer != null)
            {
                this.smokeTimer.Stop();
                this.smokeTimer = null;
            }

            // Rocket leaves an explosion at its last position. The explosion is given the
            // owner, a third of ExplosionRadius, ExplosionRadius itself, Force and Damage, so a
            // radius of 6 passes 2 and 6.
            if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Rocket)
            {
                // drop damage zone on the ground where we are
                this.explosion.CreateExplosion(this.Owner, this.fixture.Body.Position, this.ExplosionRadius / 3f, this.ExplosionRadius, this.Force, this.Damage);
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Vomit)
            {
                // Splatters and laser bursts are sized by the render diameter set in Respawn.
                SceneManager.Instance.CurrentScene.EffectsManager.AddVomitSplatter(this.fixture.Body.Position, this.renderDimensions.X);
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.None)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddLaserExplosion(this.fixture.Body.Position, this.renderDimensions.X, Color.Yellow);
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Laser)
            {
                SceneManager.Instance.CurrentScene.EffectsManager.AddLaserExplosion(this.fixture.Body.Position, this.renderDimensions.X, Color.Red);
            }
            else if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Unicorn)
            {
                // Five rounds of four colours release twenty particles at the projectile's last
                // velocity.
                for (int i = 0; i < 5; i++)
                {
                    SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(this.fixture.Body.Position, this.fixture.Body.LinearVelocity, Color.Purple, 1);
                    SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(this.fixture.Body.Position, this.fixture.Body.LinearVelocity, Color.Yellow, 1);
                    SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(this.fixture.Body.Position, this.fixture.Body.LinearVelocity, Color.LightGreen, 1);
                    SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(this.fixture.Body.Position, this.fixture.Body.LinearVelocity, Color.LightSkyBlue, 1);
                }

                // Spawn good fairy
                ZomLib.Monsters.Monster monster = SceneManager.Instance.CurrentScene.MonsterManager.SpawnBasicMonsterByName("Fairy", this.fixture.Body.Position);
                // The spawned Fairy needs its content loaded here, and its TreasureClass is
                // emptied. The smoke puff that follows is sized to the new monster's SizeRadius
                // plus 0.5.
                monster.LoadContent(ScreenManager.Instance.Game.Content);
                monster.TreasureClass = string.Empty;

                SceneManager.Instance.CurrentScene.EffectsManager.AddSmoke(this.fixture.Body.Position, Vector2.Zero, monster.SizeRadius + 0.5f, Color.White);
            }
        }

        /// <summary>
        /// Draw the shadows
        /// </summary>
        /// <param name="gameTime">The game time</param>
        /// <param name="spriteBatch">The sprite batch to draw with</param>
        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only draw a shadow for physical projectiles
            if (this.ProjectileType == ZomDataTypes.ProjectileTypeEnum.Rocket)
            {
                // Only Rocket projectiles draw a shadow; every other type skips the base
                // shadow.
                base.DrawShadow(gameTime, spriteBatch);
            }
        }
    }
}
