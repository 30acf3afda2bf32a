/*
 * Base for menus built from ZomMenuEntry objects in a HUDContainer. The constructor creates the
 * entry list, the input list and the input panel; LoadContent builds the container on a 1280x720
 * layout with an inner safe area and attaches the panel. Subclasses then add entries, sort them
 * and call EnableInput with left, center and right MenuInputs. Each HandleInput call fires those
 * inputs on matching presses, moves the selection with up/down (wrapping) or mouse hover, forwards
 * left, right and clicks to the selected entry, and plays a sound through OnSelectionChanged when
 * the selection moved. Draw wraps all container drawing in one SpriteBatch Begin/End pair.
 */
using System;
using System.Collections.Generic;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZomLib.Audio;
using ZomLib.HUD;
using ZomLib.Input;

namespace ZomLib.Screens
{
    /// <summary>
    /// This is the base class that defines MenuScreens. Allocation of HUD Elements is handled by this class.
    /// 
    /// Don't use addRootElement, use AddElement, no longer caches, but still attaches to container
    /// </summary>
    public abstract class ZomMenuScreen : GameScreen
    {
        //handles all MenuEntry objects associated with menu.

        protected HUDContainer container;

        /// <summary>
        /// Reports the selected entry's MenuOrderIndex, not its list position; for example,
        /// selecting the entry created with index 998 returns 998. Returns -1 when the stored
        /// position is out of range, such as on an empty list.
        /// </summary>
        public int CurrentSelectionIndex
        {
            get
            {
                if (currentSelectionIndex >= 0 && currentSelectionIndex < zomMenuEntries.Count)
                {
                    return zomMenuEntries[currentSelectionIndex].MenuOrderIndex;
                }
                return -1;
            }
        }

        private bool isInputEnabled;                  //determines whether input is allowed for the menu
        protected List<MenuInput> menuInputs;      //handles all the MenuInput objects that have been assigned to the MenuEntry for this screen
        protected MenuInputPanel inputPanel;       //displays the user's inputs at the bottom of the screen
        protected List<ZomMenuEntry> zomMenuEntries;     //list of non-focal objects on the screen, switches between these objects
        /// <summary>
        /// Start at position 0 in zomMenuEntries.
        /// </summary>
        protected int currentSelectionIndex;            //used when switching selected MenuEntries
        /// <summary>
        /// Used by SortEntries to order entries by MenuOrderIndex.
        /// </summary>
        protected MenuEntrySorter sorter;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZomMenuScreen()
        {
            //everything must be initialized right away to prevent null pointer exceptions

            isInputEnabled = false;

            menuInputs = new List<MenuInput>();
            zomMenuEntries = new List<ZomMenuEntry>();

            sorter = new MenuEntrySorter();
            // Created here but only placed in the container by LoadContent.
            inputPanel = new MenuInputPanel(new Vector2(600, 60));
        }

        /// <summary>
        /// Sorts the Menu Entries by their index. used when entries are added or tabs are switched
        /// </summary>
        protected void SortEntries()
        {
            // After sorting, list position matches navigation order, so currentSelectionIndex (a
            // position) now points at whichever entry sorted into that slot. List.Sort is not
            // stable, so entries with equal MenuOrderIndex may swap places.
            zomMenuEntries.Sort(sorter);
        }

        protected class MenuEntrySorter : IComparer<ZomMenuEntry>
        {
            public int Compare(ZomMenuEntry x, ZomMenuEntry y)
            {
                // Ascending order: binding entries numbered from 0 come before entries numbered
                // 998 and 999.
                return x.MenuOrderIndex.CompareTo(y.MenuOrderIndex);
            }
        }

        /// <summary>
        /// public method in the ZomMenuScreen class that handles HUDElement allocation
        /// </summary>
        /// <param name="element">The HUDElement that will be added to the menu</param>
        /// <param name="constraints">The constraint object that has the alignment data</param>
        protected void AddElement(HUDElement element, Object constraints)
        {
            // container is only assigned in LoadContent, so subclasses must call this after
            // base.LoadContent().
            container.AddElement(element, constraints);
        }

        /// <summary>
        /// loads the textures that are associated with the content of the menu.
        /// </summary>
        public override void LoadContent()
        {
            //create a new AlignmentLayoutManager which takes the RenderManager's viewport as its default viewport

            AbstractLayoutManager layoutManager = new AlignmentLayoutManager(Core.Singleton<RenderManager>.Instance.GraphicsDevice.Viewport);

            // Both branches center a smaller rectangle inside 1280x720. With the safe area on,
            // 1024x576 is 80% per side, offset (1280-1024)/2 = 128 and (720-576)/2 = 72; otherwise
            // 1152x648 is 90%, offset 64 and 36.
            if (ScreenManager.USE_XBOX_SAFE_AREA)
            {
                Rectangle viewportSize = new Rectangle(0, 0, 1280, 720);       //the full screen

                Rectangle activeSquare = new Rectangle(0, 0, 1024, 576);        //the size of the real scene

                activeSquare.X = 128;
                activeSquare.Y = 72;

                //create new AlignmentLayoutManager which takes the newly created rectangle, and an inner rectangle representing the safe area

                layoutManager = new AlignmentLayoutManager(viewportSize, activeSquare);
            }
            else
            {
                Rectangle viewportSize = new Rectangle(0, 0, 1280, 720);        //the full screen

                Rectangle activeSquare = new Rectangle(0, 0, 1152, 648);        //the size of the real scene

                activeSquare.X = 64;
                activeSquare.Y = 36;

                //create new AlignmentLayoutManager which takes the newly created rectangle, and an inner rectangle representing the safe area

                layoutManager = new AlignmentLayoutManager(viewportSize, activeSquare);
            }

            //new HUD container with which the new AlignmentLayoutManager becomes associated

            container = new HUDContainer(new Vector2(Core.Singleton<RenderManager>.Instance.GraphicsDevice.Viewport.Bounds.X, Core.Singleton<RenderManager>.Instance.GraphicsDevice.Viewport.Bounds.Y), layoutManager);

            //allot the MenuInputPanel to the container

            AlignmentConstraints inputAlignment = new AlignmentConstraints();
            // The input panel is anchored bottom-center, with a vertical margin of 0.1.
            inputAlignment.AlignmentType = Alignment.BottomCenter;
            inputAlignment.VerticalMargin = 0.1f;
            AddElement(inputPanel, inputAlignment);

            //call base.LoadContent

            base.LoadContent();
        }

        /// <summary>
        /// Sets menu Inputs which will be displayed in the menu panel.
        /// Enables the panel to be visible and recieve input
        /// </summary>
        public void EnableInput(MenuInput left, MenuInput center, MenuInput right)
        {
            //set boolean value to true

            isInputEnabled = true;

            //clear MenuInputs

            menuInputs.Clear();

            //set MenuInputs

            menuInputs.Add(left);
            // The order is left, center, right, and the list is cleared first, so repeated calls
            // replace the inputs. Slot 0 is the one a mouse click on an entry fires. Null slots
            // are allowed and are skipped in HandleInput.
            menuInputs.Add(center);
            menuInputs.Add(right);

            //set the MenuInputs by giving the MenuInputPanel the third-party objects left, right, center
            //the MenuInputs that this class contains are the same as these

            inputPanel.SetInputs(menuInputs[0], menuInputs[1], menuInputs[2]);
        }

        /// <summary>
        /// A single input goes in the left slot, the one a mouse click on an entry fires.
        /// </summary>
        public void EnableInput(MenuInput input)
        {
            EnableInput(input, null, null);
        }

        /// <summary>
        /// Disables visibility and Input for the menu inputPanel
        /// </summary>
        protected void DisableInput()
        {
            // While false, HandleInput ignores everything, including navigation and the mouse.
            isInputEnabled = false;

            inputPanel.DisableInputs();
        }

        /// <summary>
        /// 
        /// Responds to user input, changing the selected entry and accepting or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Nothing is processed until EnableInput has been called.
            if (isInputEnabled)
            {
                //for all MenuInputs in the MenuInput list that parallels the one in InputPanel
                //for all buttons within the previously mentioned MenuInputs (Buttons list)

                PlayerIndex playerIndex;

                foreach (MenuInput menuInput in menuInputs)
                {
                    if (menuInput != null)
                    {
                        // Every matching button or key fires OnButtonPress, with the index of the
                        // player who pressed it. Two bindings of the same input pressed in one
                        // frame fire it twice.
                        foreach (Buttons button in menuInput.Buttons)
                        {
                            //is this Button pressed?

                            if (input.IsButtonPress(button, ControllingPlayer, true, out playerIndex))
                            {
                                //call the action by chaining delegates

                                menuInput.OnButtonPress(playerIndex);
                            }
                        }

                        //for all keys within the previously mentioned MenuInputs (Keys list)

                        foreach (Keys key in menuInput.Keys)
                        {
                            //is this Key pressed?

                            if (input.IsKeyPress(key, ControllingPlayer, true, out playerIndex))
                            {
                                //call the action by chaining delegates

                                menuInput.OnButtonPress(playerIndex);
                            }
                        }
                    }
                }

                //cache the currentSelectionIndex

                int oldCurrentSelectionIndex = currentSelectionIndex;

                //react to user Input. use either IsMenuDown or IsMenuUp to switch the selection index (whichever comes first)

                if (input.IsMenuDown(ControllingPlayer))
                {
                    //make sure the index remains within bounds

                    if (currentSelectionIndex >= zomMenuEntries.Count - 1)
                    {
                        // Down wraps from the last entry to the first; with 3 entries, position 2
                        // becomes 0. Down is tested first, so it wins if up is pressed in the same
                        // frame.
                        currentSelectionIndex = 0;
                    }
                    else
                    {
                        currentSelectionIndex++;
                    }
                }
                else if (input.IsMenuUp(ControllingPlayer))
                {
                    //make sure the index remains within bounds

                    if (currentSelectionIndex > 0)
                    {
                        currentSelectionIndex--;
                    }
                    else
                    {
                        // Up wraps from the first entry to the last; on an empty list this sets
                        // -1, which the range checks elsewhere then ignore.
                        currentSelectionIndex = zomMenuEntries.Count - 1;
                    }
                }

                // clickedMouse only records that the cursor is over an entry; whether a button was
                // clicked is checked later.
                bool changedByMouse = false;
                bool hitEntryLeftSide = false;
                bool clickedMouse = false;

                for (int i = 0; i < zomMenuEntries.Count; i++)
                {
                    Rectangle entryArea = zomMenuEntries[i].layoutManager.ClientArea;
                    Rectangle targetSurface = Core.Singleton<RenderManager>.Instance.BackBufferRTRectangle;
                    // Converts window coordinates into back-buffer coordinates: with the target at
                    // X = 160 and a scale of 0.5, a mouse X of 660 becomes (660 - 160) / 0.5 =
                    // 1000, which can then be compared with layout areas.
                    Vector2 mousePos = new Vector2(input.CurrentMouseState.X - targetSurface.X, input.CurrentMouseState.Y - targetSurface.Y);
                    mousePos /= Core.Singleton<RenderManager>.Instance.ScaleVector;

                    // The first entry in list order that contains the cursor wins; the loop stops
                    // there.
                    if (entryArea.Contains((int)mousePos.X, (int)mousePos.Y))
                    {
                        clickedMouse = true;
                        // The left half of the entry counts as left: for X = 100 and Width = 200,
                        // any mousePos.X below 200 hits the left side.
                        hitEntryLeftSide = mousePos.X < entryArea.X + (entryArea.Width / 2);
                        // Selection follows the cursor only on frames when the mouse moved, so a
                        // still cursor resting on an entry does not pull the selection back after
                        // keyboard navigation.
                        if (InputManager.Instance.DidMouseMoveThisFrame())
                        {
                            currentSelectionIndex = i;
                            changedByMouse = true;
                        }
                        break;
                    }
                }

                //if a player toggles a multi-selection option, we can select it using left or right

                PlayerIndex outIndex;

                // Acts on the selection as already updated this frame by keys or hover.
                if (input.IsMenuLeft(ControllingPlayer, true, out outIndex))
                {
                    EntryLeft(outIndex);
                }
                else if (input.IsMenuRight(ControllingPlayer, true, out outIndex))
                {
                    EntryRight(outIndex);
                }

                //if the index changed from the cached copy, then the user has successfully changed the current Selection

                if (oldCurrentSelectionIndex != currentSelectionIndex)
                {
                    // At most one sound per frame. If a wrap lands on the same position, as with a
                    // single entry, no sound plays.
                    OnSelectionChanged(changedByMouse);
                }

                //if the mouse was clicked and the player has successfully registered an input desired as button 0, then the chosen entry is activated

                if (input.IsNewLeftMouseClick() || input.IsNewRightMouseClick())
                {
                    // Fires slot 0 (the left input from EnableInput) as player one. This acts on
                    // currentSelectionIndex, which moved to the hovered entry only if the mouse
                    // moved this frame.
                    if (clickedMouse && menuInputs.Count > 0)
                    {
                        // HACK assume click is left mouse button 0
                        if (menuInputs[0] != null)
                            menuInputs[0].OnButtonPress(PlayerIndex.One);
                        // A left click on the left half steps the entry left, and on the right
                        // half steps it right; a right click always steps left.
                        if(input.IsNewLeftMouseClick())
                        {
                            if (hitEntryLeftSide)
                            {
                                EntryLeft(PlayerIndex.One);
                            }
                            else
                            {
                                EntryRight(PlayerIndex.One);
                            }
                        }
                        else if (input.IsNewRightMouseClick())
                        {
                            EntryLeft(PlayerIndex.One);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Responds to a changed selected MenuEntry by playing a sound
        /// </summary>
        protected virtual void OnSelectionChanged(bool changedByMouse)
        {
            // Overrides receive whether the mouse caused the change.
            AudioManager.Instance.PlayCue("menu_nav");
        }

        /// <summary>
        /// If a selection has been made within the confines of the menu, this propagates the activation of the menu item.
        /// </summary>
        protected void EntrySelected(PlayerIndex playerIndex)
        {
            //if the selected entry is within the confines of this list of MenuEntries, then it has in fact been selected

            if (currentSelectionIndex >= 0 && currentSelectionIndex < zomMenuEntries.Count)
            {
                // The range check drops calls while nothing valid is selected, for example at -1
                // on an empty list.
                zomMenuEntries[currentSelectionIndex].OnSelected(playerIndex);
            }
        }

        /// <summary>
        /// Called when the user has invoked the global GoPrevious input (left or previous music track)
        /// </summary>
        /// <param name="playerIndex">The player that has invoked the command.</param>
        protected void EntryLeft(PlayerIndex playerIndex)
        {
            //if the selection is within bounds of this list of MenuEntries, then it's gonna be cool

            if (currentSelectionIndex >= 0 && currentSelectionIndex < zomMenuEntries.Count)
            {
                zomMenuEntries[currentSelectionIndex].OnEntryLeft(playerIndex);
            }
        }

        /// <summary>
        /// Called when the user has invoked the global GoNext input (right or next music track)
        /// </summary>
        /// <param name="playerIndex">The player that has invoked the command.</param>
        protected void EntryRight(PlayerIndex playerIndex)
        {
            if (currentSelectionIndex >= 0 && currentSelectionIndex < zomMenuEntries.Count)
            {
                zomMenuEntries[currentSelectionIndex].OnEntryRight(playerIndex);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Only defers to the base transition logic.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Everything the container draws, and anything drawn by base.Draw, shares this single
            // Begin/End pair.
            ScreenManager.SpriteBatch.Begin();

            container.Draw(gameTime, ScreenManager.SpriteBatch);

            base.Draw(gameTime);

            ScreenManager.SpriteBatch.End();
        }
    }
}
