/*
 * Shows a scrolling list of saved characters below a fixed "Create New Character" entry, and lets
 * the player load or delete a character or start a new one. CreateMenuEntries rebuilds
 * zomMenuEntries and listContainer together, so each entry's index in the list matches its slot
 * number. Any change to the selection, from keys or from the arrow buttons, sets targetHeight
 * through RefreshTargetPosition. Update then moves listContainer toward that height a few pixels
 * per frame. Draw clips the list to a fixed band with a scissor rectangle. Deleting a slot goes
 * through a confirm dialog and then rebuilds the whole list from the save files.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using GameStateManagement;
using HUD;
using Core;
using ZomLib.HUD;
using ZomLib.Input;
using ZomLib.Level;

#endregion

namespace ZomLib.Screens
{
    // The screen that lists the saved characters and lets the player create a new one.
    public class SelectGameScreen : ZomMenuScreen
    {
        #region Fields

        /// <summary>
        /// Filled by SaveManager.GetAllPlayerData on every rebuild; it stays empty or unchanged
        /// when loading fails.
        /// </summary>
        protected List<PlayerSaveData> saveDataList;

        /// <summary>
        /// Always at index 0 of zomMenuEntries, so index 0 means "create" throughout this class.
        /// </summary>
        protected ZomMenuEntry newCharEntry;

        /// <summary>
        /// The stack is scrolled by moving the whole container vertically, not by moving its
        /// children.
        /// </summary>
        protected HUDStackContainer listContainer;

        protected HUDContainer scrollArrowContainer;
        protected HUDButton scrollArrowUp;
        protected HUDButton scrollArrowDown;

        /// <summary>
        /// The Y position that listContainer eases toward in Update.
        /// </summary>
        protected float targetHeight;

        private RasterizerState scissorState;

        #endregion

        /// <summary>
        /// Gap between slots; with the 55-pixel entry height, one row step is 77 pixels.
        /// </summary>
        static protected float VERT_PADDING = 22f;


        #region Constructor

        public SelectGameScreen() : base()
        {  
        }

        #endregion

        #region Overrides

        public override void LoadContent()
        {
            base.LoadContent();

            // The entry's height is forced to 55, the same per-row height RefreshTargetPosition
            // assumes.
            this.newCharEntry = HUDUtil.CreateZomMenuEntry(this.ScreenManager.FontNormal, "Create New Character", 0, this);
            newCharEntry.Selected += NewCharacterSelected;
            newCharEntry.SetSize(new Vector2(newCharEntry.Size.X, 55f));

            listContainer = new HUDStackContainer(new Vector2(600, 400), true);
            this.AddElement(listContainer, new AlignmentConstraints { AlignmentType = Alignment.BottomLeft, VerticalMargin = 0.2f });

            // The arrows must exist before RefreshTargetPosition runs, because it sets their
            // visibility.
            this.scrollArrowUp = HUDUtil.CreateButton(new Vector2(64f), "arrow_up");
            this.scrollArrowDown = HUDUtil.CreateButton(new Vector2(64f), "arrow_down");

            this.scrollArrowContainer = new HUDContainer(new Vector2(64f, 385));
            scrollArrowContainer.AddElement(scrollArrowUp, new AlignmentConstraints { AlignmentType = Alignment.TopCenter });
            scrollArrowContainer.AddElement(scrollArrowDown, new AlignmentConstraints { AlignmentType = Alignment.BottomCenter });

            this.AddElement(scrollArrowContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalMargin = 0.1f });

            // Entries are built before the first RefreshTargetPosition, which reads
            // zomMenuEntries.Count.
            this.CreateMenuEntries();
            this.RefreshTargetPosition();

            this.container.Layout();

            BackgroundScreen.TitleLogoVisible = false;

            scissorState = new RasterizerState();
            scissorState.ScissorTestEnable = true;
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            Rectangle backBufferRect = RenderManager.Instance.BackBufferRTRectangle;
            // Converts the window mouse position to UI coordinates: it subtracts the back buffer's
            // offset and then divides by the render scale. The result can be tested against HUD
            // bounds.
            Vector2 mousePos = new Vector2(input.CurrentMouseState.X - backBufferRect.X, (input.CurrentMouseState.Y - backBufferRect.Y)) / RenderManager.Instance.ScaleVector;

            // Tints are reset every frame, so only the arrow under the pointer shows orange.
            scrollArrowDown.HUDIcon.Tint = Color.White;
            scrollArrowUp.HUDIcon.Tint = Color.White;

            if (scrollArrowDown.Bounds.Contains((int)mousePos.X, (int)mousePos.Y))
            {
                scrollArrowDown.HUDIcon.Tint = Color.Orange;
                if (input.IsNewLeftMouseClick())
                {
                    // Jumps three entries and clamps at the last one. With 7 entries and index 5,
                    // Min(8, 6) gives 6.
                    currentSelectionIndex = Math.Min(currentSelectionIndex + 3, zomMenuEntries.Count - 1);
                    OnSelectionChanged(false);
                }
            }
            else if (scrollArrowUp.Bounds.Contains((int)mousePos.X, (int)mousePos.Y))
            {
                scrollArrowUp.HUDIcon.Tint = Color.Orange;
                if (input.IsNewLeftMouseClick())
                {
                    currentSelectionIndex = Math.Max(currentSelectionIndex - 3, 0);
                    OnSelectionChanged(false);
                }
            }
        }

        // When the selection changes, update the scroll.
        protected override void OnSelectionChanged(bool changedByMouse)
        {
            this.UpdateInputPanel();
            // Only keyboard or gamepad changes re-aim the scroll; a change from mouse hover leaves
            // the list where it is.
            if (!changedByMouse)
            {
                RefreshTargetPosition();
            }

            base.OnSelectionChanged(changedByMouse);
        }

        #endregion

        #region Private

        protected void UpdateInputPanel()
        {
            // The create entry gets no Delete input, so the middle slot is passed as null.
            if (currentSelectionIndex == 0) //new character
            {
                this.EnableInput(new MenuInput(new List<Buttons> { Buttons.A, Buttons.Start }, new List<Keys> { Keys.Space, Keys.Enter }, "Select", EntrySelected), null,
                                 new MenuInput(new List<Buttons> { Buttons.B, Buttons.Back }, new List<Keys> { Keys.Escape }, "Back", BackSelected));
            }
            else
            {
                this.EnableInput(new MenuInput(new List<Buttons> { Buttons.A, Buttons.Start }, new List<Keys> { Keys.Space, Keys.Enter }, "Load", EntrySelected),
                                 new MenuInput(new List<Buttons> { Buttons.X }, new List<Keys> { Keys.Delete }, "Delete", EntryDeleted),
                                 new MenuInput(new List<Buttons> { Buttons.B, Buttons.Back }, new List<Keys> { Keys.Escape }, "Back", BackSelected));
            }

            this.inputPanel.Visible = true;
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        protected void EntryDeleted(PlayerIndex playerIndex)
        {
            // The create entry at index 0 is not a CharacterSlotMenuEntry, so Delete does nothing
            // there. Slot entries pass the request on to their Deleted event, which opens the
            // confirm dialog.
            if (zomMenuEntries[currentSelectionIndex] is CharacterSlotMenuEntry)
            {
                ((CharacterSlotMenuEntry)zomMenuEntries[currentSelectionIndex]).OnDeleted(playerIndex);
            }
        }

        protected void CreateMenuEntries()
        {
            // Both collections are cleared so that a rebuild after a delete doesn't leave stale or
            // duplicate slots.
            zomMenuEntries.Clear();
            listContainer.ClearElements();

            zomMenuEntries.Add(newCharEntry);
            listContainer.AddElement(newCharEntry, new AlignmentConstraints { AlignmentType = Alignment.Left });

            this.PopulateExistingCharacterEntries();
            // Called here because a rebuild can move the selection to or from the create entry,
            // and that changes which inputs are valid.
            this.UpdateInputPanel();

            listContainer.Layout();
        }

        protected void RefreshTargetPosition()
        {
            float firstVisibleTop = 190;

            // The first four entries fit without scrolling. Each index past 3 shifts the list up
            // one 77-pixel row. For index 5, two rows above, target = 190 - 2 * 77 = 36.
            int childrenAboveSelection = currentSelectionIndex > 3 ? currentSelectionIndex - 3 : 0;
            this.targetHeight = firstVisibleTop - childrenAboveSelection * (VERT_PADDING + 55f);

            // The down arrow needs more than five entries and a selection that isn't already the
            // last one.
            if (currentSelectionIndex != zomMenuEntries.Count - 1 && zomMenuEntries.Count > 5)
            {
                scrollArrowDown.Visible = true;
            }
            else
            {
                scrollArrowDown.Visible = false;
            }

            // Shown whenever the list has scrolled, which happens exactly when the index is past
            // 3.
            scrollArrowUp.Visible = (currentSelectionIndex > 3);

        }

        protected void PopulateExistingCharacterEntries()
        {
            bool loaded = SaveManager.Instance.GetAllPlayerData(out saveDataList);

            // Starts at 1 because index 0 belongs to the create entry.
            int i = 1;

            if (loaded)
            {
                CharacterSlotMenuEntry entry;
                foreach (var save in saveDataList)
                {
                    entry = HUDUtil.CreateZomCharacterEntry(ScreenManager.FontNormal, this.ScreenManager.HudManager.HudFont14, i, this, save);
                    i++;
                    entry.Selected += new EventHandler<PlayerIndexEventArgs>(LoadCharacterSelected);
                    entry.Deleted += new EventHandler<PlayerIndexEventArgs>(ConfirmDeleteCharacter);
                    zomMenuEntries.Add(entry);
                    listContainer.AddElement(entry, new AlignmentConstraints { AlignmentType = Alignment.Left, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
                }
            }
        }

        void ConfirmDeleteCharacter(object sender, PlayerIndexEventArgs e)
        {
            CharacterSlotMenuEntry entry = (CharacterSlotMenuEntry)sender;

            // The dialog's Accepted event goes to DeleteCharacter, which finds the slot again
            // through currentSelectionIndex, not through this sender.
            MessageBoxScreen confirmDeleteDialog = new MessageBoxScreen("Delete \"" + entry.PlayerSaveData.SaveFilename + "\"?");
            confirmDeleteDialog.Accepted += new EventHandler<PlayerIndexEventArgs>(DeleteCharacter);
            ScreenManager.Instance.AddScreen(confirmDeleteDialog);

            confirmDeleteDialog.EnableInput(new MenuInput(new List<Buttons> { Buttons.A }, new List<Keys> { Keys.Space, Keys.Enter }, "Delete", confirmDeleteDialog.OnAccept),
                                            null,
                                            new MenuInput(new List<Buttons> { Buttons.B }, new List<Keys> { Keys.Escape }, "Cancel", confirmDeleteDialog.OnCancel));
        }

        void DeleteCharacter(object sender, PlayerIndexEventArgs e)
        {
            bool deleted = false;

            try
            {
                // A cast failure or any save error is caught below and leaves deleted false.
                string filename = ((CharacterSlotMenuEntry)zomMenuEntries[currentSelectionIndex]).PlayerSaveData.SaveFilename;
                deleted = SaveManager.Instance.DeleteSavedGame(filename);

                // The selection is reset before the rebuild, so the old index can't point past the
                // end of the shorter list. The rebuild runs even when DeleteSavedGame returns
                // false.
                currentSelectionIndex = 0;
                CreateMenuEntries();
                RefreshTargetPosition();
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error deleting character: {0} \n {1}", ex.ToString(), ex.StackTrace);
            }
            
            // Reports both a false result from DeleteSavedGame and an exception thrown before
            // deleted was set.
            if (!deleted)
                ScreenManager.Instance.AddScreen(new MessageBoxScreen("Error deleting file."));
        }

        void NewCharacterSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreateNewCharacterScreen(false));
        }

        void LoadCharacterSelected(object sender, PlayerIndexEventArgs e)
        {
            PlayerSaveData saveData = ((CharacterSlotMenuEntry)sender).PlayerSaveData;

            // The save is handed to SceneManager before the loading screen starts GameplayScreen.
            SceneManager.Instance.LoadGame(saveData);

            LoadingScreen.Load(ScreenManager, true, false, e.PlayerIndex, new GameplayScreen());

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float scrollSpeed = 5f;
            if (listContainer.Position.Y < targetHeight)
            {
                // Math.Min stops the step at the target, so the list never overshoots. Going from
                // 190 to 36 takes 31 frames: thirty 5-pixel steps and a final 4-pixel step.
                listContainer.SetPosition(new Vector2(listContainer.Position.X, listContainer.Position.Y + Math.Min(targetHeight - listContainer.Position.Y, scrollSpeed)));
            }
            else if (listContainer.Position.Y > targetHeight)
            {
                listContainer.SetPosition(new Vector2(listContainer.Position.X, listContainer.Position.Y - Math.Min(listContainer.Position.Y - targetHeight, scrollSpeed)));
            }

            // Re-lays out the children after the container moves, so they follow its new position.
            listContainer.Layout();
        }

		public override void Draw(GameTime gameTime)
        {
            // Clips the list to a band 385 pixels tall starting at y 180, the same height as the
            // arrow column. The clip is widened slightly around the container's X position and
            // width.
            RenderManager.Instance.GraphicsDevice.ScissorRectangle = new Rectangle((int)(listContainer.Position.X * 0.95f), 
                                                                                   180, 
                                                                                   (int)(listContainer.Size.X * 1.1f),
                                                                                   385);
            RenderManager.Instance.GraphicsDevice.RasterizerState = scissorState;

            
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, scissorState);
            // The list is visible only for this clipped batch and is hidden again, so it is drawn
            // only inside the scissor band.
            this.listContainer.Visible = true;
            this.listContainer.Draw(gameTime, ScreenManager.SpriteBatch);
            this.listContainer.Visible = false;
            ScreenManager.SpriteBatch.End();

            // Restores a full-screen scissor and the default cull mode before the rest of the
            // screen draws.
            RenderManager.Instance.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, 1280, 720);
            RenderManager.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            base.Draw(gameTime);
        }

        #endregion
    }
}
