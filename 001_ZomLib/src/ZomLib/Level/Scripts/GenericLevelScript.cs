/*
 * Default level script that plays the level taunt. On the first Update it waits 5 on the scene
 * timers, then plays the taunt fetched from the SceneManager at load, or skips it if the taunt is
 * null or empty. OnLevelLoad caches the scene, map, player and content, and it must run before
 * Update, which uses Scene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using GameStateManagement;
using ZomLib.Monsters;
using ZomLib.Weapons;

namespace ZomLib.Level.Scripts
{
    public class GenericLevelScript : LevelScript
    {
        protected string msg;
        protected bool firstUpdate = true;

        public GenericLevelScript()
        {

        }

        public override void Update(GameTime gameTime)
        {
            if (firstUpdate)
            {
                firstUpdate = false;
                Scene.Timers.Create(5f, false, delay => StartTalkingHead());
                return;
            }
        }

        public override void OnLevelLoad()
        {
            Scene = Singleton<SceneManager>.Instance.CurrentScene;
            Map = Scene.Map;
            Player = Scene.Player;
            Content = GameStateManagement.ScreenManager.Instance.Game.Content;
            msg = Singleton<SceneManager>.Instance.GetLevelTaunt();
        }

        private void StartTalkingHead()
        {
            // A null or empty taunt means nothing is said.
            if (msg != null && !msg.Equals(string.Empty))
            {
                GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(msg);
            }
        }
    }
}
