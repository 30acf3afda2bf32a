#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Core;
using ZomLib.Input;
using SpriteSheetRuntime;
using ZomLib;
using ZomLib.HUD;
#endregion
using System.Runtime.InteropServices;

namespace GameStateManagement
{
    #region Description

    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    #endregion
    public class ScreenManager : DrawableGameComponent
    {
        #region Members

        public static ScreenManager Instance;
        public static bool USE_XBOX_SAFE_AREA = false;

        public bool HandledException;

        // Trace params
        private bool traceEnabled;

        // Screen rendering params
        protected SpriteSheet screenSpriteSheet;
        protected Texture2D backgroundTexture;

        // Utility members
        private SpriteBatch spriteBatch;
        private SpriteFont fontNormal;
        private SpriteFont fontSmall;
        private Texture2D blankTexture;

        [DllImport("user32.dll", EntryPoint = "ClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool ClipCursor(ref Rectangle rect);

        [DllImport("user32.dll", EntryPoint = "GetClipCursor", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern bool GetClipCursor(ref Rectangle rect);

        public static Rectangle oldClipRect;

        private bool isInitialized;

        // Loose generalized timers
        protected TimerCollection timers;
        protected InterpolatorCollection interpolators;
        #endregion

        #region Properties
        public SpriteFont TweakerFont
        {
            get;
            protected set;
        }

        public SpriteSheet ScreenSpriteSheet
        {
            get { return screenSpriteSheet; }
            protected set { screenSpriteSheet = value; }
        }

        public Texture2D BackgroundTexture
        {
            get { return backgroundTexture; }
            protected set { backgroundTexture = value; }
        }

        public ZomHUDManager HudManager
        {
            get;
            protected set;
        }

        public TimerCollection GlobalTimers
        {
            get { return timers; }
        }

        public InterpolatorCollection GlobalInterpolators
        {
            get { return interpolators; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }
        public SpriteFont FontNormal
        {
            get { return fontNormal; }
        }
        public SpriteFont FontSmall
        {
            get { return fontSmall; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public Texture2D BlankTexture
        {
            get { return blankTexture; }
        }
        #endregion

        #region Setup/Destroy

        public ScreenManager(Game game) : base(game)
        {
            // Setup singleton
            Instance = this;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Set flag that we're done before non-content related loading, but after content loading
            isInitialized = true;

            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();
        }
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            screenSpriteSheet = content.Load<SpriteSheet>(@"texture\screen\screenSpriteSheet");
            backgroundTexture = content.Load<Texture2D>(@"texture\screen\menu_bg");

            spriteBatch = new SpriteBatch(GraphicsDevice);
            fontNormal = content.Load<SpriteFont>(@"font\menufont");
            fontSmall = content.Load<SpriteFont>(@"font\menufont_small");
            TweakerFont = content.Load<SpriteFont>(@"font\tweakerFont");

            blankTexture = new Texture2D(Game.GraphicsDevice,1,1);
            blankTexture.SetData(new[] { Color.White });

            if (USE_XBOX_SAFE_AREA == true)
            {
                Rectangle virtualScreen = new Rectangle(0, 0, 1280, 720);
                Rectangle safeArea = new Rectangle(0, 0, 1024, 576);
                safeArea.X = 128;
                safeArea.Y = 72;
                HudManager = new ZomHUDManager(virtualScreen, safeArea);
            }
            else
            {
                Rectangle virtualScreen = new Rectangle(0, 0, 1280, 720);
                Rectangle safeArea = new Rectangle(0, 0, 1152, 648);
                safeArea.X = 64;
                safeArea.Y = 36;
                HudManager = new ZomHUDManager(virtualScreen, safeArea);
            }

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }

            // Hook window activated events to set the mouse captures as appropriate
            Game.Activated += new EventHandler<EventArgs>(Game_Activated);
            Game.Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);
            GetClipCursor(ref oldClipRect);
        }

        void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            SetMouseVisibility(Game.IsMouseVisible);
        }

        void Game_Activated(object sender, EventArgs e)
        {
            SetMouseVisibility(Game.IsMouseVisible);
        }
        
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }                

        /// <summary>
        /// Sets controlling player for all screens
        /// </summary>
        public void SetControllingPlayer(PlayerIndex? controllingPlayer)
        {
            foreach (GameScreen screen in screens)
            {
                screen.ControllingPlayer = controllingPlayer;
            }
        }
        /// <summary>
        /// Gets the player index of the last screen on the stack
        /// </summary>
        public PlayerIndex? GetControllingPlayer()
        {
            if (screens.Count > 0)
            {
                return screens[screens.Count - 1].ControllingPlayer;
            }

            return null;
        }
        /// <summary>
        /// Enables/Disables the mouse cursor
        /// </summary>
        /// <param name="enabled">True to enable</param>
        public void SetMouseVisibility(bool enabled)
        {
            // Make the mouse visible
            Game.IsMouseVisible = enabled;

            // If we're using the mouse
            bool using_mouse = Core.Singleton<InputManager>.Instance.IsUsingMouse();
            if (using_mouse == true)
            {
                if (enabled == true)
                {
                    // Let the mouse cross the whole window
                    ClipCursor(ref oldClipRect);
                }
                else
                {
                    // If we aren't letting the mouse show, then we should confine it to our window
                    Rectangle client_bounds = Game.Window.ClientBounds;
                    client_bounds.Width += client_bounds.X;
                    client_bounds.Height += client_bounds.Y;
                    ClipCursor(ref client_bounds);
                }
            }
            else
            {
                // Don't hide the mouse from the window if we aren't using the mouse
                ClipCursor(ref oldClipRect);
            }
        }

        #endregion

        #region Update


        public override void Update(GameTime gameTime)
        {
            // Heavy Handed Timer Management
            timers.Update(gameTime);
            interpolators.Update(gameTime);

            // Read the keyboard and gamepad.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            GamePadDeadZone deadZone = GamePadDeadZone.IndependentAxes;
            if (screensToUpdate.Count > 0 && screensToUpdate[screensToUpdate.Count - 1] is GameplayScreen)
                deadZone = GamePadDeadZone.Circular;
            Core.Singleton<InputManager>.Instance.Update(gameTime, deadZone);
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;
            bool inputHandled = false;

            
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // A screen that steals focus takes it from the screens below it.
                    if (!otherScreenHasFocus)
                    {
                        if (screen.StealsFocus == true)
                            otherScreenHasFocus = true;                        
                    }

                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!inputHandled)
                    {
                        screen.HandleInput(Core.Singleton<InputManager>.Instance.InputState);
                        inputHandled = true;
                    }

                    if (!screen.IsPopup)
                    {
                        // If this is an active non-popup, inform any subsequent
                        // screens that they are covered by it.
                        coveredByOtherScreen = true;
                    }
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }

        /// <summary>
        /// Collects the name of every screen on the stack.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
            {
                screenNames.Add(screen.GetType().Name);
            }
        }
        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }
        #endregion

        #region Public Methods

        public void AddScreen(GameScreen screen)
        {
            AddScreen(screen, GetControllingPlayer());
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            this.screens.Add(screen); 
        }


        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        /// <summary>
        /// Fades the backbuffer to black
        /// </summary>
        /// <param name="alpha">The amount of fade from 0 to 1 (0 transparent, 1 opaque)</param>
        public void FadeBackBufferToBlack(float alpha, SpriteBatch sb)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            sb.Begin();

            sb.Draw(blankTexture,
                        new Rectangle(0, 0, viewport.Width, viewport.Height),
                        Color.Black * alpha);

            sb.End();
        }

        #endregion
    }
}
