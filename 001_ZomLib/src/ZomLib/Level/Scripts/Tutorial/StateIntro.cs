/*
 * First tutorial state. Update does nothing; entering starts a five-second timer, after which the
 * talking head greets the player by their given name and asks for a pistol, and only when that
 * message finishes does OnIntroComplete move the script to the pistol-waiting state.
 */
using Core;
using ZomLib.HUD;
using ZomLib.Input;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateIntro : ScriptState
    {
        public StateIntro(LevelScript script) : base(script)
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
        }

        public override void OnEnter()
        {
            script.Scene.Timers.Create(5f, false, (Timer delay) =>
                {
                    GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                        "Alright " + script.Player.Stats.PlayerGivenName + ". Let's get started. Go grab a pistol.",
                        OnIntroComplete);
                });
        }

        private void OnIntroComplete(TalkingHeadPanel panel)
        {
            script.EnterState(new StateWaitForPistol(script));
        }
    }
}
