/*
 * Ends the trial level's crisis scene. OnEnter detaches the scene's death handler from the player.
 * It then either ends at once, when the game is no longer a trial, or asks the player to unlock or
 * quit; both answers lead to EndGame. EndGame uses two chained timers. After 3 s it fades to
 * black, turns the monsters loose and gives the player control back. After 5 s more it ends the
 * game and loads TrialEndGameScreen.
 */
#region using statements

using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;
using ZomLib.HUD;
using ZomLib;
using Core;
using ZomLib.Input;
using ZomLib.Monsters;
using ZomLib.Audio;
using ZomLib.Screens;

#endregion

namespace ZomLib.Level.Scripts.TrialEndGame
{
    public class StateResolveCrisis : ScriptState
    {
        #region Fields

        /// <summary>
        /// True when TrialManager reports the game is not a trial at the moment the state is
        /// entered.
        /// </summary>
        protected bool unlockedFullGame;

        #endregion

        #region Constructor

        public StateResolveCrisis(LevelScript script) : base(script) { }

        #endregion

        #region Update/Draw

        /// <summary>
        /// Left empty because everything in this state is driven by the dialog and the timers.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
        }

        #endregion

        #region Methods

        public override void OnEnter()
        {
            // From here on the player's death no longer calls the scene's HandlePlayerDeath.
            script.Player.PlayerDied -= script.Scene.HandlePlayerDeath;

            unlockedFullGame = !TrialManager.Instance.IsTrial;

            if (unlockedFullGame)
            {
                EndGame();
                return;
            }

            MessageBoxScreen msgBox = new MessageBoxScreen("This is quite a pickle. Unlock the full version to continue!");
            msgBox.Accepted += msgBox_Accepted;
            msgBox.Cancelled += msgBox_Cancelled;
            ScreenManager.Instance.AddScreen(msgBox);

            msgBox.EnableInput(new MenuInput(new List<Buttons> { Buttons.A }, new List<Keys> { Keys.Space, Keys.Enter }, "Unlock", msgBox.OnAccept),
                                null,
                                new MenuInput(new List<Buttons> { Buttons.B }, new List<Keys> { Keys.Escape }, "Quit", msgBox.OnCancel));
        }

        void msgBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // The marketplace is opened, and EndGame runs either way.
            TrialManager.Instance.ShowMarketPlace(e.PlayerIndex);
            EndGame();
        }

        void msgBox_Cancelled(object sender, PlayerIndexEventArgs e)
        {
            EndGame();
        }

        private void EndGame()
        {
            script.Scene.Timers.Create(3, false, delegate(Core.Timer delay)
            {
                script.Scene.EffectsManager.FadeToColor(Color.Black, 5);

                foreach (Monster monster in script.Scene.MonsterManager.Monsters)
                {
                    // Every monster's gun range becomes 30. Only non-turret bodies are made
                    // dynamic so they can move.
                    monster.GunWeaponRange = 30;
                    if (!(monster is Turret))
                        monster.Fixture.Body.IsStatic = false;
                }

                script.Player.IsMotionInputEnabled = true;
                script.Player.CanAttack = true;

                script.Scene.Timers.Create(5, false, delegate(Core.Timer complete)
                {
                    // IsTrial is read again here, at the end, so an unlock made in the marketplace
                    // before this point passes true.
                    bool wasTrialEnd = !TrialManager.Instance.IsTrial;

                    SceneManager.Instance.EndGame();

                    RumbleManager.Instance.UnpauseRumble();
                    AudioManager.Instance.StopMusic();
                    
                    LoadingScreen.Load(ScreenManager.Instance, false, false, ScreenManager.Instance.GetControllingPlayer(), new TrialEndGameScreen(wasTrialEnd));
                });
            });
        }
        #endregion
    }
}
