/*
 * Runs the boss level. It wakes every monster as soon as the level loads. On the first Update it
 * waits 2 on the scene timers and then plays a talking-head taunt, and 2 after the taunt finishes
 * it disables the talking head. OnLevelLoad must run before Update, because it sets the Scene
 * whose timers Update uses.
 */
using Microsoft.Xna.Framework;
using ZomLib.HUD;
using Core;

namespace ZomLib.Level.Scripts
{
    public class DungeonBossLevelScript : LevelScript
    {
        /// <summary>
        /// Makes sure the taunt is scheduled only once, on the first frame.
        /// </summary>
        protected bool firstUpdate = true;

        public DungeonBossLevelScript()
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (firstUpdate)
            {
                firstUpdate = false;
                Scene.Timers.Create(2f, false, delay => StartTalkingHead());
            }
        }

        public override void OnLevelLoad()
        {
            Scene = Singleton<SceneManager>.Instance.CurrentScene;
            Map = Scene.Map;
            Player = Scene.Player;
            Content = GameStateManagement.ScreenManager.Instance.Game.Content;

            foreach (Monsters.Monster m in Scene.MonsterManager.Monsters)
            {
                m.Awaken();
            }
        }

        private void StartTalkingHead()
        {
            GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("This time, no maze. Let's see you handle THE HORDE!", OnTalkingHeadComplete);
        }

        private void OnTalkingHeadComplete(TalkingHeadPanel talkingHead)
        {
            Scene.Timers.Create(2f, false, delay =>
            {
                GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.Enabled = false;
            });
        }
    }
}
