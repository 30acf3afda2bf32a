/*
 * Plays a single taunt on the talking-head panel shortly after the floor starts. OnLevelLoad
 * caches the scene, map, player and content, and the first Update schedules the message on a 2.0
 * timer.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.HUD;
using ZomLib.Weapons;
using Core;

namespace ZomLib.Level.Scripts
{
    public class TrialThirdFloorLevelScript : LevelScript
    {
        /// <summary>
        /// Ensures the timer is created only on the first Update; later Update calls do nothing.
        /// </summary>
        protected bool firstUpdate = true;

        public TrialThirdFloorLevelScript()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (firstUpdate)
            {
                firstUpdate = false;

                Scene.Timers.Create(
                    2.0f,
                    false,
                    delegate(Timer delay) { StartTalkingHead(); }
                );
            }
        }

        public override void OnLevelLoad()
        {
            Scene = SceneManager.Instance.CurrentScene;
            Map = Scene.Map;
            Player = Scene.Player;
            Content = ScreenManager.Instance.Game.Content;
        }

        private void StartTalkingHead()
        {
            // A null callback means nothing else follows the taunt.
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                "You're flawed! You're going to drop dead any second now!", 
                null
            );
        }
    }
}
