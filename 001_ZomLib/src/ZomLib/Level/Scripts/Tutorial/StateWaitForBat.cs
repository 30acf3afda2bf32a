/*
 * Tutorial step that tells the player to grab a bat, spawns a chest holding one, and moves on once
 * a bat is equipped. OnEnter starts the intro message, and its callback sets introComplete, spawns
 * the chest and schedules a reminder. Update checks the melee weapon each frame, but only after
 * the intro and until the bat is found. OnGetBat removes the chest, and after the closing message
 * and a short delay the script enters StateLearnBat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Core;
using ZomLib.HUD;
using ZomLib.Weapons;
using ZomLib.Input;
using ZomLib.Level.Props;
using ZomLib;

namespace ZomLib.Level.Scripts.Tutorial {
    public class StateWaitForBat : ScriptState {
        protected Container batChest;
        protected Vector2 centerOfRoom;

        protected bool gotBat;

        protected bool introComplete;

        public StateWaitForBat(LevelScript script) : base(script) { }

        public override void Update(GameTime gameTime) {
            if(introComplete && !gotBat) {
                // The match is on the weapon's BaseName, which must equal the chest's
                // TreasureClass string; OnGetBat sets gotBat, so this fires only once.
                if(script.Player.MeleeWeapon != null && script.Player.MeleeWeapon.BaseName.Equals("Basic Bat")) {
                    OnGetBat();
                }
            }
        }

        public override void OnEnter() {
            // The chest appears at map cell (3, 3).
            centerOfRoom = script.Map.GetWorldPositionFromCell(3, 3);

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(String.Format("Right, moving on {0}. Grab a bat.", script.Player.Stats.PlayerGivenName), OnIntroComplete);
        }

        private void OnIntroComplete(TalkingHeadPanel panel) {
            introComplete = true;

            //Spawn a batChest
            SpawnChestWithBat();

            //In 5 seconds, remind them how to pick up the bat
            script.Scene.Timers.Create(5.0f, false, delay => {
                // This is checked when the 5-second timer fires, so a player who already has the
                // bat gets no reminder.
                if(!gotBat) {
                    string message = String.Format("You've done this before. Open the chest with {0}. Hold {1} to pick up the bat.", InputUtil.GetFriendlyButtonName(InputAction.Activate), InputUtil.GetFriendlyButtonName(InputAction.PickupWeapon));
                    ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message);
                }
            });
        }

        private void SpawnChestWithBat() {
            batChest = new Container(centerOfRoom, 0, Container.ContainerTypeEnum.Misc);
            ((PhysicsObject)batChest).LoadContent(script.Content);
            batChest.TreasureClass = "Basic Bat";
            script.Map.PropList.Add(batChest);

            script.Scene.EffectsManager.AddSmoke(centerOfRoom, Vector2.Zero, 1.5f, Color.White);
        }

        private void OnGetBat() {
            gotBat = true;

            //Remove the chest from the world
            RemoveBatChest();

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(String.Format("These next monsters are immune to bullets. Ready that bat!"), OnGetBatComplete);
        }

        private void OnGetBatComplete(TalkingHeadPanel talkingHead) {
            script.Scene.Timers.Create(3.0f, false, delay => {
                script.EnterState(new StateLearnBat(this.script));
            });
        }


        private void RemoveBatChest() {
            // Both the physics body and the prop-list entry are removed, so the chest neither
            // collides nor stays on the map.
            script.Scene.World.RemoveBody(batChest.Fixture.Body);
            script.Map.PropList.Remove(batChest);
	    }
    }
}
