/*
 * Level script that shows a taunt message once, two seconds after the level's first update.
 * OnLevelLoad caches the scene, map, player and content references. It must run before Update,
 * which uses Scene to create the timer.
 */
using Core;
using Microsoft.Xna.Framework;
using ZomLib.Level.Scripts;
namespace ZomLib.Level.Scripts
{
    public class TrialSecondFloorLevelScript : LevelScript
    {
        protected bool firstUpdate = true;

        public TrialSecondFloorLevelScript()
        {

        }

        public override void Update(GameTime gameTime)
        {
            // The flag is cleared before the timer is created, so later frames never schedule a
            // second taunt.
            if (firstUpdate)
            {
                firstUpdate = false;
                // The callback runs when the two-second timer fires and ignores its argument.
                Scene.Timers.Create(2.0f, false, delay =>
                {
                    StartTalkingHead();
                });
            }
        }

        public override void OnLevelLoad()
        {
            Scene = Singleton<SceneManager>.Instance.CurrentScene;
            Map = Scene.Map;
            Player = Scene.Player;
            Content = GameStateManagement.ScreenManager.Instance.Game.Content;
        }

        private void StartTalkingHead()
        {
            GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("You'll never make it to the ground floor in time! Give up now!", null);
        }
    }
}
