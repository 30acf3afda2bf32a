/*
 * Makes a monster that holds still and only turns and shoots: it starts asleep with a dynamic,
 * non-rotating body, and while following it updates its aim at RotationSpeed and attacks whenever
 * the range check passes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using ZomLib.Stats;

namespace ZomLib.Monsters {
    public class Turret : Monster {
        public Turret(Fixture fixture, Hitbox hitbox) : base(fixture, hitbox) {
            fixture.Body.BodyType = BodyType.Dynamic;
            fixture.Body.FixedRotation = true;

            ChangeState(State.Sleeping);

            Tint = Color.DarkGray;
            BloodColor = Color.Black;

            CanFlip = false;
        }

        public override void LoadContent(ContentManager content) {
            // The render size is the diameter, twice SizeRadius, and it is set before the base
            // call runs.
            renderDimensions = new Vector2(SizeRadius * 2.0f);
            base.LoadContent(content);
        }

        protected override void Update_Following() {
            UpdateAimingVector(RotationSpeed);

            if (CheckRange()) {
                Attack();
            }
        }
    }
}
