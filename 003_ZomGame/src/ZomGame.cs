/*
 * Hosts the game loop. Initialize registers the audio and save components, then SetupGraphics,
 * which reads the resolution, fullscreen and profile choices from the save manager's user
 * settings, then the screen, rumble and trial components. LoadContent queues the opening
 * background, main menu and press-start screens behind a loading screen and creates the crash
 * screen. Each frame draws the scene into a render target held by RenderManager and then copies it
 * onto the real back buffer. The first exception thrown in Update or Draw sets a static flag, and
 * from then on only the crash screen updates and draws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZomLib;
using Core;
using ZomLib.Audio;
using DebugUtil;

namespace ZomGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ZomGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        GameStateManagement.ScreenManager screenManager;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Shared by Update and Draw and never cleared in this class, so once set the normal game
        /// loop stays bypassed for the rest of the run.
        /// </summary>
        public static bool handledException = false;

        /// <summary>
        /// The crash screen displayed when we get a critical error.
        /// </summary>
        CrashScreen crashScreen;

        public ZomGame()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected void SetupGraphics()
        {
            bool useHiDef = false;

            //If the user has the system specs to support HiDef, select that.
            graphics.PreferredBackBufferWidth = SaveManager.Instance.UserSettings.Resolution.X;
            graphics.PreferredBackBufferHeight = SaveManager.Instance.UserSettings.Resolution.Y;
            graphics.IsFullScreen = SaveManager.Instance.UserSettings.FullScreen;
            IsMouseVisible = true;
            // Only read after the adapter check below, so asking for HiDef has no effect on
            // hardware that lacks the profile.
            useHiDef = SaveManager.Instance.UserSettings.UseHiDef;

            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            // HiDef is chosen only when the adapter supports it and the setting asks for it; in
            // every other case the manager keeps its default profile.
            if (graphics.GraphicsDevice.Adapter.IsProfileSupported(GraphicsProfile.HiDef))
            {
                if (useHiDef)
                {
                    graphics.GraphicsProfile = GraphicsProfile.HiDef;
                }
            }

            // Commits the back buffer size, fullscreen flag, depth format and profile together;
            // RenderManager is given the device only afterwards, so it sees the applied settings.
            graphics.ApplyChanges();

            RenderManager.Instance.GraphicsDevice = graphics.GraphicsDevice;
            RenderManager.Instance.GraphicsDeviceManager = graphics;
        }

        protected override void Initialize() 
        {
            // Setup to hook window input events
            ZomLib.Input.InputWindowHook.Initialize( Window.Handle );

            // Setup the audio
            AudioManager.Instance.Game = this;
            Components.Add( AudioManager.Instance );
            AudioManager.Instance.Initialize();

            //Load the save manager
            Components.Add( SaveManager.Instance );
            SaveManager.Instance.Initialize();

            // Runs after SaveManager.Initialize so that UserSettings can be read.
            SetupGraphics();

            screenManager = new GameStateManagement.ScreenManager(this);
            Components.Add(screenManager);

            Components.Add( RumbleManager.Instance );
            Components.Add( TrialManager.Instance );

            Tweaker.TweakMan.Instance.Initialize(this, null);

            // The base call initializes the components added above.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            // Setup the screens
            GameStateManagement.LoadingScreen.Load(screenManager, true, true, null,
                                                   new GameStateManagement.BackgroundScreen(),
                                                   new GameStateManagement.MainMenuScreen(false),
                                                   new GameStateManagement.PressStartScreen());

            // Created last; HandleCriticalError uses this instance, so it is needed before the
            // first error is caught.
            crashScreen = new CrashScreen(this);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update( GameTime gameTime )
        {
            try
            {
                if( handledException == true )
                {
                    this.crashScreen.Update( gameTime );
                }
                else
                {
                    base.Update( gameTime );
                }
            }
            catch(Exception ex)
            {
                // Only the first exception is logged and reported; later ones, including any
                // thrown by the crash screen itself, are caught and dropped.
                if( handledException == false )
                {
                    Console
                        .WriteLine( "Handled critical exception in Game.Update(): {0} \n {1}",
                                    ex.ToString(),
                                    ex.StackTrace );

                    // Message and stack trace are joined with a newline and become both the text
                    // shown on the crash screen and the log contents.
                    this.HandleCriticalError( ex.Message + "\n" + ex.StackTrace );
                    handledException = true;
    
                    // The screen manager gets the same flag so it can react to the failure as
                    // well.
                    GameStateManagement.ScreenManager.Instance.HandledException = true;
                }
            }
        }

        protected override void Draw( GameTime gameTime )
        {
            try
            {
                if(handledException == true)
                {
                    this.crashScreen.Draw( gameTime );
                }
                else
                {
                    // Every component draws into the off-screen target rather than the window, so
                    // the scene is rendered at that target's size.
                    graphics.GraphicsDevice.SetRenderTarget(RenderManager.Instance.BackBufferRT);

                    GraphicsDevice.Clear(Color.Black);
                    base.Draw(gameTime);

                    // Switching back to null restores the real back buffer, which is then cleared
                    // before the off-screen image is copied onto it.
                    graphics.GraphicsDevice.SetRenderTarget(null);

                    GraphicsDevice.Clear(Color.Black);

                    //Draw the backbuffer RT to the screen
                    this.spriteBatch.Begin();

                    // The render target is stretched to BackBufferRTRectangle, so the scene's
                    // placement and scale on screen come from RenderManager, not from the window
                    // size.
                    this.spriteBatch.Draw(
                        RenderManager.Instance.BackBufferRT,
                        RenderManager.Instance.BackBufferRTRectangle,
                        Color.White
                        );

                    this.spriteBatch.End();
                }
            }
            catch(Exception ex)
            {
                if (handledException == false)
                {
                    Console
                        .WriteLine( "Handled critical exception in Game.Draw(): {0} \n {1}",
                                    ex.ToString(),
                                    ex.StackTrace );

                    this.HandleCriticalError( ex.Message + "\n" + ex.StackTrace );
                    handledException = true;
    
                    GameStateManagement.ScreenManager.Instance.HandledException = true;
                }
            }
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override bool BeginDraw()
        {
            return base.BeginDraw();
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override void EndDraw()
        {
            base.EndDraw();
        }

        protected void HandleCriticalError( string callstack )
        {
            this.crashScreen.TitleMessage = "Something Evil happened! Sorry! Email support@gamehelp.example";
            this.crashScreen.Callstack = callstack;
            // The path is relative, so the log file lands in the process's current working
            // directory.
            this.crashScreen.WriteLogToFile( "err.log" );
        }
    }
}
