/*
 * Wraps the talking head panel in a 700x175 HUD component that stays hidden and disabled until a
 * message is played. PlayMessage shows it and starts typing. When the panel signals completion, a
 * three-second timer hides and disables it again and plays the outro cue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Core;
using HUD;
using GameStateManagement;
using ZomLib.Audio;
namespace ZomLib.HUD
{
    public class TalkingHeadDisplay : HUDComponent
    {
        protected TalkingHeadPanel talkingHead;
        protected SpriteSheetAnimation doctorTalkAnim;
        protected Timer disappearTimer;

        protected static float DISAPPEAR_DELAY = 3.0f;
        public TalkingHeadDisplay(HUDManager hudManager)
            : base(hudManager, new Vector2(700,175), false)
        {
            this.Enabled = false;
            
        }

        public override void LoadContent(ContentManager content)
        {
            // Two head frames alternate every 0.3 seconds in a loop.
            doctorTalkAnim = new SpriteSheetAnimation(ScreenManager.Instance.HudManager.SpriteSheet, new List<string>() { "dr_odious_head_1", "dr_odious_head_0" }, 0.3f, true);

            talkingHead = new TalkingHeadPanel(GetSize());
            talkingHead.PlayAnimation(doctorTalkAnim);
            talkingHead.OnComplete += TalkingHeadPanelComplete;

            this.AddElement(talkingHead, new AlignmentConstraints() { AlignmentType = Alignment.Center });

        }

        /// <summary>
        /// Plays a message with no completion callback.
        /// </summary>
        public void PlayMessage(string text)
        {
            PlayMessage(text, null);
        }

        public void PlayMessage(string text, Action<TalkingHeadPanel> completeAction)
        {
            this.Enabled = true;
            this.Visible = true;
            talkingHead.SetText(text);
            talkingHead.PlayText(completeAction);

            // Stopping a hide timer left over from an earlier message keeps it from hiding this
            // one mid-sentence.
            if (disappearTimer != null)
            {
                disappearTimer.Stop();
                disappearTimer = null;
            }

            PauseMenuScreen.SetLastMessage(text);
        }

        public void TalkingHeadPanelComplete(Object sender, EventArgs e)
        {
            if (disappearTimer != null)
            {
                disappearTimer.Stop();
                disappearTimer = null;
            }
            // The outro cue is played here and the panel's lastVisibility is cleared. That stops
            // the panel's own Update from playing the cue a second time and lets it play the intro
            // on the next show.
            disappearTimer = ScreenManager.Instance.GlobalTimers.Create(DISAPPEAR_DELAY, false, disappear =>
            {
                this.Visible = false;
                disappearTimer = null;
                this.Enabled = false;
                Singleton<AudioManager>.Instance.PlayCue("talking_head_outro");
                talkingHead.lastVisibility = false;
            });
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Forwarding Update lets the panel advance frames and play its visibility cues.
            talkingHead.Update(gameTime);
        }

    }
}
