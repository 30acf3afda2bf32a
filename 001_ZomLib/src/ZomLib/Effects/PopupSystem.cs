/*
 * Shows floating "+N XP" and "Level Up!" text from a pool of 50 reusable popups taken round-robin.
 * Each Add call rewrites a slot's text and centres its origin. It then hands the animation to the
 * current scene's interpolators and timers, whose callbacks move, scale and fade the popup and
 * finally clear IsActive. Draw only reads the pool, rendering a shadow and then the text for every
 * active slot. LoadContent must run first, because both Add methods measure text with the loaded
 * font.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Core;
using Extensions;

using System.Text;

namespace ZomLib.Effects
{
    public class Popup
    {
        /// <summary>
        /// The builder is reused across activations, so a popup's text is rebuilt without creating
        /// a new StringBuilder each time.
        /// </summary>
        public StringBuilder Text;
        /// <summary>
        /// Set to half the measured text size, so the text grows around its centre and stays
        /// centred on Position.
        /// </summary>
        public Vector2 Origin;
        public Vector2 Position;
        public Color TextColor;
        public Color DropShadowColor;
        public bool IsActive;
        public float Scale;

        public Popup()
        {
            Text = new StringBuilder();
        }
    }

    public class PopupSystem
    {
        protected static int MAX_POPUPS = 50;

        protected SpriteFont font;
        protected List<Popup> popups;
        protected int currentIndex;

        public PopupSystem()
        {
            // The list is filled to Capacity so every index the ring reaches already holds a
            // popup.
            popups = new List<Popup>(MAX_POPUPS);
            for (int i = 0; i < popups.Capacity; ++i)
            {
                popups.Add(new Popup() { IsActive = false });
            }
        }

        internal void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(@"font\PopupEffectFont");
        }

        public void AddXPPopup(Vector2 position, int val)
        {
            var newPopup = popups[currentIndex];

            newPopup.Position = position;
            // Clearing first keeps characters from a previous use of this slot out of the new
            // text.
            newPopup.Text.Remove(0, newPopup.Text.Length);
            newPopup.Text.Append("+");
            newPopup.Text.AppendLong(val);
            newPopup.Text.Append(" XP");
            // For val 25 the text is "+25 XP", and the origin is half its measured width and
            // height.
            newPopup.Origin = font.MeasureString(newPopup.Text) / 2.0f;

            newPopup.DropShadowColor = HUD.ColorUtil.XPDropShadowColor;
            newPopup.TextColor = HUD.ColorUtil.XPTextColor;
            newPopup.IsActive = true;

            // The intro scale is startingScale plus introScale times the step, growing from 0.25
            // to 1.25, and the outro then runs from 1.0 down to 0.5.
            float startingScale = 0.25f;
            float introScale = 1.0f;
            float outroScale = -0.5f;

            // Negative Y lifts the text: 2 units during the intro and 1 more during the outro,
            // ending 3 units above the spawn point.
            float introVerticalOffset = -2.0f;
            float outroVerticalOffset = -1.0f; 

            // The lambdas capture newPopup and position, so each step writes straight into the
            // pooled object. The outro interpolator is created only once the intro completes.
            SceneManager.Instance.CurrentScene.Interpolators.Create(0.0f, 1.0f, 0.60f, InterpolatorScales.Cubic, (Interpolator introStep) =>
            {
                newPopup.Position = position + new Vector2(0.0f, introStep.Value * introVerticalOffset);
                newPopup.Scale = startingScale + (introStep.Value * introScale);
                // Multiplying the colour by the step value scales every channel, alpha included,
                // so the text fades in from fully transparent.
                newPopup.TextColor = HUD.ColorUtil.XPTextColor * introStep.Value;
                newPopup.DropShadowColor = HUD.ColorUtil.XPDropShadowColor * introStep.Value;
            },
            (Interpolator introComplete) =>
            {
                SceneManager.Instance.CurrentScene.Interpolators.Create(0.0f, 1.0f, 1.5f, InterpolatorScales.Cubic, (Interpolator outroStep) =>
                {
                    newPopup.Position = position + new Vector2(0.0f, introVerticalOffset + (outroStep.Value * outroVerticalOffset));
                    newPopup.Scale = introScale + (outroStep.Value * outroScale);
                    // The outro multiplies by one minus the step, fading the text to transparent
                    // just before IsActive is cleared.
                    newPopup.TextColor = HUD.ColorUtil.XPTextColor * (1.0f - outroStep.Value);
                    newPopup.DropShadowColor = HUD.ColorUtil.XPDropShadowColor * (1.0f - outroStep.Value);
                },
                (Interpolator outroComplete) =>
                {
                    newPopup.IsActive = false;
                }
                );
            });

            // The slot is claimed at once, so a 51st popup reuses slot 0.
            currentIndex = (currentIndex + 1) % MAX_POPUPS;
        }

        internal void AddLevelUpPopup(Vector2 position)
        {
            var newPopup = popups[currentIndex];

            newPopup.Position = position;
            newPopup.Text.Remove(0, newPopup.Text.Length);
            newPopup.Text.Append("Level Up!");
            newPopup.Origin = font.MeasureString(newPopup.Text) / 2.0f;

            newPopup.DropShadowColor = HUD.ColorUtil.LevelUpTextDropShadowColor;
            newPopup.TextColor = HUD.ColorUtil.LevelUpTextColor;

            // Level-up text grows from 0.25 to 2.75 and rises 5 units, ending larger and higher
            // than the XP text.
            float startingScale = 0.25f;
            float introScale = 2.5f;    
            float outroScale = -2.0f;

            float introVerticalOffset = -5.0f; 
            float outroVerticalOffset = -1.0f;

            SceneManager.Instance.CurrentScene.Interpolators.Create(0.0f, 1.0f, 0.60f, InterpolatorScales.Cubic, (Interpolator introStep) =>
            {
                newPopup.Position = position + new Vector2(0.0f, introStep.Value * introVerticalOffset);
                newPopup.Scale = startingScale + (introStep.Value * introScale);
                newPopup.TextColor = HUD.ColorUtil.LevelUpTextColor * introStep.Value;
                newPopup.DropShadowColor = HUD.ColorUtil.LevelUpTextDropShadowColor * introStep.Value;
            },
            (Interpolator introComplete) =>
            {
                // After the intro the popup holds still for a 2.5 timer. The outro then shrinks it
                // from 2.5 to 0.5 and lifts it to 6 units above the spawn point.
                SceneManager.Instance.CurrentScene.Timers.Create(2.5f, false, (Timer delay) =>
                {
                    SceneManager.Instance.CurrentScene.Interpolators.Create(0.0f, 1.0f, 1.5f, InterpolatorScales.Cubic, (Interpolator outroStep) =>
                    {
                        newPopup.Position = position + new Vector2(0.0f, introVerticalOffset + (outroStep.Value * outroVerticalOffset));
                        newPopup.Scale = introScale + (outroStep.Value * outroScale);
                        newPopup.TextColor = HUD.ColorUtil.LevelUpTextColor * (1.0f - outroStep.Value);
                        newPopup.DropShadowColor = HUD.ColorUtil.LevelUpTextDropShadowColor * (1.0f - outroStep.Value);
                    },
                    (Interpolator outroComplete) =>
                    {
                        newPopup.IsActive = false;
                    }
                    );
                });
            });

            newPopup.IsActive = true;

            currentIndex = (currentIndex + 1) % MAX_POPUPS;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var popup in popups)
            {
                if (popup.IsActive)
                {
                    // The shadow goes first, offset by 2 times Units.MetersPerPixel on both axes,
                    // so the main text covers it.
                    spriteBatch.DrawString(font,
                                            popup.Text,
                                            popup.Position + new Vector2(2.0f * Units.MetersPerPixel),
                                            popup.DropShadowColor,
                                            0.0f,
                                            popup.Origin,
                                            popup.Scale * Units.MetersPerPixel,
                                            SpriteEffects.None,
                                            0.0f );

                    // Both draws use the same origin and scale, so the shadow matches the text's
                    // size at every animation step.
                    spriteBatch.DrawString(font,
                                            popup.Text, 
                                            popup.Position,
                                            popup.TextColor,
                                            0.0f,
                                            popup.Origin,
                                            popup.Scale * Units.MetersPerPixel,
                                            SpriteEffects.None,
                                            0.0f);
                }
            }
        }
    }
}
