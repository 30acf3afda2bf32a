/*
 * Base for screens that show a vertical list of MenuEntry items under a title. HandleInput moves
 * the selected index up or down past entries that are not selectable. It then sends at most one of
 * select A, X, Y, right, left or cancel to virtual hooks, which forward to the selected entry.
 * Update keeps the selection on a selectable entry and updates every entry. Draw recomputes entry
 * positions, which slide with TransitionPosition, then draws the entries and a shadowed title in
 * one SpriteBatch pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomLib;

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract public class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Entries are drawn and navigated in list order; subclasses add them through MenuEntries.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected IList<MenuEntry> MenuEntries { get { return menuEntries; } }
        /// <summary>
        /// Index into menuEntries of the highlighted entry; Update moves it to the first selectable
        /// entry when it rests on one that is not selectable.
        /// </summary>
        protected int selectedEntry = 0;
        protected string menuTitle;
        /// <summary>
        /// Extra space above and below each entry; the vertical step between entries adds twice
        /// this value.
        /// </summary>
        protected int menuEntryPadding = 0;


        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Half a second each way for the slide and fade driven by TransitionPosition and
            // TransitionAlpha.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            // Subclasses can override HandleButtonInput to change button handling while
            // HandleInput stays the entry point.
            HandleButtonInput(input);
        }

        protected virtual void HandleButtonInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                bool foundSelectableEntry = !menuEntries.Any(e => e.Selectable);
                // Steps back one entry at a time, wrapping from index 0 to the last entry, until a
                // selectable one is found; from index 0 in a four-entry list whose entry 3 is not
                // selectable, it goes to 3 and then stops at 2.
                while (!foundSelectableEntry)
                {
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;
                    foundSelectableEntry = menuEntries[selectedEntry].Selectable;
                }
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                bool foundSelectableEntry = !menuEntries.Any(e => e.Selectable);
                // The same search forward, wrapping from the last entry back to 0.
                while (!foundSelectableEntry)
                {
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                    foundSelectableEntry = menuEntries[selectedEntry].Selectable;
                }
            }

            PlayerIndex playerIndex;
            // Read after navigation, so the flag comes from the entry that is selected now; it is
            // passed only to the right and left checks.
            bool acceptNewButtonPressesOnly = menuEntries[selectedEntry].AcceptNewButtonPressesOnly;
            // The else-if chain allows one action per call, in the order A, X, Y, right, left,
            // cancel; when A and cancel are both pressed, only A is handled.
            if (input.IsMenuSelectWithA(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithA(selectedEntry, playerIndex);
            }
            else if (input.IsMenuSelectWithX(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithX(selectedEntry, playerIndex);
            }
            else if (input.IsMenuSelectWithY(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithY(selectedEntry, playerIndex);
            }
            else if (input.IsMenuRight(ControllingPlayer, acceptNewButtonPressesOnly, out playerIndex))
            {
                OnEntryRight(selectedEntry, playerIndex);
            }
            else if (input.IsMenuLeft(ControllingPlayer, acceptNewButtonPressesOnly, out playerIndex))
            {
                OnEntryLeft(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }

        }

        /// <summary>
        /// Each hook forwards to the entry at entryIndex; subclasses override them to act on a
        /// selection at screen level.
        /// </summary>
        protected virtual void OnSelectEntryWithA(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithA(playerIndex);
        }
        protected virtual void OnSelectEntryWithX(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithX(playerIndex);
        }
        protected virtual void OnSelectEntryWithY(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithY(playerIndex);
        }
        protected virtual void OnEntryRight(int entryIndex, PlayerIndex playerIndex)
        {
            //override for menu items which have left/right selections
            menuEntries[entryIndex].OnEntryRight(playerIndex);
        }
        protected virtual void OnEntryLeft(int entryIndex, PlayerIndex playerIndex)
        {
            //override for menu items which have left/right selections
            menuEntries[entryIndex].OnEntryLeft(playerIndex);
        }

        /// <summary>
        /// When the user cancels the menu, exit the screen.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }
        /// <summary>
        /// Event handler that cancels the menu.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Adapts OnCancel to the EventHandler<PlayerIndexEventArgs> signature so it can be
            // attached to events.
            OnCancel(e.PlayerIndex);
        }



        #endregion

        #region Update and Draw

        protected virtual void UpdateMenuEntryLocations()
        {
            // The default layout starts the first entry 265 units down.
            UpdateMenuEntryLocations(265);
        }

        /// <summary>
        /// Positions use a fixed width of 1280 in the coordinate space that Draw maps with
        /// RenderManager.Instance.ScaleMatrix, so every entry is centered on X 640.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations(float startingHeight){
            // Ah we love magic numbers
            float width = 1280;
            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // Squaring TransitionPosition keeps the shift small near rest and larger toward the
            // end: at 0.5 the offset is 0.25, which moves entries 64 units left while
            // transitioning on, or 128 units right in any other state.
            Vector2 position = new Vector2(0f, startingHeight);

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Each entry gets an X centered on its own width and a Y from the running total;
                // an entry 40 high with padding 5 pushes the next entry 50 units further down.
                MenuEntry menuEntry = menuEntries[i];

                // each entry is to be centered horizontally
                position.X = width / 2 - menuEntry.GetWidth(this) / 2;

                // Every state other than TransitionOn, transitioning off included, shifts right;
                // when TransitionPosition is 0 the offset is 0 and the entries sit centered.
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this) + (menuEntryPadding * 2);
            }
        }


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Guards the index range. If the selected entry is not selectable, the first
            // selectable entry in list order is chosen; if none is selectable, the index is left
            // as it is.
            if (selectedEntry >= 0 && selectedEntry < menuEntries.Count && !menuEntries[selectedEntry].Selectable)
            {
                for (int i = 0; i < menuEntries.Count; i++)
                {
                    if (menuEntries[i].Selectable)
                    {
                        selectedEntry = i;
                        break;
                    }
                }
            }
            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries are marked selected only while IsActive is true.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float width = 1280;

            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            UpdateMenuEntryLocations();

            // Make the entries transition alpha with the menu and not the full screen
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontNormal;
            // The same squared offset as the layout, used here to raise the title by up to 100
            // units during transitions.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Drawn with RenderManager.Instance.ScaleMatrix, so all positions in this pass are in
            // the layout's fixed coordinate space.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                              null, null, null, null,
                              RenderManager.Instance.ScaleMatrix);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // Draw the menu title, since this doesn't have a button I think it's safe to have it centered but that's a huge assumption.

            Vector2 titlePosition = new Vector2(width / 2, 130);
            // The origin is the center of the measured title, so titlePosition marks the middle of
            // the text and the 1.25 scale grows it about that point.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            // Multiplying by TransitionAlpha fades both title colors with the screen transition.
            Color titleColor = Color.White * TransitionAlpha;
            Color titleColor2 = Color.Black * TransitionAlpha;
            float titleScale = 1.25f;

            titlePosition.Y -= transitionOffset * 100;

            // The black copy, offset by 3 units, is drawn first so the white title lands on top of
            // it as a drop shadow.
            spriteBatch.DrawString(font, menuTitle, titlePosition + new Vector2(3), titleColor2,
                                   0, titleOrigin, titleScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor,
                                   0, titleOrigin, titleScale, SpriteEffects.None, 0);
            
            
            spriteBatch.End();

            DrawSelectionHighlight(spriteBatch);
        }

        protected void DrawSelectionHighlight(SpriteBatch spriteBatch)        
        {
        }

        #endregion
    }
}
