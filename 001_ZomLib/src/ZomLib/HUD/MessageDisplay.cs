/*
 * Shows one line of text that fades in, holds, then fades out and hides itself. LoadContent builds
 * the text element once; ShowMessage refills it, sizes it to the measured string, lays it out with
 * the caller's constraints and starts FadeIn. FadeIn chains two scene timers into FadeOut, so a
 * message stays for 1.5 + 4 + 1.5 = 7 seconds, and FadeOut's own timer disables the component when
 * its fade ends. A second ShowMessage does not cancel timers from an earlier one, so those still
 * fire on their own schedule.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using HUD;
using Core;
using GameStateManagement;
namespace ZomLib.HUD
{
    public class MessageDisplay : HUDComponent
    {
        protected static float FADE_IN_TIME = 1.5f;
        protected static float PAUSE_TIME = 4f;
        protected static float FADE_OUT_TIME = 1.5f;

        protected static Color FOREGROUND_COLOR = Color.Orange;

        public HUDText Text
        {
            get;
            set;
        }

        public MessageDisplay(HUDManager hudManager)
            : base(hudManager, new Vector2(1280f / 2f, 720f / 2f), false)
        {
            // Stays disabled until ShowMessage, and is disabled again at the end of each fade-out.
            Enabled = false;
        }

        public override void LoadContent(ContentManager content)
        {
            Text = HUDUtil.CreateText(ScreenManager.Instance.HudManager.HudFont24, 40);
            AddElement(Text, default(AlignmentConstraints));            
        }

        public void ShowMessage( string message, AlignmentConstraints alignmentConstraints )
        {
            ClearElements();
            Enabled = true;

            Text.ClearString();
            Text.Append( message );
            // The size is set from the measured string before AddElement because the layout aligns
            // the element by its width and height.
            Text.SetSize(Text.MeasureString());
            AddElement(Text, alignmentConstraints);

            Layout();
            FadeIn();            
        }

        protected void FadeIn()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(FADE_IN_TIME, false, pause =>
                {
                    Core.Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(PAUSE_TIME, false, fadeOut =>
                        {
                            FadeOut();
                        });
                });

            // Multiplying a Color by the interpolated value scales every channel, alpha included,
            // so the text and its drop shadow fade together.
            Core.Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0f, 1f, FADE_IN_TIME, InterpolatorScales.Quadratic,
                delegate(Interpolator step)
                {
                    Text.Tint = FOREGROUND_COLOR * step.Value;
                    Text.TextDropShadowColor = Color.Black * step.Value;
                });            
        }

        protected void FadeOut()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1f, 0f, FADE_OUT_TIME, InterpolatorScales.Quadratic,
                delegate(Interpolator step)
                {
                    Text.Tint = FOREGROUND_COLOR * step.Value;
                    Text.TextDropShadowColor = Color.Black * step.Value;
                });

            Core.Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(FADE_OUT_TIME, false, fadeOutComplete =>
                {
                    Enabled = false;
                });
        }
    }
}
