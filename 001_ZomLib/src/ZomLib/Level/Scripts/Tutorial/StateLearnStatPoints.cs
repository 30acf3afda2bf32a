/*
 * Tutorial state that has the player spend the points from a level-up. Entering plays a prompt
 * naming the stat screen button; Update then watches the unspent point count, and once it reaches
 * zero plays a closing message whose callback waits three seconds before entering the completion
 * state.
 */
using Core;
using ZomLib.HUD;
using ZomLib.Input;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateLearnStatPoints : ScriptState
    {
        protected bool allPointsAssigned;
        protected bool done;

        public StateLearnStatPoints(LevelScript script)
            : base(script)
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Checked every frame, so the state reacts as soon as the last point is spent.
            allPointsAssigned = script.Player.Stats.UnspentPoints <= 0;

            if (allPointsAssigned && !done)
            {
                // Set before playing the message so later frames, which still see zero points, do
                // not play it again.
                done = true;
                GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                    "Wow, that's what you chose? Forget it. Wait there while I find " +
                    "someone to dispose of you.",
                    OnOutroComplete);
            }
        }

        public override void OnEnter()
        {
            string message = "You leveled up! I'm honestly surprised. " +
                         "Press " + InputUtil.GetFriendlyButtonName(InputAction.OpenStatScreen) + " " +
                         "to assign your stat points.";

            // No callback: the state advances only through Update, not through this message
            // ending.
            GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message, null);
        }

        private void OnOutroComplete(TalkingHeadPanel talkingHead)
        {
            // Waits three seconds after the closing message before finishing the tutorial.
            script.Scene.Timers.Create(3f, false, delegate(Timer delay)
            {
                script.EnterState(new StateComplete(script));
            });
        }
    }
}
