/*
 * Basic enemy built on Monster: it makes its physics body dynamic and unable to rotate, starts
 * asleep, and sizes its render area from SizeRadius.
 */
using ZomLib.Input;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomDataTypes;
using GameStateManagement;

namespace ZomLib.Monsters
{
    public class Zombie : Monster
    {
        public Zombie( Fixture fixture, Hitbox hitbox ) 
            : base( fixture, hitbox )
        {
            fixture.Body.BodyType = BodyType.Dynamic;
            // Fixed rotation keeps collisions from spinning the body.
            fixture.Body.FixedRotation = true;
            ChangeState( Monster.State.Sleeping );
        }

        public override void LoadContent(ContentManager content)
        {
            // A square with sides equal to the diameter, set before base.LoadContent runs.
            // Example: a SizeRadius of 0.5 gives 1 by 1.
            renderDimensions = new Vector2( SizeRadius*2, SizeRadius*2 );
            base.LoadContent( content );
        }

        public override void Update(GameTime gameTime)
        {
            base.Update( gameTime );
        }
    }
}
