/*
 * An empty abstract root for game objects. It holds no state and has only a protected constructor,
 * so it can only be used through subclasses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZomLib
{
    /// <summary>
    /// The Entity class represents any element in the game 
    /// (or on the level) that requires updating or is rendered.
    /// </summary>
    public abstract class Entity
    {
        protected Entity()
        {
        }
    }
}
