/*
 * Runs a scripted dialogue in which a talking head asks for the player's name, mocks it, assigns a
 * random one and then starts a new game. Each step is a pair of methods: an OnEnter method
 * disables input, sets the dialog text and plays it, and the text-complete callback enables a
 * MenuInput whose press enters the next step. The first Update picks the path. Trial play runs
 * four fixed lines and skips name entry, while full play opens a name input screen, filters the
 * result and loops back on empty or duplicate names. Both paths end in startGame, which builds a
 * Player from nameInput and givenName and hands it to the scene manager.
 */
using System.Collections.Generic;
using Core;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using ZomLib.Weapons;
using FarseerPhysics.Dynamics;
using System.Text.RegularExpressions;
using System;
using System.Linq;

namespace ZomLib.Screens
{
    public class CreateNewCharacterScreen : ZomMenuScreen
    {
        #region Static data
        /// <summary>
        /// Potential names for Dr. Odious to randomly give to the player when he doesn't introduce himself properly.
        /// </summary>
        protected List<string> potentialGivenNames = new List<string>() { "Daisy",
                                                                           "Gertrude",
                                                                           "Florence",
                                                                           "Monica",
                                                                           "Fluffy",
                                                                           "Missy",
                                                                           "Veronica",
                                                                           "Mindy",
                                                                           "Pookie",
                                                                           "Lavender",
                                                                           "Cornflower"};

        /// <summary>
        /// Longest accepted name. ProcessName cuts input to this many characters, and LoadContent
        /// sizes the name field as this many widths of the letter W.
        /// </summary>
        public static int MAX_NAME_LENGTH = 16;
        /// <summary>
        /// Matches any run of characters other than ASCII letters, digits, underscore and space;
        /// ProcessName deletes those runs.
        /// </summary>
        public static string INVALID_CHARS_REGEX = "[^a-zA-Z_0-9 ]+";
        #endregion

        #region Member data
        /// <summary>
        /// The player's own name after filtering, or "Trial Experiment" on the trial path. It
        /// becomes the chosen name in CreatePlayer and is checked against existing saves.
        /// </summary>
        protected string nameInput;
        /// <summary>
        /// The random name assigned by the dialogue. It is written into the name field and becomes
        /// the given name in CreatePlayer.
        /// </summary>
        protected string givenName;
        protected global::HUD.HUDTextField enterNameEntry;
        protected HUD.TalkingHeadPanel talkingHead;
        /// <summary>
        /// Loops the doctor's two head frames on the talking head panel while lines play.
        /// </summary>
        protected SpriteSheetAnimation doctorTalkAnim;
        /// <summary>
        /// Draws the display-only Player built in LoadContent; this screen updates and draws it
        /// itself.
        /// </summary>
        protected PlayerModel playerModel;
        protected SpriteSheet playerSpriteSheet;
        protected static Vector2 PLAYER_MODEL_SIZE = new Vector2(175);
        /// <summary>
        /// Set in LoadContent and cleared on the first Update, so the opening dialogue starts
        /// exactly once.
        /// </summary>
        protected bool firstUpdate;
        /// <summary>
        /// Selects the trial script over the name-entry intro on the first Update.
        /// </summary>
        protected bool isTrial;
        #endregion

        public CreateNewCharacterScreen(bool isTrial)
        {
            this.isTrial = isTrial;
        }

        #region Load

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            
            // The field is wide enough for MAX_NAME_LENGTH copies of W, a wide glyph. If W
            // measures 20 pixels across, the field is 320 pixels wide.
            Vector2 charSize = ScreenManager.Instance.HudManager.HudFont24.MeasureString("W");
            this.enterNameEntry = HUD.HUDUtil.CreateField("Name", new Vector2(150, charSize.Y),
                new Vector2(charSize.X * MAX_NAME_LENGTH , charSize.Y), ScreenManager.Instance.HudManager.HudFont24);

            AddElement(enterNameEntry, new global::HUD.AlignmentConstraints()
                        {
                            AlignmentType = global::HUD.Alignment.Center, 
                            VerticalMargin = -0.08f
                        });
            // Puts the current nameInput into the field; at this point no name has been entered
            // yet.
            UpdateMenuEntries();

            this.playerSpriteSheet = ScreenManager.Game.Content.Load<SpriteSheet>(@"texture\monster\playerSpriteSheet");
            
            // Dummy up a player and player model.
            World world = new World(Vector2.Zero);
            // A throwaway zero-gravity world exists only so the display player can own a circle
            // fixture. The player is posed at (250, 250) and given a weapon before PlayerModel
            // loads from it.
            Player dummyPlayer = new Player();
            dummyPlayer.RenderDimensions = PLAYER_MODEL_SIZE;
            dummyPlayer.Fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, Player.PHYSICS_SIZE, 1);
            dummyPlayer.GiveWeaponForCharacterScreen();
            dummyPlayer.Fixture.Body.Position = new Vector2(250, 250);
            this.playerModel = new PlayerModel();
            this.playerModel.LoadContent(ScreenManager.Game.Content, dummyPlayer, this.playerSpriteSheet);
            
            // The opening dialogue waits for the first Update instead of starting here.
            this.firstUpdate = true;

            ////////////////////
            // CREATE TALKING HEAD
            this.doctorTalkAnim = new SpriteSheetAnimation(ScreenManager.Instance.HudManager.SpriteSheet,
                new List<string> { "dr_odious_head_1", "dr_odious_head_0" }, 0.3f, true);
            this.talkingHead = new ZomLib.HUD.TalkingHeadPanel(new Vector2(900, 250));
            this.talkingHead.PlayAnimation(this.doctorTalkAnim);
            // The talking head is anchored bottom centre with a margin of 0.05 when the Xbox safe
            // area is in use and 0.1 otherwise.
            this.AddElement(talkingHead, new global::HUD.AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.BottomCenter,
                VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0.05f : 0.1f
            });
            ////////////////////

            this.container.Layout();

            BackgroundScreen.DoctorVisible = false;
            BackgroundScreen.TitleLogoVisible = false;
        }
        #endregion
        

        #region Handle input

        /// <summary>
        /// Handles user input. The "HandleInput" method from the GameScreen base class handles
        /// all the menu to menu logic.  Here we have overridden it to add our special entry behavior.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            bool inputUsed = false;
            PlayerIndex playerIndex;
            
            // A press of A goes to the talking head first. If SkipDialog reports that it used the
            // press, base.HandleInput is not called, so the same press can't also trigger the
            // MenuInput that is enabled.
            if (input.IsMenuSelectWithA(ControllingPlayer, out playerIndex))
            {
                inputUsed = talkingHead.SkipDialog();
            }

            if (!inputUsed)
            {
                base.HandleInput(input);
            }

            // Handle menu cancellation separately. ZomMenu "Cancel" includes the B button,
            // which is used by Dr. Odious during the name input process. Don't want
            // to quit unexpectedly.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel exits even on a frame when the A press was used to skip dialog.
                this.ExitScreen();
            }
        }
        #endregion

        #region Update and draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The opening dialogue starts here, after base.Update has run, rather than in
            // LoadContent. The flag is cleared first, so the dialogue never restarts.
            if (this.firstUpdate)
            {
                this.firstUpdate = false;
                if (this.isTrial)
                {
                    this.OnEnter_trial1();
                }
                else
                {
                    this.OnEnter_intro();
                }
            }

            // The dialog animation and the display model advance every frame, including the frame
            // on which the dialogue starts.
            this.talkingHead.Update(gameTime);
            this.playerModel.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The model is drawn in its own batch before base.Draw, so the screen's HUD elements
            // end up on top of it.
            ScreenManager.SpriteBatch.Begin();
            this.playerModel.Draw(gameTime, ScreenManager.SpriteBatch);
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion

        /// <summary>
        /// Trial step 1. Each trial step disables input while its line plays, and its completion
        /// callback enables a single prompt whose press runs the next step.
        /// </summary>
        protected void OnEnter_trial1()
        {
            this.DisableInput();
            this.talkingHead.SetText("I am Dr. Odious. You are my creation. Frankly, though, you don't look like much.");
            this.talkingHead.PlayText(this.textComplete_trial1);
        }

        private void textComplete_trial1(HUD.TalkingHeadPanel panel)
        {
            // Only A, Space or Enter advance; the label is the player's reply.
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "What?",
                                                OnEnter_trial2);
            this.EnableInput(continueInput);
        }

        private void OnEnter_trial2(PlayerIndex playerIndex)
        {
            this.DisableInput();
            this.talkingHead.SetText("I don't think you're going to last more than 8 minutes. We'd better hurry.");
            this.talkingHead.PlayText(this.textComplete_trial2);
        }

        private void textComplete_trial2(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "Hey!!",
                                                OnEnter_trial3);
            this.EnableInput(continueInput);
        }

        private void OnEnter_trial3(PlayerIndex playerIndex)
        {
            // Trial play skips name entry: nameInput is set to a fixed value and a given name is
            // drawn at once.
            this.DisableInput();
            
            // Choose a random name to give the player.
            Random rand = new Random();
            this.nameInput = "Trial Experiment";
            // The upper bound of Random.Next is exclusive, so with eleven names the index runs
            // from 0 to 10.
            this.givenName = potentialGivenNames[rand.Next(0, potentialGivenNames.Count)];

            this.enterNameEntry.FieldText.ClearString();
            this.enterNameEntry.FieldText.Append(givenName);
            // From this step on, the field shows the given name in light coral instead of the
            // empty entry.
            this.enterNameEntry.FieldText.Tint = Color.LightCoral;

            this.talkingHead.SetText(String.Format("I'm going to save time and just call you {0}.", givenName));
            this.talkingHead.PlayText(this.textComplete_trial3);
        }

        private void textComplete_trial3(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "What?!",
                                                OnEnter_trial4);
            this.EnableInput(continueInput);
        }

        private void OnEnter_trial4(PlayerIndex playerIndex)
        {
            this.DisableInput();
            this.talkingHead.SetText("Oh, and since you're just a trial experiment, I've disabled saving and loading.");
            this.talkingHead.PlayText(this.textComplete_trial4);
        }

        /// <summary>
        /// The trial's last reply jumps to Continue_getRenamed. Trial play therefore bypasses
        /// OnEnter_getRenamed and goes straight to startGame with the name drawn in step 3.
        /// </summary>
        private void textComplete_trial4(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "You've gone too far!",
                                                Continue_getRenamed);
            this.EnableInput(continueInput);
        }

        #region State: intro

        /// <summary>
        /// Full play opens here; pressing Continue hands control to the name input screen.
        /// </summary>
        protected void OnEnter_intro()
        {
            this.DisableInput();
            this.talkingHead.SetText("I am Dr. Odious. You are my creation. Why don't you tell me your name?");
            this.talkingHead.PlayText(this.talkingHead_TextComplete_intro);
        }
        private void talkingHead_TextComplete_intro(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "Continue",
                                                intro_ContinueSelected);
            this.EnableInput(continueInput);
        }

        private void intro_ContinueSelected(PlayerIndex playerIndex)
        {
            // Also reached after an invalid or duplicate name, so every retry opens a fresh name
            // input screen.
            StartNameInput();
        }
        #endregion

        #region State: enterNameDuplicate

        protected void OnEnter_enterNameDuplicate()
        {
            this.DisableInput();
            // Quotes the filtered nameInput, which matches a name in the save list.
            this.talkingHead.SetText(String.Format("Seriously? \"{0}\"? I've already got an experiment with that name. Try something else.", nameInput));
            this.talkingHead.PlayText(this.talkingHead_TextComplete_enterNameDuplicate);
        }
        /// <summary>
        /// The Enter Name prompt reuses intro_ContinueSelected, so a duplicate sends the player
        /// back to a new name input screen.
        /// </summary>
        private void talkingHead_TextComplete_enterNameDuplicate(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "Enter Name",
                                                intro_ContinueSelected);
            this.EnableInput(continueInput);
        }

        #endregion


        #region State: enterNameInvalid

        protected void OnEnter_enterNameInvalid()
        {
            this.DisableInput();
            this.talkingHead.SetText("What? That's not a name! I can't even pronounce that! Try again!");
            this.talkingHead.PlayText(this.talkingHead_TextComplete_enterNameInvalid);
        }
        /// <summary>
        /// Same retry loop as the duplicate case: pressing the prompt opens name entry again.
        /// </summary>
        private void talkingHead_TextComplete_enterNameInvalid(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "Enter Name",
                                                intro_ContinueSelected);
            this.EnableInput(continueInput);

        }
        #endregion

        #region State: enterNameGood

        protected void OnEnter_enterNameGood()
        {
            this.DisableInput();
            // Reached only after the name has passed both the empty check and the duplicate check
            // in ProcessName.
            this.talkingHead.SetText(String.Format("Hmmm. \"{0}\"? That's the worst name I've ever heard.", nameInput));
            this.talkingHead.PlayText(this.talkingHead_TextComplete_enterNameGood);
        }
        private void talkingHead_TextComplete_enterNameGood(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "Hey!",
                                                Continue_enterNameGood);
            this.EnableInput(continueInput);
        }
        private void Continue_enterNameGood(PlayerIndex p)
        {
            // Even a name that passes is replaced, because the good-name step always leads to a
            // random given name.
            OnEnter_getRenamed();
        }
        #endregion

        #region State: getRenamed

        protected void OnEnter_getRenamed()
        {
            this.DisableInput();

            // Choose a random name to give the player.
            Random rand = new Random();
            this.givenName = potentialGivenNames[rand.Next(0, potentialGivenNames.Count)];
            // Redraws until the given name differs from the typed one, so a player who types
            // Fluffy is never given Fluffy. The comparison is exact and case-sensitive, so a
            // player who types fluffy can still receive Fluffy.
            while (givenName.Equals(this.nameInput))
            {
                this.givenName = potentialGivenNames[rand.Next(0, potentialGivenNames.Count)];
            }

            this.talkingHead.SetText(String.Format("No no no. I'm going to call you {0}.", givenName));
            this.talkingHead.PlayText(this.talkingHead_TextComplete_getRenamed);
        }
        
        private void talkingHead_TextComplete_getRenamed(HUD.TalkingHeadPanel panel)
        {
            MenuInput continueInput = new MenuInput(new List<Buttons>()
                                                {
                                                    Buttons.A
                                                },
                                                new List<Keys>()
                                                {
                                                    Keys.Space, 
                                                    Keys.Enter
                                                },
                                                "WHAT?!",
                                                Continue_getRenamed);
            this.EnableInput(continueInput);
        }

        private void Continue_getRenamed(PlayerIndex p)
        {
            OnEnter_startGame();
        }
        #endregion

        #region State: startGame

        /// <summary>
        /// Both paths meet here. The field is overwritten with the given name in light coral before
        /// the last line plays.
        /// </summary>
        protected void OnEnter_startGame()
        {
            this.DisableInput();
            
            this.enterNameEntry.FieldText.ClearString();
            this.enterNameEntry.FieldText.Append(givenName);
            this.enterNameEntry.FieldText.Tint = Color.LightCoral;

            this.talkingHead.SetText(String.Format("Come along now {0}, let's see if the time you've wasted is worth anything.", givenName));
            this.talkingHead.PlayText(this.talkingHead_TextComplete_startGame);
        }

        private void talkingHead_TextComplete_startGame(HUD.TalkingHeadPanel panel)
        {
            // Skipping the tutorial is offered only to players whose settings show they have
            // played it; first-time players get the start prompt alone.
            if (!SaveManager.Instance.UserSettings.HasPlayedTutorial)
            {
                MenuInput startInput = new MenuInput(new List<Buttons>()
                                                    {
                                                        Buttons.A
                                                    },
                                                    new List<Keys>()
                                                    {
                                                        Keys.Space, 
                                                        Keys.Enter
                                                    },
                                                    "Let's do this",
                                                    StartGameWithTutorial);
                this.EnableInput(startInput);
            }
            else
            {
                MenuInput startInput = new MenuInput(new List<Buttons>()
                                                    {
                                                        Buttons.A
                                                    },
                                                    new List<Keys>()
                                                    {
                                                        Keys.Space, 
                                                        Keys.Enter
                                                    },
                                                    "Let's do this",
                                                    StartGameWithTutorial);
                MenuInput skipTutorialInput = new MenuInput(new List<Buttons>()
                                                            {
                                                                Buttons.X
                                                            },
                                                            new List<Keys>()
                                                            {
                                                                Keys.Delete
                                                            },
                                                            "Skip tutorial",
                                                            StartGameSkipTutorial);
                // Start is bound to A, Space and Enter, and skipping is bound to X or Delete; no
                // second input is passed.
                this.EnableInput(startInput, null, skipTutorialInput);
            }
        }
        #endregion

        protected void UpdateMenuEntries()
        {
            // Clears the field before appending nameInput, so the old text is replaced rather than
            // extended, then lays out the container again.
            this.enterNameEntry.FieldText.ClearString();
            this.enterNameEntry.FieldText.Append(nameInput);
            this.container.Layout();
        }

        #region Start game

        private void StartGameWithTutorial(PlayerIndex playerIndex)
        {
            this.StartGame(playerIndex, false);
        }

        private void StartGameSkipTutorial(PlayerIndex playerIndex)
        {
            this.StartGame(playerIndex, true);
        }

        private void StartGame(PlayerIndex playerIndex, bool skipTutorial)
        {
            // The name is checked against saved character names once more. If it matches one, the
            // press does nothing and the screen stays as it is.
            if (this.VerifyName())
            {
                // The scene manager receives the new player before the loading screen switches to
                // gameplay. Skipping the tutorial marks it completed on the player's stats.
                SceneManager.Instance.StartNewGame(CreatePlayer(skipTutorial));
                LoadingScreen.Load(this.ScreenManager, true, false, playerIndex, new GameplayScreen());
            }
        }
        #endregion

        #region Naming

        protected void StartNameInput()
        {
            // The name input screen is added on top of this one, and its InputComplete event
            // returns the typed text to nameInput_InputComplete.
            NameInputScreen niScreen = new NameInputScreen();
            niScreen.InputComplete += new InputComplete(this.nameInput_InputComplete);
            this.ScreenManager.AddScreen(niScreen);
        }

        private void nameInput_InputComplete(String name)
        {
            // The raw text replaces nameInput before ProcessName filters it.
            nameInput = name;
            this.ProcessName();
        }

        /// <summary>
        /// Verify that the name has acceptable characters and length.
        /// </summary>
        protected void ProcessName()
        {

            try
            {
                // Cuts the name to 16 characters first, then strips disallowed runs and trims
                // spaces, so the result can end up shorter than 16. For example, "  Bob!! " loses
                // "!!" to the regex and its outer spaces to Trim, leaving Bob.
                string filteredName = nameInput.Length > MAX_NAME_LENGTH ? nameInput.Substring(0, MAX_NAME_LENGTH) : nameInput;
                filteredName = Regex.Replace(filteredName, INVALID_CHARS_REGEX, "");
                filteredName = filteredName.Trim();


                nameInput = filteredName;
                // The field shows the filtered name before the dialogue reacts to it.
                UpdateMenuEntries();
                // A name made only of stripped characters or spaces, such as "!!!", ends up empty
                // and counts as invalid.
                if (nameInput.Length <= 0)
                {
                    this.OnEnter_enterNameInvalid();
                    return;
                }

                // check for redundancy
                if (!this.VerifyName())
                {
                    this.OnEnter_enterNameDuplicate();
                    return;
                }

                this.OnEnter_enterNameGood();
            }
            catch (Exception)
            {
                // Any exception while filtering, such as a null nameInput throwing on Length, is
                // treated as an invalid name.
                this.OnEnter_enterNameInvalid();
            }
        }

        /// <summary>
        /// Returns false only when save filenames exist and one of them equals nameInput exactly;
        /// with no saves, every name passes.
        /// </summary>
        protected bool VerifyName()
        {
            // Check for duplicates.
            bool acceptableName = true;
            string[] saveNames;
            bool hasExistingSaves = SaveManager.Instance.GetCharacterSaveFilenames(out saveNames);
            if (hasExistingSaves)
            {
                // Contains is the LINQ extension on the array and compares whole strings
                // case-sensitively, so Bob and bob count as different names.
                acceptableName = !saveNames.Contains(nameInput);
            }

            return acceptableName;
        }

        
        /// <summary>
        /// Create the player object.
        /// </summary>
        protected Player CreatePlayer(bool skipTutorial)
        {
            // Stats = { ... } is a nested initializer, so it sets members on the existing Stats
            // object of the new Player rather than assigning a new one.
            return new Player()
            {
                Stats =
                {
                    PlayerChosenName = nameInput,
                    PlayerGivenName = givenName,
                    HasCompletedTutorial = skipTutorial
                }
            };
        }
        #endregion
    }
}
