/*
 * A tutorial script state that acts only on entry. It records the tutorial as done in both the
 * player's stats and the saved user settings, writes the settings and places a down stair as the
 * exit; its Update does nothing.
 */
namespace ZomLib.Level.Scripts.Tutorial
{
    using Core;
    using Microsoft.Xna.Framework;
    using ZomLib.Level.Props;

    /// <summary>
    /// Finished tutorial, spawn exit and say tutorial isn't anymore
    /// </summary>
    public class StateComplete : ScriptState
    {
        /// <summary>
        /// Initializes a new instance of the StateComplete class
        /// </summary>
        /// <param name="script">The script this state belongs to</param>
        public StateComplete(LevelScript script)
            : base(script)
        {
        }

        /// <summary>
        /// Update the state behaviour
        /// </summary>
        /// <param name="gameTime">The game time object</param>
        public override void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called when we've entered the state
        /// </summary>
        public override void OnEnter()
        {
            // Both flags are set before SaveSettings, so the written settings include the tutorial
            // flag.
            this.script.Player.Stats.HasCompletedTutorial = true;
            SaveManager.Instance.UserSettings.HasPlayedTutorial = true;
            SaveManager.Instance.SaveSettings();

            // Create down stairs so we can continue
            this.SpawnExit();
        }

        /// <summary>
        /// Spawn the down stairs so we can exit the tutorial
        /// </summary>
        private void SpawnExit()
        {
            // Cell (3, 3) maps to world position (18, 18) with 6-unit cells. The stair loads its
            // own content, because Map.LoadContent only loads props that are in PropList when it
            // runs.
            Vector2 pos = this.script.Map.GetWorldPositionFromCell(3, 3);
            Prop down = new Stair(pos, Stair.StairType.Down);
            down.LoadContent(this.script.Content);
            this.script.Map.PropList.Add(down);

            this.script.Scene.EffectsManager.AddSmoke(pos, Vector2.Zero, 1.5f, Color.White);
        }
    }
}
