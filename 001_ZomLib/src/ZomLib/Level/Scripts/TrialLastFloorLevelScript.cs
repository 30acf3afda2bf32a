using System;
using Microsoft.Xna.Framework;

using Core;
using GameStateManagement;
using ZomLib.Level;
using ZomLib.Level.Props;
using ZomLib.HUD;

namespace ZomLib.Level.Scripts
{
    /// <summary>
    /// Final room of the trial, narrated by the talking head, with two boss doors that unlock in turn
    /// </summary>
    public class TrialLastFloorLevelScript : LevelScript
    {
        /// <summary>
        /// The first boss door, unlocks first
        /// </summary>
        protected BossDoor door1;

        /// <summary>
        /// The second boss door, unlocks after first
        /// </summary>
        protected BossDoor door2;

        public TrialLastFloorLevelScript()
        {

        }
        /// <summary>
        /// Used internally to step some events one frame after level is loaded
        /// </summary>
        protected bool firstUpdate = true;
        /// <summary>
        /// Level update - called once per frame by level
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (firstUpdate == true)
            {
                // start the talking head after a short delay
                firstUpdate = false;
                this.Scene.Timers.Create(2, false, delay =>
                {
                    StartTalkingHead();
                });
                return;
            }

            if (currentState != null)
            {
                currentState.Update(gameTime);
            }
        }
        /// <summary>
        /// Called once when loaded
        /// </summary>
        public override void OnLevelLoad()
        {
            // Grab generic realm references
            this.Scene = Singleton<SceneManager>.Instance.CurrentScene;
            this.Map = Scene.Map;
            this.Player = Scene.Player;
            Content = ScreenManager.Instance.Game.Content;

            // Boss Doors
            door1 = CreateBossDoor(9, 7);
            door2 = CreateBossDoor(21, 3);
        }

        /// <summary>
        /// Begins the sequence with the talking head narrating
        /// </summary>
        private void StartTalkingHead()
        {
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("Looks like you're out of time. A shame, you were doing well.",
                OnIntroComplete);
        }

        /// <summary>
        /// Called when first talking head section is done (unlocks the first door)
        /// </summary>
        /// <param name="talkingHead"></param>
        private void OnIntroComplete(TalkingHeadPanel talkingHead)
        {
            Scene.Timers.Create(2, false, doorDelay =>
            {
                door1.Unlock();
                door1.OnDoorOpen += OnDoor1Open;
            });
        }

        private void OnDoor1Open(object sender, EventArgs e)
        {
            door1.OnDoorOpen -= OnDoor1Open;

            Scene.Timers.Create(2, false, speechDelay =>
            {
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("I did find a solution to your expiration problem though. It's in the next room.",
                    OnDoor1Complete);
            });

        }

        private void OnDoor1Complete(TalkingHeadPanel talkingHead)
        {
            Scene.Timers.Create(2, false, doorDelay =>
            {
                door2.Unlock();
                door2.OnDoorOpen += OnDoor2Open;
            });
        }

        private void OnDoor2Open(object sender, EventArgs e)
        {
            door2.OnDoorOpen -= OnDoor2Open;

            Player.CanAttack = false;
            EnterState(new TrialEndGame.StateMoveToCenter(this));
        }

        private BossDoor CreateBossDoor(int x, int y)
        {
            BossDoor door = new BossDoor(
                Map.GetWorldPositionFromCell(x, y),
                DoorProp.OrientationEnum.Vertical,
                false,
                -1
            );
            door.LoadContent(Content);
            Map.PropList.Add(door);
            return door;
        }
    }
}
