/*
 * Shows a speech bubble beside an animated head and reveals a wrapped message one character per
 * timer tick, with a typing cue per character and a longer pause after each sentence end. SetText
 * wraps and stores the message. PlayText then starts a self-rescheduling timer chain that calls
 * AddCharacter until the whole text is shown. When that chain ends, the completion callback and
 * OnComplete fire, the animation resets and the head eases back upright. While text plays, a
 * repeating interpolator rocks the head's rotation back and forth, and Update plays intro and
 * outro cues when visibility changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using Core;
using GameStateManagement;
using ZomLib.Audio;

namespace ZomLib.HUD
{
    public class TalkingHeadPanel : HUDContainer
    {
        protected HUDContainer speechBubble;
        protected HUDText speechText;
        protected HUDSpriteAnimation currentAnimation;
        /// <summary>
        /// Message already wrapped to the bubble width; characters are copied from here into
        /// speechText one at a time.
        /// </summary>
        protected string fullText;
        protected SpriteFont font;
        protected Timer textPlaybackTimer;
        /// <summary>
        /// Index of the next character of fullText to reveal; it reaches fullText.Length once
        /// everything is shown.
        /// </summary>
        protected int currentCharIndex;
        protected Action<TalkingHeadPanel> completeAction;
        /// <summary>
        /// Visible as of the previous Update, used to detect show and hide edges; it is public so
        /// the owning display can clear it after playing the outro cue itself.
        /// </summary>
        public bool lastVisibility;

        public event EventHandler OnComplete;

        /// <summary>
        /// The single active rotation tween, either wobble or settle; each start stops the previous
        /// one so two tweens never write Rotation at once.
        /// </summary>
        protected Interpolator interpolator;
        public bool IsAnimationComplete { get; protected set; }

        public TalkingHeadPanel(Vector2 size)
            : base(size)
        {
            // Setup must run before SetText, which needs the font and the text element's width.
            Setup();
            SetText("Hello world, my name is Dr. Odious. You might remember me from such films as Zombie Accountant and Lair of the EvilDoer.");
        }

        /// <summary>
        /// 0.04 seconds per character gives 25 characters a second; after sentence-ending
        /// punctuation the wait is 0.5 seconds instead.
        /// </summary>
        protected static float TIME_PER_CHAR = 0.04f;
        protected static float TIME_DELAY_END_SENTENCE = 0.5f;

        protected void Setup()
        {
            font = ScreenManager.Instance.HudManager.HudFont24;
            Vector2 charSize = font.MeasureString("W");
            // The bubble is 2.2/3 of the panel width and 3.5 line heights tall, measured from "W";
            // for a 700-wide panel that is about 513.3 pixels wide.
            speechBubble = new HUDContainer(new Vector2(2.2f * size.X / 3.0f, charSize.Y * 3.5f));
            speechBubble.BackgroundColor = ColorUtil.MenuEntryBackgroundColor;
            speechBubble.HasBorder = true;
            speechBubble.BorderThickness = 3;
            speechBubble.BorderColor = ColorUtil.BorderColor;
            speechBubble.HasDropShadow = true;
            speechBubble.DropShadowColor = ColorUtil.DropShadowColor;
            speechBubble.DropShadowOffset = new Vector2(16);

            speechText = HUDUtil.CreateText(font, 30);
            speechText.Tint = ColorUtil.TextColor;
            speechText.TextDropShadowColor = ColorUtil.TextDropShadowColor;
            // The text takes 95% of the bubble in each direction so a margin remains inside the
            // border.
            speechText.SetSize(new Vector2(speechBubble.Size.X * 0.95f, speechBubble.Size.Y * 0.95f));
            speechText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            speechBubble.AddElement(speechText, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalMargin = 0.05f });

            // The head is a square as tall as the panel, placed against the right edge.
            currentAnimation = new HUDSpriteAnimation(new Vector2(size.Y));

            AddElement(speechBubble, new AlignmentConstraints() { AlignmentType = Alignment.TopLeft });
            AddElement(currentAnimation, new AlignmentConstraints() { AlignmentType = Alignment.CenterRight });
        }

        public void PlayAnimation(SpriteSheetAnimation anim)
        {
            currentAnimation.PlayAnimation(anim);
            currentAnimation.Origin = new Vector2(125, 200);

            StartWobble(false);
        }

        /// <summary>
        /// Tweens rotation from -0.2 to 0.2 (or the reverse) over half a second. On completion it
        /// calls itself with the direction flipped, so the head keeps rocking until StopWobble or
        /// another StartWobble replaces the interpolator.
        /// </summary>
        protected void StartWobble(bool reverse)
        {
            if (interpolator != null)
            {
                interpolator.Stop();
                interpolator = null;
            }
            interpolator = ScreenManager.Instance.GlobalInterpolators.Create(reverse ? 0.2f : -0.2f, reverse ? -0.2f : 0.2f, 0.5f, InterpolatorScales.Cubic, step => 
                {
                    currentAnimation.Rotation = step.Value;
                }, complete => {
                    interpolator = null;
                    StartWobble(!reverse);
                });
        }

        protected void StopWobble()
        {
            if (interpolator != null)
            {
                interpolator.Stop();
                interpolator = null;
            }
            // Eases from whatever rotation the wobble left back to 0 over half a second, so
            // stopping mid-swing does not snap.
            interpolator = ScreenManager.Instance.GlobalInterpolators.Create(currentAnimation.Rotation, 0.0f, 0.5f, InterpolatorScales.Cubic, step =>
            {
                currentAnimation.Rotation = step.Value;
            }, complete =>
            {
                interpolator = null;
            });
        }

        public void SetText(string text)
        {
            // The shown text is cleared, but currentCharIndex is only reset by PlayText, so
            // PlayText must follow this to start typing.
            fullText = TextUtil.FitStringToWidth(font, text, speechText.Size.X);
            speechText.ClearString();
        }

        /// <summary>
        /// Shows the whole message at once and settles the head, without calling the completion
        /// callback or raising OnComplete.
        /// </summary>
        public void PlayAllTextImmediately()
        {
            StopCharacterTimer();
            speechText.ClearString();
            speechText.Append(fullText);
            Layout();
            IsAnimationComplete = true;
            currentAnimation.Reset();
            StopWobble();
        }

        /// <summary>
        /// Returns true only if typing was still in progress. In that case it shows the rest of the
        /// text and fires the callback and OnComplete just as natural completion does. A second
        /// call returns false and fires nothing.
        /// </summary>
        public bool SkipDialog()
        {
            bool playedAnim = false;
            if (!IsAnimationComplete)
            {
                StopCharacterTimer();
                speechText.ClearString();
                speechText.Append(fullText);
                Layout();
                IsAnimationComplete = true;
                if (completeAction != null)
                {
                    completeAction(this);
                }
                if (OnComplete != null)
                {
                    OnComplete(this, EventArgs.Empty);
                }
                currentAnimation.Reset();
                StopWobble();
                playedAnim = true;
            }
            return playedAnim;
        }

        /// <summary>
        /// Restarts typing from the first character; a pending character timer is stopped first so
        /// two chains never append at once.
        /// </summary>
        public void PlayText(Action<TalkingHeadPanel> completeAction)
        {
            IsAnimationComplete = false;
            currentCharIndex = 0;
            this.completeAction = completeAction;
            StopCharacterTimer();
            AddCharacterTimer(TIME_PER_CHAR);
            StartWobble(false);
        }

        protected void StopCharacterTimer()
        {
            if (textPlaybackTimer != null)
            {
                textPlaybackTimer.Stop();
                textPlaybackTimer = null;
            }
        }

        protected void AddCharacterTimer(float delay)
        {
            // Each tick reveals one character and clears the timer reference before scheduling the
            // next, so only one timer is pending. Completion is detected on the tick after the
            // last character, when AddCharacter finds no text left.
            textPlaybackTimer = ScreenManager.Instance.GlobalTimers.Create(delay, false, tick =>
                {
                    AddCharacter();
                    textPlaybackTimer = null;
                    if (!IsAnimationComplete)
                    {
                        float nextDelay = TIME_PER_CHAR;
                        // currentCharIndex already points past the character just added, so this
                        // checks that character.
                        if (LastCharEndedSentence())
                            nextDelay = TIME_DELAY_END_SENTENCE;                        
                        AddCharacterTimer(nextDelay);
                    }
                    else
                    {
                        if (completeAction != null)
                        {
                            completeAction(this);
                        }
                        if (OnComplete != null)
                        {
                            OnComplete(this, EventArgs.Empty);
                        }
                        currentAnimation.Reset();
                        StopWobble();
                    }
                });
        }

        /// <summary>
        /// True when the last revealed character is '?', '.' or '!', sits past index 2, and is not
        /// the period of "Dr.". In "Hi there. Dr. X", after the '.' at index 8, IndexOf("Dr.", 6)
        /// finds 10, not 6, so it pauses. After the '.' at index 12, IndexOf("Dr.", 10) returns 10,
        /// so it does not pause.
        /// </summary>
        protected bool LastCharEndedSentence()
        {
            bool sentenceEnded = false;

            int endingChar = currentCharIndex - 1;
            if (endingChar > 2 && endingChar <= fullText.Length - 1)
            {
                if (fullText[endingChar].Equals('?') || fullText[endingChar].Equals('.') || fullText[endingChar].Equals('!'))
                {
                    if (fullText.IndexOf("Dr.", endingChar - 2) != endingChar - 2)
                    {
                        sentenceEnded = true;
                    }
                }
            }

            return sentenceEnded;
        }

        /// <summary>
        /// Appends the next character, re-lays out the panel, advances the index and plays the
        /// typing cue; once the index is past the end it only marks the animation complete.
        /// </summary>
        protected void AddCharacter()
        {
            if (!IsAnimationComplete)
            {
                if (currentCharIndex <= fullText.Length - 1)
                {
                    speechText.Append(fullText[currentCharIndex].ToString());
                    Layout();
                    ++currentCharIndex;
                    Singleton<AudioManager>.Instance.PlayCue("talking_head_type");
                }
                else if (currentCharIndex > fullText.Length - 1)
                {
                    IsAnimationComplete = true;
                }
            }
        }

        /// <summary>
        /// The head animation advances only while typing. Comparing Visible with the previous
        /// frame's value plays the intro cue once on show and the outro cue once on hide.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!IsAnimationComplete)
            {
                currentAnimation.Update(gameTime);
            }
            if (!lastVisibility && this.Visible)
            {
                Singleton<AudioManager>.Instance.PlayCue("talking_head_intro");
            }
            else if (lastVisibility && !this.Visible)
            {
                Singleton<AudioManager>.Instance.PlayCue("talking_head_outro");
            }
            lastVisibility = this.Visible;
        }


    }
}
