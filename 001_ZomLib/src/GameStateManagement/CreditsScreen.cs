using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core;
using ZomLib.Audio;
using ZomLib.HUD;
using HUD;
using ZomLib.Screens;
using ZomLib.Input;
using ZomLib;

namespace GameStateManagement
{
    /// <summary>
    /// Screen that shows the game credits
    /// Exits either via a backout, or when the credits scroll all the way off the screen
    /// </summary>
    public class CreditsScreen : ZomMenuScreen
    {
        /// <summary>
        /// Extra padding between lines
        /// </summary>
        protected static float VERT_PADDING = 22;

        /// <summary>
        /// The speed that the scroll moves.
        /// </summary>
        protected static float SCROLL_SPEED = 0.75f;

        /// <summary>
        /// Container where the credits elements reside
        /// Also, this is the element that moves, when the credits scroll
        /// </summary>
        protected HUDStackContainer mainContainer;

        protected bool overrideMusic;

        /// <summary>
        /// Current state of the credit reader
        /// </summary>
        protected StateEnum currentState;

        public CreditsScreen(bool overrideMusic)
        {
            this.overrideMusic = overrideMusic;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            
            // setup input to go with the menu
            List<Buttons> gamepadButtons = new List<Buttons>
            {
                Buttons.B,              // back
                Buttons.Back            // back
            };
            List<Keys> keyboardButtons = new List<Keys>
            {
                Keys.Space,             // back
                Keys.Enter,             // back
                Keys.Escape             // back
            };
            MenuInput input = new MenuInput(
                gamepadButtons,
                keyboardButtons,
                "Back",         // - text
                BackSelected    // - callback
            );
            EnableInput(null, null, input); // no navigation up/down
            inputPanel.Visible = false;

            // create main container and populate the credits
            mainContainer = new HUDStackContainer(
                new Vector2(800, 300), // just using an arbitrary estimate as the initial size, until we stretch to fit below
                true
            );
            AddElement(mainContainer,
                new AlignmentConstraints
                {
                    AlignmentType = Alignment.BottomCenter,
                    AllowOutsideSafeArea = true
                }
            );
            ReadCreditsFile("credits.txt");

            // do layout
            mainContainer.StretchToFitContents();
            container.Layout();

            // position main container off screen
            mainContainer.SetPosition(
                new Vector2(
                    mainContainer.Position.X,
                    Singleton<RenderManager>.Instance.BackBufferHeight
                )
            );
            mainContainer.Layout();

            // play music
            if(overrideMusic)
                Singleton<AudioManager>.Instance.PlayMusic("music_credits", false);
        }

        /// <summary>
        /// Helper to add elements to the scroll
        /// </summary>
        /// <param name="element"></param>
        protected void AddCreditElement(HUDElement element)
        {
            mainContainer.AddElement(
                element,
                new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = VERT_PADDING
                    ,AllowOutsideSafeArea = true
                }
            );
        }

        /// <summary>
        /// Fires when user hits escape while scroll is playing
        /// </summary>
        /// <param name="playerIndex"></param>
        protected void BackSelected(PlayerIndex playerIndex)
        {
            Exit();
        }

        /// <summary>
        /// Exits the credits and returns to the prior screen
        /// </summary>
        protected void Exit()
        {
            // back out to the prior screen
            ExitScreen();

            // play title music
            Singleton<AudioManager>.Instance.PlayMusic("music_title", false);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!coveredByOtherScreen)
            {
                BackgroundScreen.DoctorVisible = true;
                BackgroundScreen.TitleLogoVisible = false;
            }

            // move the main container up, to simulate scrolling
            mainContainer.SetPosition(
                new Vector2(
                    mainContainer.Position.X,
                    mainContainer.Position.Y - SCROLL_SPEED
                )
            );
            mainContainer.Layout();

            if (mainContainer.Position.Y <= -400 - mainContainer.Size.Y)
            {
                // no more elements to show, exit the screen
                Exit();
            }
        }

        /// <summary>
        /// Internal state enum used by the credit reader
        /// </summary>
        protected enum StateEnum
        {
            Header,
            Normal,
            Small,
            URL,
            SmallURL,
            Image
        }

        /// <summary>
        /// Reads the credits text file
        /// The file contains padding and 'tags' to control how the rest of the file is interpreted during reading
        /// </summary>
        /// <param name="filename"></param>
        protected void ReadCreditsFile(string filename)
        {
            using (StreamReader file = new StreamReader(Path.Combine(AppContext.BaseDirectory, "Content", "data", "misc", filename)))
            {
                string line;

                // Read file line by line, and assume each line is a credit to display
                while((line = file.ReadLine()) != null)
                {
                    // check for control directive
                    if(line.StartsWith("#"))
                    {
                        // got a control directive
                        if(line.StartsWith("#header"))
                        {
                            // set state to add headers
                            currentState = StateEnum.Header;
                        }
                        else if(line.StartsWith("#normal"))
                        {
                            // set state to add normal line
                            currentState = StateEnum.Normal;
                        }
                        else if(line.StartsWith("#smallurl"))
                        {
                            // set state to add small URL
                            currentState = StateEnum.SmallURL;
                        }
                        else if (line.StartsWith("#small"))
                        {
                            // set state to add small line
                            currentState = StateEnum.Small;
                        }
                        else if(line.StartsWith("#image"))
                        {
                            // set state to add image
                            currentState = StateEnum.Image;
                        }
                        else if(line.StartsWith("#url"))
                        {
                            // set state to add full URL
                            currentState = StateEnum.URL;
                        }
                        else
                        {
                            throw new Exception("Unrecognized control tag");
                        }
                    }
                    else if(line.Trim().Equals(string.Empty))
                    {
                        // blank line for padding
                        // add a 'normal' line with an empty space
                        AddBlankLine();
                    }
                    else
                    {
                        // got some text
                        switch(currentState)
                        {
                            case StateEnum.Header:
                                AddHeader(line);
                                break;
                            case StateEnum.Normal:
                                AddNormal(line);
                                break;
                            case StateEnum.Small:
                                AddSmall(line);
                                break;
                            case StateEnum.Image:
                                AddImage(line);
                                break;
                            case StateEnum.URL:
                                AddURL(line);
                                break;
                            case StateEnum.SmallURL:
                                AddSmallURL(line);
                                break;
                        }
                    }

                } // end while - done reading the file
            }

            mainContainer.Layout();
        } // end ReadCreditsFile

        /// <summary>
        /// Adds a HUDText element to the scroll, that has the URL style
        /// </summary>
        /// <param name="line"></param>
        private void AddURL(string line)
        {
            HUDText urlElement = HUDUtil.CreateText(
                ScreenManager.HudManager.HudFont24,
                line.Length
            );
            urlElement.Append(line);
            urlElement.Tint = Color.Orange;
            urlElement.TextDropShadowColor = Color.Black;
            AddCreditElement(urlElement);
        }

        /// <summary>
        /// Adds a HUDText element to the scroll, that has the small URL style
        /// </summary>
        /// <param name="line"></param>
        private void AddSmallURL(string line)
        {
            HUDText urlElement = HUDUtil.CreateText(
                ScreenManager.HudManager.HudFont14,
                line.Length
            );
            urlElement.Append(line);
            urlElement.Tint = Color.Orange;
            urlElement.TextDropShadowColor = Color.Black;
            AddCreditElement(urlElement);
        }

        /// <summary>
        /// Adds an HUDIcon element to the scroll
        /// </summary>
        /// <param name="line"></param>
        private void AddImage(string line)
        {
            // line is the name of the image in the spritesheet
            Rectangle sprite = ScreenManager.ScreenSpriteSheet.SourceRectangle(line);
            
            HUDIcon icon = new HUDIcon(
                new Vector2(
                    sprite.Width,
                    sprite.Height
                )
            ); // no padding, exact fit

            icon.Texture = ScreenManager.ScreenSpriteSheet.Texture;
            icon.SourceRectangle = sprite;
            AddCreditElement(icon);
        }

        /// <summary>
        /// Adds a HUDText element to the scroll, with the small font
        /// </summary>
        /// <param name="line"></param>
        private void AddSmall(string line)
        {
            HUDText smallText = HUDUtil.CreateText(
                ScreenManager.HudManager.HudFont14,
                line.Length
            );
            smallText.Append(line);
            smallText.Tint = Color.White;
            smallText.TextDropShadowColor = Color.Black;
            AddCreditElement(smallText);
        }

        /// <summary>
        /// Adds a HUDText element to the scroll, with the normal font
        /// </summary>
        /// <param name="line"></param>
        private void AddNormal(string line)
        {
            HUDText normalText = HUDUtil.CreateText(
                ScreenManager.HudManager.HudFont24,
                line.Length
            );
            normalText.Append(line);
            normalText.Tint = Color.White;
            normalText.TextDropShadowColor = Color.Black;
            AddCreditElement(normalText);
        }

        /// <summary>
        /// Adds a HUDText element to the scroll with the header font
        /// </summary>
        /// <param name="line"></param>
        private void AddHeader(string line)
        {
            HUDText headerText = HUDUtil.CreateText(
                ScreenManager.HudManager.CreditsHeaderFont,
                line.Length
            );
            headerText.Append(line);
            headerText.Tint = Color.White;
            headerText.TextDropShadowColor = Color.Black;
            AddCreditElement(headerText);
        }

        /// <summary>
        /// Add a blank line to the scroll (used for padding)
        /// </summary>
        private void AddBlankLine()
        {
            // make a normal with empty text as a filler
            AddNormal(" ");
        }
    }
}
