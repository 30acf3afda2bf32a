/*
 * Base for per-level scripts, which receive OnLevelLoad once and Update each frame and hold one
 * current ScriptState.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ZomLib.Level.Scripts;

namespace ZomLib.Level
{
    public abstract class LevelScript
    {
        protected ScriptState currentState;

        public Map Map { get; protected set; }
        public Scene Scene { get; protected set; }
        public Player Player { get; protected set; }
        public ContentManager Content { get; protected set; }

        public abstract void Update(GameTime gameTime);
        public abstract void OnLevelLoad();

        public ScriptState CurrentScriptState
        {
            get { return currentState; }
        }

        /// <summary>
        /// The state is stored before OnEnter runs, so OnEnter already sees itself as
        /// CurrentScriptState; the previous state receives no exit call.
        /// </summary>
        public void EnterState(ScriptState state)
        {
            currentState = state;
            currentState.OnEnter();
        }
    }
}
