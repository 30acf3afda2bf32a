/*
 * Provides a sensor body welded to an owning physics object; it catches melee and ray hits and
 * passes all damage on to that owner. The sensor pairs only with monster and melee fixtures and
 * never produces a physical contact response, so it adds no push to its owner. Owner must be set
 * before any damage reaches the hitbox.
 */
using Core;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using ZomLib.Weapons;
using ZomLib.Audio;
using ZomDataTypes;

namespace ZomLib
{
	public class Hitbox : PhysicsObject
	{
		#region Fields

		protected PhysicsObject owner;
		protected Joint joint;

		#endregion

		#region Properties

		public PhysicsObject Owner
		{
			get { return owner; }
			set
			{ 
				owner = value;
				if (joint != null)
				{
					SceneManager.Instance.CurrentScene.World.RemoveJoint(joint);
				}
				// Any earlier weld is removed first so the hitbox follows only its newest owner;
				// the weld joins the two bodies at their local centres.
				joint = JointFactory.CreateWeldJoint(SceneManager.Instance.CurrentScene.World, Fixture.Body, owner.Fixture.Body, Fixture.Body.LocalCenter, owner.Fixture.Body.LocalCenter);
			}
		}

		#endregion

		#region Constructor

		public Hitbox(Fixture fixture)
		{
			this.fixture = fixture;
			this.fixture.Body.BodyType = BodyType.Dynamic;
			this.fixture.UserData = this;
			this.fixture.IsSensor = true;
			this.fixture.CollisionFilter.CollisionCategories = CollisionType.Melee;
			// Clear all categories before adding the two allowed ones so that no other category is
			// matched.
			this.fixture.CollisionFilter.CollidesWith = CollisionType.None;
			this.fixture.CollisionFilter.AddCollidesWithCategory(CollisionType.Monster);
			this.fixture.CollisionFilter.AddCollidesWithCategory(CollisionType.Melee);

			this.fixture.OnCollision += OnCollision;

			IsRenderable = false;
		}

		#endregion

		#region PhysicsObject Overrides

		public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner)
		{
			// The hit sound uses the owner's material, and the damage direction is the reversed
			// surface normal, pointing into the owner.
			AudioManager.Instance.PlayCue(Material.GetHitCueName(owner.MaterialType), Fixture.Body.Position);

			owner.TakeDamage(data.Damage, DamageType.Projectile, weaponOwner, -data.Normal, data.HitPoint);

		}

		public override bool OnCollision(Fixture fixtureA, Fixture fixtureB, Contact manifold)
		{
			// Returning false makes Farseer drop the contact, so overlaps never push bodies apart.
			return false;
		}

		public override bool OnPlayerCollision(Player player)
		{
			return false;
		}

		public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint)
		{
			owner.TakeDamage(damage, damageType, weaponOwner, direction, hitPoint);
		}

		#endregion
	}
}
