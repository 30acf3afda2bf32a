/*
 * Keeps a fixed set of reusable tracer graphics and a pool of physical projectiles for one scene.
 * A hitscan shot runs through CreateRayProjectile and SpawnTracer into a Farseer ray cast, which
 * gathers every qualifying fixture. PerformRayHit is then applied to each hit, nearest first,
 * until the shot stops, while the tracer is just a short-lived line from origin to the last hit.
 * Tracers move between the free queue and the screen according to their TimeToLive, which Update
 * counts down and Draw reads. CreateProjectile hands physical shots to the pool, and Update and
 * Draw walk its live entries each frame.
 */
using System;
using Core;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tweaker;
using ZomLib.Weapons;
using ZomLib.Monsters;

namespace ZomLib
{
    /// <summary>
    /// A service that manages tracers and projectiles within a scene.
    /// </summary>
    public class ProjectileManager
    {
        
        #region Data Members
        protected Scene scene;

        /// <summary>
        /// Sizes both the tracer array and the projectile pool, so at most 500 tracers can be on
        /// screen and 500 projectiles can be live at once.
        /// </summary>
        private static int MAX_PROJECTILES = 500;
        /// <summary>
        /// Seconds a tracer stays visible; at 60 frames per second that is about nine frames before
        /// Update returns it to the free queue.
        /// </summary>
        private static float DEFAULT_TRACER_TTL = 0.15f;
        /// <summary>
        /// A piercing tracer damages at most this many fixtures: with 3, the third pierceable hit
        /// ends the loop after its damage is applied.
        /// </summary>
        private static int MAX_PIERCE_COUNT = 3;
        [TweakBool]
        protected static bool DRAW_DEBUG_RAYS = false;

        /// <summary>
        /// Individually drawn graphics for tracer rounds
        /// </summary>
        private RayProjectile[] tracers;
        /// <summary>
        /// Tracers that are free to be used next
        /// </summary>
        private Queue<RayProjectile> freeTracers;

        /// <summary>
        /// managed collection of projectiles
        /// </summary>
        protected Pool<Projectile> projectilePool;

        #endregion

        protected List<RayCollisionData> rayCollisionList;
        protected RayCollisionDataSorter rayDataSorter;

        public ProjectileManager(Scene scene)
        {
            this.scene = scene;

            // create the fake tracers
            tracers = new RayProjectile[MAX_PROJECTILES];
            freeTracers = new Queue<RayProjectile>(tracers.Length + 1);
            // Every tracer starts in the free queue; SpawnTracer dequeues one per shot and Update
            // enqueues it again when its TimeToLive runs out.
            for (int i = 0; i < tracers.Length; i++)
            {
                tracers[i] = new RayProjectile();
                freeTracers.Enqueue(tracers[i]);
            }

            // real projectiles
            projectilePool = new Pool<Projectile>(MAX_PROJECTILES, proj => proj.IsActive);

            rayCollisionList = new List<RayCollisionData>();
            rayDataSorter = new RayCollisionDataSorter();
        }

        public void LoadContent(ContentManager content)
        {
        }

        public void CreateRayProjectile(IWeaponUser weaponOwner, Vector2 origin, Vector2 direction, int damage, float forceScalar, bool piercing, Color color)
        {
            // A zero-length direction is dropped here, before any tracer is taken, so nothing is
            // drawn and nothing is hit.
            if (direction.LengthSquared() > 0)
            {
                SpawnTracer(weaponOwner, origin, direction, forceScalar, damage, piercing, color);
            }
        }

        /// <summary>
        /// Adds a Projectile to the scene.
        /// </summary>
        /// <param name="position">Starting position.</param>
        /// <param name="direction">Normalized vector indicating travel trajectory</param>
        /// <param name="data">The projectile's properties, including the damage it deals on impact.</param>
        /// <param name="projectileSpriteName">The sprite name of the projectile to use for drawing.</param>
        public void CreateProjectile(IWeaponUser weaponOwner, Vector2 position, Vector2 direction,
            ProjectileData data, string projectileSpriteName)
        {
            Projectile projectile = projectilePool.New();
            // Content comes from the current scene's content manager, not from the scene field,
            // and is loaded before Respawn sets the owner, path and data.
            projectile.LoadContent(Singleton<SceneManager>.Instance.CurrentScene.ContentManager);
            projectile.Respawn(weaponOwner, position, direction, data, projectileSpriteName);
        }

        /// <summary>
        /// Creates a tracer and performs the hits along its ray.
        /// </summary>
        private void SpawnTracer(IWeaponUser weaponOwner, Vector2 origin, Vector2 direction, float forceScalar, int damage, bool piercing, Color color)
        {
            // World-unit reach of every hitscan shot; both the ray cast and the tracer's default
            // endpoint use it, so a shot that hits nothing is drawn the full 50 units.
            float rayLength = 50;
            // When every tracer is on screen the shot is dropped entirely: no ray cast, impulse or
            // damage happens until Update frees one.
            if (freeTracers.Count > 0)
            {

                // initial tracer
                rayCollisionList.Clear();
                RayProjectile tracer = freeTracers.Dequeue();
                tracer.Origin = origin;
                tracer.Direction = direction;
                tracer.Destination = origin + direction * rayLength;
                tracer.Color = color;
                tracer.TimeToLive = DEFAULT_TRACER_TTL;
                tracer.TextureIndex = Singleton<SceneManager>.Instance.CurrentScene.Rand.Next(0, RayProjectile.NUM_SPRITES);

                // The ray starts at the shooter's body center, not at the tracer's drawn origin,
                // so objects between the body and the origin can still be hit.
                Vector2 ownerOrigin = weaponOwner.Fixture.Body.WorldCenter;

                // perform the farseer ray cast
                scene.World.RayCast((fixture, point, normal, fraction) =>
                {
                    // Skips fixtures without user data, fixtures whose object is not solid to
                    // rays, and the shooter itself, so a shot never hits its own body.
                    if (fixture != null && fixture.UserData != null
                        && ((PhysicsObject)fixture.UserData).SolidToRayProjectiles
                        && !weaponOwner.Equals(fixture.UserData as IWeaponUser))
                    {
                        rayCollisionList.Add(new RayCollisionData()
                        {
                            HitFixture = fixture,
                            HitPoint = point,
                            Normal = normal,
                            Damage = damage,
                            ForceScalar = forceScalar,
                            Fraction = fraction
                        });
                        // In Farseer, returning 1 keeps the ray at full length instead of clipping
                        // it at this point, so every fixture along the 50 units is reported, not
                        // just the nearest.
                        return 1; // make sure the game knows to keep going
                    }
                    else
                    {
                        // Returning -1 tells Farseer to ignore this fixture and carry on, so
                        // filtered fixtures neither block nor shorten the ray.
                        return -1;
                    }

                }, ownerOrigin, ownerOrigin + direction * rayLength);

                // sort according to the fraction of the line
                rayCollisionList.Sort(rayDataSorter);

                // The sort by Fraction above orders the hits from nearest to farthest; numHits
                // counts only the hits the tracer actually pierces.
                int numHits = 0;

                // perform the hits
                foreach (RayCollisionData rcd in rayCollisionList)
                {
                    // The hit is applied before deciding whether to stop, so the fixture that ends
                    // the shot is still pushed and damaged; a false result from a Cat1 fixture
                    // stops the loop even for piercing weapons.
                    bool doPierce = PerformRayHit(rcd.HitFixture, rcd.HitPoint, rcd.Normal, rcd.ForceScalar, rcd.Damage, weaponOwner);

                    // update the graphics endpoint, even if it was a pierce
                    tracer.Destination = rcd.HitPoint;

                    // make sure that it attempts to pierce and that the projectile can pierce
                    doPierce &= piercing;

                    // if we can only piece x times and we've reached that point, kill the loop
                    // shields are also considered "special" and will not go through
                    if (doPierce)
                    {
                        numHits++;
                        // Example with piercing on and three non-Cat1 targets in a row: numHits
                        // goes 1, 2, 3 and the loop breaks after damaging the third; a Shield
                        // breaks it right after taking its own hit.
                        if (rcd.HitFixture.UserData is Shield || numHits >= MAX_PIERCE_COUNT)
                            doPierce = false;
                    }
                        
                    if (!doPierce)
                        break;
                }
            }
        }

        /// <summary>
        /// Applies forces from the contact point to the hit object and notifies it of the ray collision.
        /// </summary>
        /// <returns>True if the fixture is not in the first collision category</returns>
        protected bool PerformRayHit(Fixture hitFixture, Vector2 hitPoint, Vector2 hitNormal, float forceScalar, int damage, IWeaponUser weaponOwner)
        {
            bool hitWall = false;

            if (hitFixture != null)
            {
                // apply the force to the object we hit to give it a little kick
                // negate the normal in order to apply a force in the correct direction
                // magnify by extra forceScalar
                Vector2 force = -hitNormal * forceScalar;
                // Example: a normal of (0, 1) with forceScalar 5 gives an impulse of (0, -5) at
                // the hit point; because it acts at that point rather than the center, it can also
                // spin the body.
                hitFixture.Body.ApplyLinearImpulse(ref force, ref hitPoint);

                // Only fixtures with user data get the collision callback, and that data must
                // implement IPhysical; the impulse above applies either way.
                if (hitFixture.UserData != null)
                {
                    RayCollisionData rcd = new RayCollisionData()
                    {
                        Damage = damage,
                        ForceScalar = forceScalar,
                        Normal = hitNormal,
                        HitPoint = hitPoint
                    };
                    ((IPhysical)hitFixture.UserData).OnRayCollision(rcd, weaponOwner);
                }

                // The result is true for any fixture outside Category.Cat1, despite the variable's
                // name, and SpawnTracer uses it as permission to pierce.
                if (!hitFixture.CollisionFilter.IsInCollisionCategory(Category.Cat1))
                {
                    hitWall = true;
                }
            }

            return hitWall;
        }

        /// <summary>
        /// Updates any individual tracers and managed projectiles.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // update tracers
            for (int i = 0; i < tracers.Length; i++)
            {
                // if it needs to die, it's now lost in impersonal space
                if (tracers[i].TimeToLive >= 0)
                {
                    // Only tracers at or above zero count down; writing -1 on expiry marks a
                    // tracer idle, so later frames skip it and Draw, which needs a positive value,
                    // hides it.
                    tracers[i].TimeToLive -= dt;
                    if (tracers[i].TimeToLive <= 0)
                    {
                        tracers[i].TimeToLive = -1;
                        freeTracers.Enqueue(tracers[i]);
                    }
                }
            }

            // projectiles
            {
                // Only the first ValidCount pool entries are updated, and CleanUp is called once,
                // after every live projectile has had its update.
                for (int i = 0; i < projectilePool.ValidCount; i++)
                {
                    projectilePool[i].Update(gameTime);
                }
                
                projectilePool.CleanUp();
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (RayProjectile t in tracers)
                if (t.TimeToLive > 0)
                    t.Draw(gameTime, spriteBatch);

            {
                for (int i = 0; i < projectilePool.ValidCount; i++)
                {
                    projectilePool[i].Draw(gameTime, spriteBatch);
                }
            }
        }
    }
}
