/*
 * Drives the first boss level's opening dialogue: on the first frame it schedules a taunt two
 * seconds out, and when the talking head finishes, a second two-second timer hides the panel.
 * OnLevelLoad must run before Update, because Update reaches the timers through the cached Scene.
 */
namespace ZomLib.Level.Scripts
{
    using Core;
    using GameStateManagement;
    using Level;
    using HUD;

    public class BossFight1LevelScript : LevelScript
    {
        protected bool firstUpdate = true;

        public BossFight1LevelScript()
            : base()
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (firstUpdate)
            {
                // Cleared before the timer is created, so later frames never schedule a second
                // taunt.
                firstUpdate = false;
                Scene.Timers.Create(2f, false, delay =>
                {
                    StartTalkingHead();
                });            
            }
        }

        private void StartTalkingHead()
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Let's see how you handle one of my GOOD experiments.",
                OnTalkingHeadComplete);
        }

        private void OnTalkingHeadComplete(TalkingHeadPanel talkingHead)
        {
            Scene.Timers.Create(2f, false, delay =>
            {
                ScreenManager.Instance.HudManager.TalkingHead.Enabled = false;
            });
        }

        public override void OnLevelLoad()
        {
            Scene = Singleton<SceneManager>.Instance.CurrentScene;
            Map = Scene.Map;
            Player = Scene.Player;
            Content = ScreenManager.Instance.Game.Content;
        }
    }
}
