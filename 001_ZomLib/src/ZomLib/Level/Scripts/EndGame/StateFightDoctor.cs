/*
 * Runs the final boss fight state of the end-game script. OnEnter locks the third door, plays the
 * doctor's taunt and finds the DrOdious monster. When the taunt finishes, the fight and music
 * start, and one second later the player can move and attack again. Each Update drives the
 * doctor's own script and checks whether any monster is still alive. On the Update after none are,
 * the script moves to StateEscape.
 */
#region using statements

using Microsoft.Xna.Framework;

using ZomLib.HUD;
using ZomLib.Monsters;
using GameStateManagement;
using Core;
using ZomLib;
using ZomLib.Audio;
#endregion

namespace ZomLib.Level.Scripts.EndGame
{
    public class StateFightDoctor : ScriptState
    {
        #region Fields

        protected Vector2 desiredPosition;
        protected DrOdious doctor;

        private bool drDead;
        #endregion

        #region Constructor

        public StateFightDoctor(LevelScript script) : base(script) { }

        #endregion

        public override void Update(GameTime gameTime)
        {
            // Runs every Update, including the frame on which the state switches away.
            doctor.UpdateDrOdiousScript(gameTime);
            if (!drDead)
            {
                // Assumes every monster is dead, then clears the flag if any monster is still
                // alive. The switch itself happens on the next Update.
                drDead = true;
                foreach (Monster monster in this.script.Scene.MonsterManager.Monsters)
                {
                    if (monster.IsAlive)
                        drDead = false;
                }
            }
            else //doctor is dead
            {
                this.script.EnterState(new StateEscape(this.script));
                return;
            }

        }


        #region Methods

        public override void OnEnter()
        {
            ((FinalBossLevelScript)this.script).Door3.SetState(false);
            ((FinalBossLevelScript)this.script).Door3.Lock();

            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage("You still have to make it past ME!!!", this.OnTauntComplete);

            foreach (Monster monster in this.script.Scene.MonsterManager.Monsters)
            {
                // If the scene holds more than one DrOdious, the last one found is the one driven.
                if (monster is DrOdious)
                {
                    this.doctor = (DrOdious)monster;
                }
            }
        }

        private void OnTauntComplete(TalkingHeadPanel talkingHead)
        {
            this.doctor.StartFight();
            
            AudioManager.Instance.PlayMusic("music_escape", false);

            // The player regains control one second after the fight starts.
            script.Scene.Timers.Create(1, false, delegate(Core.Timer playerDelay)
            {
                this.script.Player.CanAttack = true;
                this.script.Player.IsMotionInputEnabled = true;
            });
        }
        #endregion
    }
}
