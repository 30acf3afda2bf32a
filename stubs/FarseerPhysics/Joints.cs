/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * Joints hold the Aether joint; JointFactory makes them and World.RemoveJoint removes them.
 */
using AetherJoint = nkast.Aether.Physics2D.Dynamics.Joints.Joint;

namespace FarseerPhysics.Dynamics.Joints
{
    public class Joint
    {
        internal readonly AetherJoint aether;

        internal Joint(AetherJoint aether)
        {
            this.aether = aether;
        }
    }

    public class WeldJoint : Joint
    {
        internal WeldJoint(AetherJoint aether)
            : base(aether)
        {
        }
    }
}
