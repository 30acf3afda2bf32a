/*
 * Draws the menu backdrop: a background texture stretched over the viewport, with a title logo and
 * a doctor panel laid out on top. Other code shows or hides the logo and panel through two static
 * flags, which Update copies onto the elements every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ZomLib.Screens;

namespace GameStateManagement
{
    public class BackgroundScreen : ZomMenuScreen
    {
        #region Properties
        /// <summary>
        /// Static, so any code can set it without a reference to this screen; Update applies it to
        /// doctorPanel every frame.
        /// </summary>
        public static bool DoctorVisible
        {
            get;
            set;
        }

        public static bool TitleLogoVisible
        {
            get;
            set;
        }
        #endregion
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;

        protected ZomLib.HUD.DoctorPanel doctorPanel;
        protected HUD.HUDIcon titleLogo;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
        }


        /// <summary>
        /// Load graphics content for the option screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            // The texture belongs to the ScreenManager instance and is not loaded through this
            // screen's ContentManager, so UnloadContent does not release it.
            backgroundTexture = GameStateManagement.ScreenManager.Instance.BackgroundTexture;

            //theme logo
            titleLogo = new HUD.HUDIcon(new Vector2(553, 413));
            titleLogo.Texture = GameStateManagement.ScreenManager.Instance.ScreenSpriteSheet.Texture;
            // The logo is one named region of the shared screen sprite sheet, not a texture of its
            // own.
            titleLogo.SourceRectangle = GameStateManagement.ScreenManager.Instance.ScreenSpriteSheet.SourceRectangle("title_logo");
            AddElement(titleLogo, new HUD.AlignmentConstraints { AlignmentType = HUD.Alignment.TopLeft, AllowOutsideSafeArea = true, HorizontalMargin = .07f, VerticalMargin = .07f });

            doctorPanel = new ZomLib.HUD.DoctorPanel(new Vector2(512, 512));
            AddElement(doctorPanel, new HUD.AlignmentConstraints() { AlignmentType = HUD.Alignment.BottomRight, AllowOutsideSafeArea = true, VerticalMargin = 0.1f });

            inputPanel.Visible = false;//For a main menu, the options should not display.
            // Layout runs after both elements are added so that their alignment constraints are
            // applied.
            container.Layout();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            doctorPanel.Visible = DoctorVisible;
            titleLogo.Visible = TitleLogoVisible;


            // Passing false for coveredByOtherScreen makes the base update run as if this screen
            // were uncovered, so the backdrop stays live under menus on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            // The panel gets its own Update call after the base update.
            doctorPanel.Update(gameTime);
        }


        /// <summary>
        /// Draws the background texture stretched over the full viewport.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);


            // The background is drawn in its own batch before base.Draw, so the logo and panel
            // appear on top of it.
            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, fullscreen, null, Color.White);

            spriteBatch.End();

            base.Draw(gameTime);
        }

    }
}
