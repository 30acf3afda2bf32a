/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * Fixture wraps an Aether fixture; the Aether fixture's Tag points back at the wrapper. Its
 * CollisionFilter maps onto Aether's category masks and adds the per-fixture ignore list that
 * World's contact filter checks. A false result from OnCollision disables the contact.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using AetherFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using AetherCategory = nkast.Aether.Physics2D.Dynamics.Category;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        Cat6 = 32,
        All = int.MaxValue,
    }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class Fixture
    {
        internal readonly AetherFixture aether;

        internal Fixture(Body body, AetherFixture aether)
        {
            this.aether = aether;
            aether.Tag = this;
            Body = body;
            Shape = new Shape(aether.Shape);
            CollisionFilter = new CollisionFilter(aether);
            // With several handlers the last one's result counts, as in a multicast call.
            aether.OnCollision += (self, other, contact) =>
                OnCollision == null || OnCollision(this, (Fixture)other.Tag, new Contact(contact));
            aether.AfterCollision += (self, other, contact, impulse) =>
            {
                if (AfterCollision != null)
                    AfterCollision(this, (Fixture)other.Tag, new Contact(contact));
            };
        }

        public event OnCollisionEventHandler OnCollision;
        public event AfterCollisionEventHandler AfterCollision;

        public Body Body { get; private set; }
        public object UserData { get; set; }
        public Shape Shape { get; private set; }
        public CollisionFilter CollisionFilter { get; private set; }

        public bool IsSensor
        {
            get { return aether.IsSensor; }
            set { aether.IsSensor = value; }
        }

        public float Friction
        {
            set { aether.Friction = value; }
        }

        public float Restitution
        {
            set { aether.Restitution = value; }
        }
    }

    public class CollisionFilter
    {
        private readonly AetherFixture fixture;
        internal readonly HashSet<Fixture> ignored = new HashSet<Fixture>();

        internal CollisionFilter(AetherFixture fixture)
        {
            this.fixture = fixture;
        }

        public Category CollisionCategories
        {
            get { return (Category)fixture.CollisionCategories; }
            set { fixture.CollisionCategories = (AetherCategory)value; }
        }

        public Category CollidesWith
        {
            get { return (Category)fixture.CollidesWith; }
            set { fixture.CollidesWith = (AetherCategory)value; }
        }

        public void AddCollisionCategory(Category category)
        {
            CollisionCategories |= category;
        }

        public void AddCollidesWithCategory(Category category)
        {
            CollidesWith |= category;
        }

        public bool IsInCollisionCategory(Category category)
        {
            return (CollisionCategories & category) == category;
        }

        public void IgnoreCollisionWith(Fixture other)
        {
            ignored.Add(other);
            Refilter();
        }

        public void RestoreCollisionWith(Fixture other)
        {
            ignored.Remove(other);
            Refilter();
        }

        /// <summary>
        /// Aether refilters a fixture's contacts when its group changes: a live contact between
        /// now ignored fixtures is dropped on the next step, a restored pair is found again.
        /// </summary>
        private void Refilter()
        {
            short group = fixture.CollisionGroup;
            fixture.CollisionGroup = (short)(group + 1);
            fixture.CollisionGroup = group;
        }
    }
}
