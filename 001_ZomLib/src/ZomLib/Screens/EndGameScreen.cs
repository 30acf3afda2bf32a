/*
 * Two end-of-game menu screens play a scripted monologue through a talking-head panel, with no
 * input accepted. Each script starts on the first Update after LoadContent, and is then driven
 * only by chained one-shot global timers and the panel's per-line text-complete callbacks: each
 * callback schedules the next line. A shared OnComplete handler hides the panel a fixed delay
 * after it finishes talking. EndGameScreen fades in subject and status text, then swaps the given
 * name for the chosen name before loading the menu, an endless-mode message and the credits.
 * TrialEndGameScreen picks one of two scripts from a constructor flag, then loads the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;
using HUD;
using ZomLib.HUD;
using Core;
using ZomLib.Weapons;

namespace ZomLib.Screens
{
    /// <summary>
    /// Full-game ending. The given name is shown first and is later replaced by the chosen name.
    /// </summary>
    public class EndGameScreen : ZomMenuScreen
    {
        protected TalkingHeadPanel talkingHead;
        protected SpriteSheetAnimation doctorTalkAnim;
        /// <summary>
        /// Static and not readonly, so a change here applies to every EndGameScreen.
        /// TrialEndGameScreen has its own field with the same name.
        /// </summary>
        protected static float DISAPPEAR_DELAY = 3f; // Disappear after a few seconds after talking is done

        /// <summary>
        /// LoadContent sets this flag and the first Update clears it. The script therefore starts
        /// exactly once, even though Update runs every frame.
        /// </summary>
        protected bool firstUpdate;
        protected global::HUD.HUDText subjectText, statusText;

        protected string givenName;
        protected string chosenName;
        /// <summary>
        /// Holds the pending hide countdown so a later completion can stop it and start a fresh
        /// one. The countdown sets this back to null when it fires.
        /// </summary>
        protected Timer disappearTimer;

        public EndGameScreen(string givenName, string chosenName)
        {
            this.givenName = givenName;
            this.chosenName = chosenName;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(3.0);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Only hides the prompt panel. Input itself is switched off by DisableInput when the
            // script starts.
            inputPanel.Visible = false;

            ScreenManager.HudManager.CurrentMode = ZomLib.HUD.ZomHUDManager.Mode.Menu;
            ScreenManager.HudManager.LoadContent(ScreenManager.Game.Content);

            firstUpdate = true;

            doctorTalkAnim = new SpriteSheetAnimation(ScreenManager.Instance.HudManager.SpriteSheet, new List<string>() {
                "dr_odious_head_1", "dr_odious_head_0"}, .3f, true);
            talkingHead = new TalkingHeadPanel(new Vector2(900f, 250f));
            talkingHead.PlayAnimation(doctorTalkAnim);
            // The panel stays hidden until the first scripted line's timer sets it visible.
            talkingHead.Visible = false;
            talkingHead.OnComplete += new EventHandler(TalkingHeadPanelComplete);

            subjectText = ZomLib.HUD.HUDUtil.CreateText(ScreenManager.HudManager.HudFont24, 20);
            subjectText.Append("Subject: " + givenName);
            // Both the tint and the drop shadow start transparent, so the text takes part in
            // layout but can't be seen. Only Tint is faded in later, so the shadow stays
            // invisible.
            subjectText.Tint = Color.Transparent;
            subjectText.TextDropShadowColor = Color.Transparent;
            statusText = ZomLib.HUD.HUDUtil.CreateText(ScreenManager.HudManager.HudFont24, 20);
            statusText.Append("Status: Pending further observation.");
            statusText.Tint = Color.Transparent;
            statusText.TextDropShadowColor = Color.Transparent;
            
            // The negative vertical margin places the subject line just above the status line,
            // which has a margin of 0. Both are centred.
            AddElement(subjectText, new AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.Center,
                VerticalMargin = -.1f
            });
            AddElement(statusText, new AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.Center,
                VerticalMargin = 0
            });
            AddElement(talkingHead, new AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.BottomCenter,
            });

            // Called after all three AddElement calls so that the layout includes every element.
            container.Layout();
        }

        /// <summary>
        /// Restarts the hide countdown whenever the panel raises OnComplete. Stopping the old timer
        /// keeps only one countdown alive. Example: lines here are at least 5s apart, so with a 3s
        /// delay the panel disappears for about 2s between lines until the next line sets it
        /// visible again.
        /// </summary>
        public void TalkingHeadPanelComplete(object sender, EventArgs e)
        {
            if (disappearTimer != null)
            {
                disappearTimer.Stop();
                disappearTimer = null;
            }

            disappearTimer = ScreenManager.Instance.GlobalTimers.Create(DISAPPEAR_DELAY, false, (Timer disappear) =>
            {
                talkingHead.Visible = false;
                disappearTimer = null;
            });
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (firstUpdate)
            {
                firstUpdate = false;
                // Starts the timed script. Nothing else calls this method.
                OnEnter_intro();
            }

            // Update the panel
            talkingHead.Update(gameTime);
        }

        /// <summary>
        /// Input stays disabled for the rest of the screen, because nothing in this class
        /// re-enables it. Timeline: 8s of silence, then "...", then 5s after it finishes, the
        /// second line.
        /// </summary>
        protected void OnEnter_intro()
        {
            DisableInput(); // Make sure the users can't advance past the talking head
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(8f, false, (Timer drDelay) =>
            {
                talkingHead.SetText("...");
                talkingHead.PlayText(talkingHead_TextComplete_intro);
                talkingHead.Visible = true;
            });
        }

        private void talkingHead_TextComplete_intro(TalkingHeadPanel panel)
        {
            ScreenManager.GlobalTimers.Create(5f, false, (Timer drDelay) =>
            {
                talkingHead.SetText("Well done. I'll be keeping my eye on you...");
                talkingHead.PlayText(talkingHead_TextComplete_introPart2);
                talkingHead.Visible = true;
            });
        }

        /// <summary>
        /// Traced from this callback at t=0: at t=6 the subject text fades in over 2s, and at t=8
        /// the status text fades in over 2s. At t=12 the name is swapped, and at t=20 Complete
        /// runs.
        /// </summary>
        private void talkingHead_TextComplete_introPart2(TalkingHeadPanel panel)
        {
            ScreenManager.GlobalTimers.Create(6f, false, (Timer drDelay) =>
            {
                ScreenManager.GlobalInterpolators.Create(0, 1, 2f, (Interpolator step) =>
                {
                    // Multiplying White by the step value scales every channel, alpha included.
                    // For example, 0.5 gives half-opacity white.
                    subjectText.Tint = Color.White * step.Value;
                },
                (Interpolator complete) =>
                {
                    // Started in the first fade's completion callback, so the status text begins
                    // fading only after the subject text is fully shown.
                    ScreenManager.GlobalInterpolators.Create(0, 1, 2f, (Interpolator step) =>
                    {
                        statusText.Tint = Color.White * step.Value;
                    });
                });
                // This timer runs alongside the fades, from the same start. Its 6s delay leaves
                // room for both 2s fades to finish before the name changes.
                ScreenManager.GlobalTimers.Create(6f, false, (Timer nameDelay) =>
                {
                    // The text is cleared first because Append adds to the existing string.
                    // Without the clear, both names would be shown.
                    subjectText.ClearString();
                    subjectText.Append("Subject: " + chosenName);
                    ScreenManager.GlobalTimers.Create(8f, false, (Timer creditsDelay) =>
                    {
                        Complete();
                    });
                });
            });
        }

        /// <summary>
        /// The message box is built before the load call so that the same instance can be passed in
        /// and then given its input afterwards. The screens are handed over in this order:
        /// background, main menu, message, credits.
        /// </summary>
        private void Complete()
        {
            MessageBoxScreen typeNameScreen = new MessageBoxScreen("Endless mode unlocked!\nLoad your character to continue fighting monsters in Dr. Odious' basement!");
            LoadingScreen.Load(ScreenManager, false, false, ControllingPlayer,
                new BackgroundScreen(),
                new MainMenuScreen(false),
                typeNameScreen,
                new CreditsScreen(true));

            // The A button, Space or Enter, shown with the label "Neat!", calls the message box's
            // own OnAccept.
            typeNameScreen.EnableInput(new MenuInput(new List<Buttons>() { Buttons.A }, new List<Keys>() { Keys.Space, Keys.Enter }, "Neat!", typeNameScreen.OnAccept),
                                              null,
                                              null);

        }
    }

    /// <summary>
    /// Trial ending. Its panel setup and hide handling match EndGameScreen, but it has no subject
    /// or status text, and a flag chooses which script plays.
    /// </summary>
    public class TrialEndGameScreen : ZomMenuScreen
    {
        protected TalkingHeadPanel talkingHead;
        protected SpriteSheetAnimation doctorTalkAnim;
        protected static float DISAPPEAR_DELAY = 3f; // Disappear after a few seconds after talking is done

        protected bool firstUpdate;
        protected Timer disappearTimer;

        /// <summary>
        /// When true, the longer "misleading" script plays; otherwise the short "not good enough"
        /// one plays.
        /// </summary>
        protected bool unlockedFullGame; // If you completed one level of the trial, saying that you're just a trial will be misleading

        public TrialEndGameScreen(bool unlockedFullGame)
        {
            this.unlockedFullGame = unlockedFullGame;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(3.0);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            inputPanel.Visible = false;

            ScreenManager.HudManager.CurrentMode = ZomLib.HUD.ZomHUDManager.Mode.Menu;
            ScreenManager.HudManager.LoadContent(ScreenManager.Game.Content);

            firstUpdate = true;

            doctorTalkAnim = new SpriteSheetAnimation(ScreenManager.Instance.HudManager.SpriteSheet, new List<string>() {
                "dr_odious_head_1", "dr_odious_head_0"}, .3f, true);
            talkingHead = new TalkingHeadPanel(new Vector2(900f, 250f));
            talkingHead.PlayAnimation(doctorTalkAnim);
            talkingHead.Visible = false;
            talkingHead.OnComplete += new EventHandler(TalkingHeadPanelComplete);

            AddElement(talkingHead, new AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.BottomCenter,
            });

            container.Layout();
        }

        /// <summary>
        /// Works as in EndGameScreen: only one hide countdown at a time, restarted on each
        /// OnComplete, so with 5s gaps the panel is hidden for about 2s between lines.
        /// </summary>
        public void TalkingHeadPanelComplete(object sender, EventArgs e)
        {
            if (disappearTimer != null)
            {
                disappearTimer.Stop();
                disappearTimer = null;
            }

            disappearTimer = ScreenManager.Instance.GlobalTimers.Create(DISAPPEAR_DELAY, false, (Timer disappear) =>
            {
                talkingHead.Visible = false;
                disappearTimer = null;
            });
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (firstUpdate)
            {
                firstUpdate = false;
                // Checked only on the first Update, so changing the flag after the script has
                // started has no effect.
                if (unlockedFullGame)
                {
                    OnEnter_maybeMisleading();
                }
                else
                {
                    OnEnter_notGoodEnough();
                }
            }

            // Update the panel
            talkingHead.Update(gameTime);
        }

        /// <summary>
        /// Short script: 5s of silence, one line, then Complete 5s after it finishes.
        /// </summary>
        protected void OnEnter_notGoodEnough()
        {
            DisableInput(); // Make sure the users can't advance past the talking head
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer drDelay) =>
            {
                talkingHead.SetText("I knew you weren't good enough to escape this lair!");
                talkingHead.PlayText(talkingHead_TextComplete_notGoodEnough);
                talkingHead.Visible = true;
            });
        }

        private void talkingHead_TextComplete_notGoodEnough(TalkingHeadPanel panel)
        {
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer delay) =>
            {
                Complete();
            });
        }

        /// <summary>
        /// Long script: four lines, each started 5s after the previous one finishes, then Complete
        /// 5s after the last.
        /// </summary>
        protected void OnEnter_maybeMisleading()
        {
            DisableInput(); // Make sure the users can't advance past the talking head
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer drDelay) =>
            {
                talkingHead.SetText("Maybe that was a bit misleading. I do that sometimes.");
                talkingHead.PlayText(talkingHead_TextComplete_maybeMisleading);
                talkingHead.Visible = true;
            });
        }
        
        private void talkingHead_TextComplete_maybeMisleading(TalkingHeadPanel panel)
        {
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer delay) =>
            {
                talkingHead.SetText("There never was any hope for you. You were just a trial.");
                talkingHead.PlayText(talkingHead_TextComplete_youWereJustATrial);
                talkingHead.Visible = true;
            });
        }

        private void talkingHead_TextComplete_youWereJustATrial(TalkingHeadPanel panel)
        {
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer delay) =>
            {
                talkingHead.SetText("But now I can get started with the TRUE experiment...");
                talkingHead.PlayText(talkingHead_TextComplete_nowWeCanGetStarted);
                talkingHead.Visible = true;
            });
        }

        private void talkingHead_TextComplete_nowWeCanGetStarted(TalkingHeadPanel panel)
        {
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer delay) =>
            {
                talkingHead.SetText("Start a new game so I can create a worthy creature for once!");
                talkingHead.PlayText(talkingHead_TextComplete_startANewGame);
                talkingHead.Visible = true;
            });
        }

        private void talkingHead_TextComplete_startANewGame(TalkingHeadPanel panel)
        {
            // Don't talk for a few seconds
            ScreenManager.GlobalTimers.Create(5f, false, (Timer delay) =>
            {
                Complete();
            });
        }

        /// <summary>
        /// Loads only the background and the main menu, with no message box or credits.
        /// </summary>
        private void Complete()
        {
            LoadingScreen.Load(ScreenManager, false, false, ControllingPlayer,
                new BackgroundScreen(),
                new MainMenuScreen(true));
        }
    }
}
