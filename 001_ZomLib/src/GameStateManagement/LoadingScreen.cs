/*
 * Covers the gap between leaving the current screens and adding the next ones. The static Load
 * call tells every open screen to exit and adds this screen. Draw notices when this is the only
 * screen left, and the next Update removes it and adds the target screens. When loading is slow,
 * Update first starts a worker thread that draws and presents its own frames at about 30 per
 * second, showing either the logo sequence or the tip cycle, while the main thread is busy adding
 * screens. Update then signals the worker and joins it, so with the logo the main thread waits
 * until the logo has faded out.
 */
using System;
using System.Threading;
using Core;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib;
using ZomLib.Screens;
using ZomLib.Audio;
using System.Collections.Generic;

namespace GameStateManagement
{
    public class LoadingScreen : ZomMenuScreen
    {

        //used by the HUD to not display tooltips when a loading screen is showing
        public static bool IsLogoShowing = false;


        #region Constants

        /// <summary>
        /// All these times are milliseconds counted down by each frame's ElapsedGameTime. FADE_TIME
        /// is the length of both the logo fade-in and fade-out, and MIN_HOLD_TIME is the pause
        /// between them.
        /// </summary>
        protected static float FADE_TIME = 1500f;
        protected static float MIN_HOLD_TIME = 2000f;

        /// <summary>
        /// Tip cycle lengths: TIP_FADE_TIME for each fade, TIP_HOLD_TIME for a tip at full opacity,
        /// and TIP_REFRESH_TIME for the blank gap before the next tip fades in.
        /// </summary>
        protected static float TIP_FADE_TIME = 300.0f;
        protected static float TIP_HOLD_TIME = 4000.0f;
        protected static float TIP_REFRESH_TIME = 300.0f;

        #endregion


        #region Fields

        //whether we're loading slow enought to use our
        //background thread
        private bool loadingIsSlow;
        /// <summary>
        /// Set by Draw once a frame has been drawn with this as the only screen; Update performs
        /// the load on the next update after that.
        /// </summary>
        private bool otherScreensAreGone;

        //list of screens to be loaded in the background
        private GameScreen[] screensToLoad;

        //tip strings
        private List<string> possibleMessages;
        private string tipString;
        /// <summary>
        /// Starts at -1 so the first pick never counts as a repeat.
        /// </summary>
        private int lastTipStringIndex = -1;
        protected HUDContainer loadingContainer;
        protected HUDText loadingText;
        protected HUDContainer tipContainer;
        protected HUDText tipText;


        private bool useLogo;
        /// <summary>
        /// The worker runs until it is both signaled and allowed to exit. This is true from the
        /// start in tips mode; in logo mode only the end of the fade-out or a drawing exception
        /// sets it.
        /// </summary>
        private bool canExit;
        /// <summary>
        /// Set by Update after the target screens are added and before the worker is signaled,
        /// which lets the logo fade-out begin.
        /// </summary>
        private bool finishedLoading;
        private GraphicsDevice graphicsDevice;
        protected SpriteBatch workerSpriteBatch;
        private Thread backgroundThread;
        /// <summary>
        /// Manual reset, so once Set it stays signaled and every later WaitOne in the worker
        /// returns true at once.
        /// </summary>
        private EventWaitHandle backgroundThreadExit;
        /// <summary>
        /// Captured when the worker starts; the worker's GameTime values are offset from its total
        /// time.
        /// </summary>
        private GameTime loadStartTime;

        //fade stuff
        protected float fadeTime = FADE_TIME;
        /// <summary>
        /// Opacity of the black overlay; the logo itself is drawn at 1 - currentAlpha.
        /// </summary>
        protected float currentAlpha = 1.0f;

        //scale stuff
        protected float scale = 1.0f;
        protected float scaleTimer = 0f;

        protected bool fadedIn = false;
        protected bool waitedOnFadeIn = false;

        //tip stuff
        protected enum TipStateEnum
        {
            FadeIn,
            Hold,
            FadeOut,
            PickNewTip
        }
        /// <summary>
        /// Starting in Hold with the full hold time shows the first tip, picked in LoadContent, at
        /// full opacity for 4000 ms before the first fade-out.
        /// </summary>
        protected TipStateEnum tipState = TipStateEnum.Hold;
        protected float currentTipFadeTime = TIP_HOLD_TIME;

        //loading stuff
        protected float loadingStringCount = 0f;
        protected string loadingString = "Loading";
        protected float tipAlpha = 1f;

        #endregion

        #region Initialization

        public LoadingScreen()
        { }

        /// <summary>
        /// This constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, bool useLogo, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            this.useLogo = useLogo;

            // The logo gets a longer transition on: 1.5 s instead of 0.5 s.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            if (useLogo)
            {
                TransitionOnTime = TimeSpan.FromSeconds(1.5);
                IsLogoShowing = true;
            }
            
            //Load up all possible strings for loading screen tips
            possibleMessages = screenManager.Game.Content.Load<List<string>>("data\\misc\\loadingScreenStrings");

            // Without the logo there is no sequence to finish, so the worker may stop as soon as
            // it is signaled.
            canExit = !useLogo;

            // Only a slow load gets a worker. The thread is created here but not started until
            // Update begins the load.
            if (loadingIsSlow)
            {
                this.graphicsDevice = screenManager.GraphicsDevice;
                this.backgroundThread = new Thread(BackgroundWorkerThread);
                this.backgroundThreadExit = new ManualResetEvent(false);
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The HUD must exist before RefreshTipString, which writes into tipText. Both steps
            // are skipped for fast loads, where nothing is drawn.
            if (loadingIsSlow)
            {
                SetUpHUDElements();
                RefreshTipString(ScreenManager);
            }
            inputPanel.Visible = false;
            container.Layout();
        }

        protected void SetUpHUDElements()
        {
            SpriteFont font = ScreenManager.Instance.FontNormal;
            // The size of one "W" is the unit for the boxes. The loading box is 6 widths by 1.5
            // line heights; the tip box starts at 10 by 1.5 and is resized to fit each tip.
            Vector2 borderUnit = font.MeasureString( "W" );

            loadingContainer = new HUDContainer( new Vector2( borderUnit.X * 6, borderUnit.Y * 1.5f ) );
            loadingContainer.BackgroundColor = Color.White;
            loadingContainer.HasBorder = true;
            loadingContainer.BorderThickness = 3.0f;
            loadingContainer.BorderColor = Color.Black;
            loadingContainer.HasDropShadow = true;
            loadingContainer.DropShadowColor = Color.Black;
            loadingContainer.DropShadowOffset = new Vector2( 16f );

            loadingText = ZomLib.HUD.HUDUtil.CreateText( font, 30 );
            loadingText.Tint = Color.Black;
            loadingText.TextDropShadowColor = Color.Gray;
            loadingText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            loadingText.Append( "Loading" );
            loadingText.SetSize( loadingText.MeasureString() );
            loadingContainer.AddElement( loadingText, new HUD.AlignmentConstraints { AlignmentType = HUD.Alignment.Center, AllowOutsideSafeArea = true } );




            tipContainer = new HUDContainer( new Vector2( borderUnit.X * 10, borderUnit.Y * 1.5f ) );
            tipContainer.BackgroundColor = Color.White;
            tipContainer.HasBorder = true;
            tipContainer.BorderThickness = 3.0f;
            tipContainer.BorderColor = Color.Black;
            tipContainer.HasDropShadow = true;
            tipContainer.DropShadowColor = Color.Black;
            tipContainer.DropShadowOffset = new Vector2( 16f );

            tipText = ZomLib.HUD.HUDUtil.CreateText( font, 30 );
            tipText.Tint = Color.Black;
            tipText.TextDropShadowColor = Color.DarkGray;
            tipText.SetSize( new Vector2( loadingContainer.Size.X * .95f, loadingContainer.Size.Y * .95f ) );
            tipText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            tipContainer.AddElement( tipText, new HUD.AlignmentConstraints { AlignmentType = HUD.Alignment.Center, VerticalMargin = 0.05f } );

            // The loading box sits near the top left and the tip box in the centre of the screen.
            AddElement( loadingContainer, new HUD.AlignmentConstraints { AlignmentType = HUD.Alignment.TopLeft, VerticalMargin = 0.25f, HorizontalMargin = 0.1f } );
            AddElement( tipContainer, new HUD.AlignmentConstraints { AlignmentType = HUD.Alignment.Center } );

            container.Layout();
        }

        private void RefreshTipString(ScreenManager screenManager)
        {
            Random tipRand = new Random();
            // Picks any index, and on a repeat of the last one steps to the next index, wrapping
            // around. With 5 tips and the last at 4, a roll of 4 becomes 0. With a single tip the
            // step wraps back to the same one.
            int value = tipRand.Next(0, possibleMessages.Count);
            if (value == lastTipStringIndex)
                value = (value + 1) % possibleMessages.Count;

            tipString = possibleMessages[value];
            // Button names are substituted before wrapping, so the 900 pixel width check sees the
            // final text.
            tipString = TextUtil.SubstituteButtonNames(tipString);
            tipString = TextUtil.FitStringToWidth(screenManager.FontNormal, tipString, 900.0f);
            lastTipStringIndex = value;
            tipText.ClearString();
            tipText.Append( tipString );
            tipText.SetSize( tipText.MeasureString() );
            // The box is made 5% larger than the measured text so the border and margin fit around
            // it.
            tipContainer.SetSize( tipText.Size * 1.05f );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Activates the loading screen
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, bool useLogo, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, useLogo, screensToLoad);


            // Only this screen is added now; the target screens wait until the others have
            // finished exiting.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen );

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {

                // The worker is started before the target screens are added, so frames keep being
                // presented while the main thread adds them.
                if (this.backgroundThread != null)
                {
                    Print("backgroundThread.Start()");
                    loadStartTime = gameTime;
                    this.backgroundThread.Start();
                }


                // This screen is removed before the targets are added, so the new screens take its
                // place in the list.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // finishedLoading must be set before the signal. In logo mode the worker exits
                // only after the fade-out this flag allows, so Join blocks until the logo has
                // faded.
                finishedLoading = true;

                if (this.backgroundThread != null)
                {
                    Print("backgroundThreadExit.Set()");
                    this.backgroundThreadExit.Set();
                    this.backgroundThread.Join();
                    this.backgroundThreadExit.Close();
                }

                // The load may have taken many seconds, so the game's elapsed time is reset to
                // keep the next frame from seeing one huge time step.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        private void BackgroundWorkerThread()
        {
            // The sprite batch is created on the worker itself, from the device captured in the
            // constructor.
            workerSpriteBatch = new SpriteBatch(graphicsDevice);

            long lastTime = System.Diagnostics.Stopwatch.GetTimestamp();

            bool signaled = false;

            //continue while still loading or not cleared to exit
            while (!signaled || !canExit)
            {

                Print("BackgroundWorkerThread()");

                // If the screen manager has handled an exception, the loop stops at once, whatever
                // canExit holds.
                if (ScreenManager.Instance.HandledException)
                {
                    Print("ScreenManager.Instance.HandledException");
                    break;
                }

                GameTime workerGameTime = GetGameTime( ref lastTime );

                DrawLoadAnimation(workerGameTime);


                // In logo mode the logo state advances inside DrawLogoScreen instead.
                if (!useLogo)
                    UpdateTip(workerGameTime);

                // Waiting up to 33 ms gives about 30 frames per second and also serves as the
                // check for the exit signal.
                signaled = this.backgroundThreadExit.WaitOne(33);
                Print(string.Format("signaled = {0}",( (signaled) ? "true" : "false" )));
            }

            workerSpriteBatch.Dispose();

            // After the loop in logo mode, the title music starts and IsLogoShowing is cleared for
            // the HUD.
            if (useLogo)
            {
                AudioManager.Instance.PlayMusic("music_title", false);
                IsLogoShowing = false;
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            long thisTime = System.Diagnostics.Stopwatch.GetTimestamp();
            long delta = thisTime - lastTime;
            lastTime = thisTime;
            // Converts Stopwatch ticks to TimeSpan ticks. With a frequency of 3,000,000, a delta
            // of 100,000 gives 100,000 × 10,000,000 / 3,000,000 = 333,333 ticks, about 33 ms.
            TimeSpan elapsed = TimeSpan.FromTicks(
                    delta * TimeSpan.TicksPerSecond / System.Diagnostics.Stopwatch.Frequency);

            // The drawing and tip code in this class reads only ElapsedGameTime from this value.
            return new GameTime(loadStartTime.TotalGameTime + elapsed, elapsed);
        }

        private void Print(string msg)
        {
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // graphicsDevice is null for fast loads and after a drawing exception, which stops all
            // further worker drawing.
            if (this.graphicsDevice == null)
                return;

            if (graphicsDevice.IsDisposed)
                return;

            try
            {
                Print("DrawLoadAnimation()");

                // The frame is drawn into BackBufferRT first. That target is then drawn into
                // BackBufferRTRectangle on the real back buffer and presented directly, because
                // the game loop is held up in Update and does not present.
                graphicsDevice.SetRenderTarget(RenderManager.Instance.BackBufferRT);
                graphicsDevice.Clear(Color.Black);
                WorkerDraw(gameTime);

           
                graphicsDevice.SetRenderTarget(null);
                graphicsDevice.Clear(Color.Black);
                //present the resolution rendertarget onto the resolution0indepentent texture

                this.workerSpriteBatch.Begin();
                this.workerSpriteBatch.Draw(RenderManager.Instance.BackBufferRT, RenderManager.Instance.BackBufferRTRectangle, Color.White);
                this.workerSpriteBatch.End();

                Print("Pre-Present()");

                this.graphicsDevice.Present();
                Print("Post-Present()");
            }
            catch (Exception e)
            {
                Print(String.Format("DrawLoadAnimation() - EXCEPTION: {0} \n {1}", e.ToString(), e.StackTrace));

                //basically we stop doing any rendering after we reset the device
                this.graphicsDevice = null;
                // Setting canExit lets the loop end once signaled, even in logo mode, where
                // DrawLogoScreen would otherwise never get to finish the fade.
                this.canExit = true;
            }
        }


        public void WorkerDraw(GameTime gameTime)
        {
            // Only slow loads draw, and the logo choice matches the one made in Draw.
            if (this.loadingIsSlow)
            {
                if (this.useLogo)
                {
                    Print("DrawLogoScreen(workerSpriteBatch)");
                    DrawLogoScreen(gameTime, this.workerSpriteBatch);
                }
                else
                {
                    Print("DrawTipsScreen(workerSpriteBatch)");
                    DrawTipsScreen(gameTime, this.workerSpriteBatch);
                }
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) && (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }
            

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                //not multithreaded, draw normally
                if (this.useLogo)
                {
                    Print("DrawLogoScreen(ScreenManager.SpriteBatch)");
                    DrawLogoScreen(gameTime, ScreenManager.SpriteBatch);
                }
                else
                {
                    Print("DrawTipsScreen(ScreenManager.SpriteBatch)");
                    DrawTipsScreen(gameTime, ScreenManager.SpriteBatch);
                }

            }
            
        }


        private void DrawLogoScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //Note: going to do both fades together on this screen


            float timeElapsed = (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            // The screen is cleared to white, then a black overlay at currentAlpha is laid over
            // it. During the fade-in currentAlpha drops from 1 to 0, so the screen goes from black
            // to white before the logo appears.
            RenderManager.Instance.GraphicsDevice.Clear(Color.White);
            ScreenManager.FadeBackBufferToBlack(currentAlpha, spriteBatch);
            Rectangle studioRectangle = ScreenManager.Instance.ScreenSpriteSheet.SourceRectangle("studio_logo_credits");

            Vector2 studioOrigin = new Vector2(studioRectangle.Width/2, studioRectangle.Height/2);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 studioSize = new Vector2(studioRectangle.Width, studioRectangle.Height);
            // Position plus origin puts the logo centre at the viewport centre, so scaling grows
            // and shrinks it around the middle.
            Vector2 studioPosition = viewportSize / 2 - studioSize / 2;


            //do a slow scale down at the end
            if (fadedIn)
            {
                // The logo drops from 3x to 1x in the first 200 ms, then grows from 1x to 1.2x
                // over 3500 ms; after 3700 ms scale keeps its last value. At scaleTimer 100 the
                // scale is Lerp(3, 1, 0.5) = 2.
                float scaleOrigin = 3.0f;
                float scaleDest = 1.0f;
                float scaleEndDest = 1.2f;

                float scaleTime = 200.0f;
                float scaleEndTime = 3500.0f;

                scaleTimer += timeElapsed;
                if (scaleTimer < scaleTime)
                {
                    //do the initial part
                    float amount = scaleTimer / scaleTime;
                    scale = MathHelper.Lerp(scaleOrigin, scaleDest, amount);
                }
                else if (scaleTimer < scaleTime + scaleEndTime)
                {
                    //slowly go to the end
                    float amount = (scaleTimer - scaleTime) / scaleEndTime;
                    scale = MathHelper.Lerp(scaleDest, scaleEndDest, amount);
                }

                spriteBatch.Begin();
                // Logo opacity is the inverse of the overlay. It uses the alpha from the previous
                // call, because the fade state is updated below the draw.
                spriteBatch.Draw(ScreenManager.Instance.ScreenSpriteSheet.Texture, studioPosition + studioOrigin, studioRectangle, Color.White * (1.0f - currentAlpha), 0.0f, studioOrigin, scale, SpriteEffects.None, 1.0f);
                spriteBatch.End();
            }


            //fade in
            if (!fadedIn)
            {
                fadeTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Lerp(0, 1, t) here is simply fadeTime / FADE_TIME, so with 750 ms left the
                // overlay is at 0.5.
                currentAlpha = MathHelper.Lerp(0.0f, 1.0f, fadeTime / FADE_TIME);
                if (fadeTime <= 0)
                {
                    // At the end of the fade-in, fadeTime is reused as the hold timer and the
                    // sound cue plays once.
                    fadeTime = MIN_HOLD_TIME;
                    fadedIn = true;
                    
                    AudioManager.Instance.PlayCue("going_loud");

                }
            }
            else if (!waitedOnFadeIn)
            {
                fadeTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (fadeTime <= 0)
                {
                    // After the hold, fadeTime is rearmed for the fade-out, which waits for
                    // finishedLoading; until then the logo stays on screen.
                    fadeTime = FADE_TIME;
                    waitedOnFadeIn = true;
                }
            }
            else if (finishedLoading)
            {
                if (fadeTime > 0.0f)
                {
                    //fade out the image
                    fadeTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    // Here the overlay rises: with 500 ms left it is 1 - 500/1500 ≈ 0.67, so the
                    // screen darkens and the logo fades out together.
                    currentAlpha = MathHelper.Lerp(1.0f, 0.0f, fadeTime / FADE_TIME);
                }
                else
                {
                    //okay, cleared to exit
                    canExit = true;
                }
            }
        }

        private void UpdateTip(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The states run FadeIn, Hold, FadeOut, PickNewTip in that order. Each counts
            // currentTipFadeTime down to zero and rearms it for the next state.
            switch (tipState)
            {

                //fade in
                case TipStateEnum.FadeIn:
                    // Alpha is computed before the countdown, so it climbs from 0 toward 1; with
                    // 150 ms left it is 0.5. The last frame of the fade may leave it just under 1,
                    // and Hold keeps that value.
                    tipAlpha = MathHelper.Lerp(1.0f, 0.0f, currentTipFadeTime / TIP_FADE_TIME);
                    currentTipFadeTime -= elapsedTime;
                    if (currentTipFadeTime <= 0.0f)
                    {
                        currentTipFadeTime = TIP_HOLD_TIME;
                        tipState = TipStateEnum.Hold;
                    }
                    break;
                case TipStateEnum.Hold:
                    currentTipFadeTime -= elapsedTime;
                    if (currentTipFadeTime <= 0f)
                    {
                        currentTipFadeTime = TIP_FADE_TIME;
                        tipState = TipStateEnum.FadeOut;
                    }
                    break;
                case TipStateEnum.FadeOut:
                    // Mirrors the fade-in, falling from 1 toward 0. On reaching zero, alpha is
                    // forced to exactly 0 for the blank gap.
                    tipAlpha = MathHelper.Lerp(0.0f, 1.0f, currentTipFadeTime / TIP_FADE_TIME);
                    currentTipFadeTime -= elapsedTime;

                    if (currentTipFadeTime <= 0f)
                    {
                        tipAlpha = 0.0f;
                        currentTipFadeTime = TIP_REFRESH_TIME;
                        tipState = TipStateEnum.PickNewTip;
                    }
                    break;
                case TipStateEnum.PickNewTip:
                    currentTipFadeTime -= elapsedTime;
                    if (currentTipFadeTime <= 0f)
                    {
                        // The new tip is chosen only after the gap, while the box is invisible, so
                        // it can resize without being seen.
                        currentTipFadeTime = TIP_FADE_TIME;
                        tipState = TipStateEnum.FadeIn;

                        //get a new string
                        RefreshTipString(ScreenManager);
                    }
                    break;
            }

            loadingStringCount += elapsedTime;
            // One more dot appears every 1500 ms, cycling from 0 to 3. At 4500 ms there are 3
            // dots; at 6000 ms there are none again.
            int numDots = ((int)((loadingStringCount / 1500.0f) % 4));
            loadingString = "Loading" + new String('.', numDots);

            loadingText.ClearString();
            loadingText.Append( loadingString );
            loadingText.SetSize( loadingText.MeasureString() );
            // Every colour of the tip box is multiplied by tipAlpha, so the whole box fades and
            // not just the text.
            tipText.Tint = Color.Black * tipAlpha;
            tipText.TextDropShadowColor = Color.DarkGray * tipAlpha;
            tipContainer.BackgroundColor = Color.White * tipAlpha;
            tipContainer.DropShadowColor = Color.Black * tipAlpha;
            tipContainer.BorderColor = Color.Black * tipAlpha;

            // Layout is rerun because the loading text, and possibly the tip box, changed size.
            container.Layout();
        }

        private void DrawTipsScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //draw the background
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle viewportRect = new Rectangle(0, 0, viewport.Width, viewport.Height);
            spriteBatch.Begin();
            // The background is tinted by TransitionAlpha so it follows the screen transition, and
            // base.Draw then draws over it.
            spriteBatch.Draw(ScreenManager.Instance.BackgroundTexture, viewportRect, null, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
