/*
 * Physics-backed shield that can be welded to another body and throws debris when a weapon ray
 * hits it. The constructor sets its collision filter, body behaviour and material. AttachToFixture
 * keeps at most one weld joint to whatever body carries it, and Deactivate switches its body off.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Core;
using ZomLib.Weapons;

namespace ZomLib.Monsters {
	public class Shield : PhysicsObject {
		protected WeldJoint joint;
		
		public Shield(Fixture fixture, Vector2 renderDimensions) : base(fixture) {
			// The shield sits in category 3, and its mask is cleared first, so it collides only
			// with categories 2, 5 and 6.
			fixture.CollisionFilter.CollisionCategories = Category.Cat3;
			fixture.CollisionFilter.CollidesWith = (Category)0;
			fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2);
			fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2);
			fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat5);
			fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat6);

			this.renderDimensions = renderDimensions;
			spriteSheetIndexName = "shield";
			
			this.ShouldDrawShadow = false;

			fixture.Body.BodyType = BodyType.Dynamic;
			fixture.Body.FixedRotation = false;
			// Rotation is allowed but heavily damped, which slows any spinning.
			fixture.Body.AngularDamping = 10;

			MaterialType = Material.MaterialEnum.Metal;
		}

		public override void LoadContent(ContentManager content) {
			base.LoadContent(content);	
		}

		public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner) {
			base.OnRayCollision(data, weaponOwner);

			Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddDebris(data.HitPoint, data.Normal);
		}

		public void AttachToFixture(World world, Fixture fixtureB, Vector2 localAnchorB) {
			// Any earlier weld is removed first, so re-attaching moves the shield instead of
			// leaving two joints; the new weld pins the shield's centre of mass to localAnchorB on
			// the other body.
			if(joint != null) {
				world.RemoveJoint(joint);
			}

			joint = JointFactory.CreateWeldJoint(world, this.Fixture.Body, fixtureB.Body, this.Fixture.Body.LocalCenter, localAnchorB);
		}

		public void Deactivate() {
			fixture.Body.Enabled = false;
		}
	}
}
