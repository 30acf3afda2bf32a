/*
 * Base for one step of a level script. It keeps the owning script, and each subclass supplies its
 * own setup on entry and its per-frame update.
 */
using Microsoft.Xna.Framework;

namespace ZomLib.Level.Scripts
{
    public abstract class ScriptState
    {
        protected LevelScript script;

        public abstract void Update(GameTime gameTime);
        public abstract void OnEnter();

        public ScriptState(LevelScript script)
        {
            this.script = script;
        }
    }
}
