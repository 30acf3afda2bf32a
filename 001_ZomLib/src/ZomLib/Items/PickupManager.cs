/*
 * Creates, draws and finds item pickups. Pickups come from two pools of 50, one small and one
 * large, each built with an IsActive predicate and a factory; spawning takes a pickup from the
 * matching pool, attaches the item and respawns it in the physics world with an optional impulse.
 * Draw walks both pools and draws active entries, and GetNearbyPickups queries the physics world
 * around a point and returns the matches ordered by vertical position.
 */
using System;
using System.Collections.Generic;
using Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using ZomLib.Stats;
using Microsoft.Xna.Framework.Audio;

namespace ZomLib.Items
{
    public class PickupManager
    {
        #region PickupSorter: Nested Class

        public class PickupSorter : IComparer<ItemPickup>
        {
            #region IComparer<ItemPickup> Members

            /// <summary>
            /// Orders pickups by descending Y: with x at Y 5 and y at Y 3, 3.CompareTo(5) is
            /// negative, so x sorts first.
            /// </summary>
            public int Compare(ItemPickup x, ItemPickup y)
            {
                float xVal = y.Fixture.Body.Position.Y;
                return xVal.CompareTo(x.Fixture.Body.Position.Y);
            }

            #endregion
        }

        #endregion

        #region Private Variables

        protected Pool<ItemPickup> largeItemPickupPool;
        protected Pool<ItemPickup> smallItemPickupPool;
        protected List<ItemPickup> nearbyPickups;

        protected PickupSorter sorter;

        #endregion

        public PickupManager()
        {
            // initalize the pickup pool with a predicate that 
            // returns true if the pickup is active
            largeItemPickupPool = new Pool<ItemPickup>(50,
                (item) => { return item.IsActive; },
                MakeLargeItemPickup);

            smallItemPickupPool = new Pool<ItemPickup>(50,
                (item) => { return item.IsActive; },
                MakeSmallItemPickup);

            // Reused by every GetNearbyPickups call instead of allocating a new list per query.
            nearbyPickups = new List<ItemPickup>();
            sorter = new PickupSorter();
        }

        #region Pool Callback Initialization Methods

        public ItemPickup MakeLargeItemPickup()
        {
            // Large pickups pass false to the ItemPickup constructor and small ones pass true.
            return new ItemPickup(false);
        }

        public ItemPickup MakeSmallItemPickup()
        {
            return new ItemPickup(true);
        }

        #endregion

        public void LoadContent(ContentManager content)
        {

        }

        public void SpawnAmmoPickup(Vector2 position, AmmoTypeEnum ammo, AmmoRefill.AmmoSizeEnum ammoSize)
        {
            AmmoRefill refill = new AmmoRefill(ammo, ammoSize);
            // Ammo uses a small pickup that is collected on collision and is not pushed.
            SpawnItemPickup(position, refill, Vector2.Zero, true, true);
        }

        public void SpawnHealthPickup(Vector2 position, Vector2 impulse, HealthPotion.HealthSizeEnum healthSize)
        {
            HealthPotion potion = new HealthPotion(healthSize);
            // Health also uses a small, collect-on-collision pickup, but can be thrown by the
            // given impulse.
            SpawnItemPickup(position, potion, impulse, true, true);
        }

        public void SpawnItemPickup(Vector2 position, Item item, Vector2 impulse)
        {
            // General items use a large pickup that is not collected on collision.
            SpawnItemPickup(position, item, impulse, false, false);
        }

        public void SpawnItemPickup(Vector2 position, Item item, Vector2 impulse, bool pickupOnCollision, bool smallItem)
        {
            ItemPickup newPickup = smallItem ? smallItemPickupPool.New() : largeItemPickupPool.New();
            // Item and flag are set before Respawn enables the body.
            newPickup.Item = item;
            newPickup.PickupOnCollision = pickupOnCollision;
            newPickup.Respawn(position);
            // The impulse comes after Respawn because ResetDynamics there clears the body's
            // velocity.
            newPickup.Fixture.Body.ApplyLinearImpulse(impulse);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Entries up to ValidCount can include inactive pickups, so each one is checked before
            // drawing.
            for (int i = 0; i < largeItemPickupPool.ValidCount; i++)
            {
                if (largeItemPickupPool[i].IsActive)
                {
                    largeItemPickupPool[i].Draw(gameTime, spriteBatch);
                }
            }

            for (int i = 0; i < smallItemPickupPool.ValidCount; i++)
            {
                if (smallItemPickupPool[i].IsActive)
                {
                    smallItemPickupPool[i].Draw(gameTime, spriteBatch);
                }
            }
        }

        internal List<ItemPickup> GetNearbyPickups(Vector2 position, Vector2 boundingSizeRadius)
        {
            // The returned list is this shared field, so its contents change on the next call;
            // callers must copy it to keep the results.
            nearbyPickups.Clear();

            World world = Core.Singleton<SceneManager>.Instance.CurrentScene.World;
            AABB box;
            // boundingSizeRadius is a half-extent: (2, 1) around (10, 10) gives a box from (8, 9)
            // to (12, 11).
            box.LowerBound = position - boundingSizeRadius;
            box.UpperBound = position + boundingSizeRadius;

            world.QueryAABB(delegate(Fixture fixture)
                {
                    if (fixture.UserData is ItemPickup)
                        nearbyPickups.Add((ItemPickup)fixture.UserData);

                    // Returning true keeps the query going so every fixture in the box is visited.
                    return true;
                }
            , ref box);

            nearbyPickups.Sort(sorter);
            return nearbyPickups;
        }
    }
}
