/*
 * Runs a tutorial step that teaches item highlighting and comparison, then waits for the player to
 * equip the dropped shotgun. Messages chain through talking-head completion callbacks and
 * three-second timers, in this order: intro, highlight hint with a loot drop, compare hint, then
 * the take-it hint. The take-it hint's completion sets explanationComplete. Update checks every
 * frame and moves to StateLearnShotgun only once the intro and the explanation are both done.
 */
using Microsoft.Xna.Framework;
using ZomLib.Input;
using GameStateManagement;
using Core;
using ZomLib.Screens;
using ZomLib.HUD;
using ZomLib.Items;

namespace ZomLib.Level.Scripts.Tutorial
{
    public class StateLearnItemCompare : ScriptState
    {
        protected Vector2 gunPosition;
        /// <summary>
        /// These three flags gate Update, and gotShotgun keeps the state change from firing twice.
        /// </summary>
        protected bool introComplete = false;
        protected bool explanationComplete = false;
        protected bool gotShotgun = false;

        public StateLearnItemCompare(LevelScript script) : base(script) { }

        public override void Update(GameTime gameTime)
        {
            // The weapon is matched by BaseName, so any primary weapon with that base name counts,
            // including one picked up early, as long as it is still held when the explanation
            // finishes.
            if( introComplete == true 
             && gotShotgun == false 
             && explanationComplete == true
             && script.Player.PrimaryWeapon != null 
             && script.Player.PrimaryWeapon.BaseName == "Basic Shotgun" )
            {
                OnGetShotgun();
            }
        }

        public override void OnEnter() 
        {
            // Map cell (4,2) in world coordinates. Both the loot and the smoke appear here.
            gunPosition = script.Map.GetWorldPositionFromCell(4,2);

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage( "The gun you picked up is pretty lousy. Time to learn how to pick out a better weapon.", OnIntroComplete );
        }    

        private void OnIntroComplete( TalkingHeadPanel panel )
        {
            introComplete = true;
            SpawnBetterShotgun();
        }

        private void SpawnBetterShotgun()
        {
            // The outer timer shows the highlight hint, and the inner timer is created inside it,
            // so the drop happens six seconds after the intro ends.
            script.Scene.Timers.Create(3.0f, false, (Timer delay) => { 
                var message = string.Format("Hold {0} to see the names of nearby items.", InputUtil.GetFriendlyButtonName(InputAction.ItemHighlight));
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message, ExplainItemCompare);

                script.Scene.Timers.Create(3.0f, false, (Timer lootDelay) => {
                    Singleton<SceneManager>.Instance.LootManager.DropLoot( gunPosition, script.Scene.Rand, "Basic Shotgun");
                    script.Scene.EffectsManager.AddSmoke( gunPosition, Vector2.Zero, 1.5f, Color.White ); 
                });
            });
        }

        protected void ExplainItemCompare( TalkingHeadPanel talkingHead )
        {   
            script.Scene.Timers.Create(3.0f, false, (Timer delay) => { 
                var message = string.Format("When standing on the item, hold {0} to compare it with your current weapon.", InputUtil.GetFriendlyButtonName(InputAction.ItemCompare));
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message, TakeBetterWeapon );
            });
        }

        protected void TakeBetterWeapon( TalkingHeadPanel talkingHead )
        {
            script.Scene.Timers.Create(3.0f, false, (Timer delay) => { 
                var message = string.Format("The new gun is clearly better, so take that one");
                ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(message, ExplanationComplete );
            });
        }

        protected void ExplanationComplete( TalkingHeadPanel talkingHead )
        {
            explanationComplete = true;
        }

        private void OnGetShotgun()
        {
            gotShotgun = true;
            // Hands control to the next tutorial state.
            script.EnterState( new StateLearnShotgun(script));
        }
    }
}
