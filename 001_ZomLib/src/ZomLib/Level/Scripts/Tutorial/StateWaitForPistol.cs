/*
 * A tutorial step that puts a chest holding a pistol in the middle of the room, then checks every
 * frame whether the player's current weapon carries that pistol's name. Entering the step also
 * starts a five-second hint. Once the pistol is held, the chest is removed and a reply is played.
 * Three seconds after that reply finishes, the script moves on to the pistol lesson. The gotPistol
 * flag keeps the hint and the handover from happening more than once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ZomLib.Level.Props;
using ZomLib.Input;
using GameStateManagement;
using ZomLib.HUD;
using Core;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateWaitForPistol : ScriptState
    {
        protected Container pistolChest;
        protected Vector2 centerOfRoom;

        protected bool gotPistol = false;
        protected bool introComplete = false;

        public StateWaitForPistol(LevelScript script) : base(script) { }

        public override void Update(GameTime gameTime)
        {
            // introComplete is set only in OnEnter, so nothing is checked before the state is
            // entered. gotPistol stops OnGetPistol from running again on later frames once the
            // pistol is found.
            if (introComplete && !gotPistol)
            {
                if (script.Player.CurrentWeapon != null)
                {
                    if(script.Player.CurrentWeapon.BaseName.Equals("Basic Pistol"))
                        OnGetPistol();
                }
            }
        }

        public override void OnEnter()
        {
            // Map cell (3, 3) is used as the room's center for both the chest and the smoke
            // effect.
            centerOfRoom = script.Map.GetWorldPositionFromCell(3, 3);
            SpawnChestWithPistol();
            introComplete = true;

            /// Have bad always play this regardless of if the first dialogue finished or not, however
            /// make sure it doesn't play if we've already picked up the pistol
            script.Scene.Timers.Create(5f, false, (Timer delay) =>
            {
                // The flag is read when the timer fires, not when the timer is created. A player
                // who already has the pistol within the five seconds therefore never hears the
                // hint.
                if (!gotPistol)
                {
                    string opencratemsg = string.Format("Open the chest with {0}. Hold {1} to pick up the pistol.", ZomLib.Input.InputUtil.GetFriendlyButtonName(InputAction.Activate), ZomLib.Input.InputUtil.GetFriendlyButtonName(InputAction.PickupWeapon));
                    ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(opencratemsg, null);
                }
            });
        }

        private void SpawnChestWithPistol()
        {
            pistolChest = new Container(centerOfRoom, 0, Container.ContainerTypeEnum.Misc);
            pistolChest.LoadContent(script.Content);
            // This is the same name that Update compares the player's weapon against.
            pistolChest.TreasureClass = "Basic Pistol";
            script.Map.PropList.Add(pistolChest);

            script.Scene.EffectsManager.AddSmoke(centerOfRoom, Vector2.Zero, 1.5f, Color.White);
        }

        private void OnGetPistol()
        {
            gotPistol = true;
            RemovePistolChest();
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(string.Format("Good. Well, not impressively good, but good enough."), OnGetPistolComplete);
        }

        private void OnGetPistolComplete(TalkingHeadPanel talkingHead)
        {
            // This only starts once the talking head finishes the reply, because the method is
            // passed to it as the completion callback.
            script.Scene.Timers.Create(3f, false, (Timer delay) =>
            {
                script.EnterState(new StateLearnPistol(script));
            });
        }

        private void RemovePistolChest()
        {
            // The chest is taken out of both the physics world and the map's prop list. Removing
            // only one of them would leave it in the other.
            script.Scene.World.RemoveBody(this.pistolChest.Fixture.Body);
            script.Map.PropList.Remove(pistolChest);
        }
    }
}
