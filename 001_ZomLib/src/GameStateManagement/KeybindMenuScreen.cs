/*
 * Key-binding menu that shows one KeybindMenuEntry per InputAction value, split into two columns,
 * plus "Reset to Defaults" and "Back" entries. Selecting a binding entry pushes a
 * BindKeyPromptScreen for that action. When the prompt is accepted, all entry texts are refreshed,
 * the change is recorded, and this menu skips its next HandleInput call. Leaving through the Back
 * entry or the B, Back or Escape inputs saves settings through SaveManager, but only if something
 * changed, and then exits with the back sound.
 */
using System.Collections.Generic;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZomLib.HUD;
using ZomLib.Input;
using ZomLib.Screens;

namespace GameStateManagement
{
    public class KeybindMenuScreen : ZomMenuScreen
    {
        /// <summary>
        /// Spacing between the bottom entries; the smaller value spaces the rows of bindings.
        /// </summary>
        protected static float VERT_PADDING = 22;
        protected static float VERT_PADDING_SMALL = 10;

        protected HUDStackContainer entryContainer;
        protected HUDStackContainer bindingsContainer;
        protected HUDStackContainer bindingsContainerLeft;
        protected HUDStackContainer bindingsContainerRight;

        protected List<ZomMenuEntry> bindingEntries;
        protected ZomMenuEntry resetDefaultsEntry;
        protected ZomMenuEntry backEntry;

        /// <summary>
        /// Set by a reset or an accepted prompt, and cleared once BackSelected has saved.
        /// </summary>
        protected bool settingsChanged;

        protected Core.Input.AbstractWindowsHook windowHook;

        /// <summary>
        /// When set, the next HandleInput call is dropped, so input from the frame the prompt
        /// finished does not also reach this menu.
        /// </summary>
        protected bool justReceivedBinding;

        public KeybindMenuScreen()
        {
        }

        public override void LoadContent()
        {
            // Must come first, because it creates the container that AddElement uses.
            base.LoadContent();

            List<Buttons> selectButtons = new List<Buttons>() { Buttons.A, Buttons.Start };
            List<Keys> selectKeys = new List<Keys>();
            selectKeys.Add(Keys.Space);
            selectKeys.Add(Keys.Enter);
            MenuInput selectEntryInput = new MenuInput(selectButtons, selectKeys, "Select", EntrySelected);

            List<Buttons> backButtons = new List<Buttons>() { Buttons.B, Buttons.Back };
            List<Keys> backKeys = new List<Keys>();
            backKeys.Add(Keys.Escape);
            MenuInput backInput = new MenuInput(backButtons, backKeys, "Back", BackSelected);

            // The center slot is left empty. Select sits in slot 0, so a mouse click on an entry
            // selects it.
            EnableInput(selectEntryInput, null, backInput);

            // The panel is hidden, but input stays enabled, so the select and back inputs still
            // work.
            inputPanel.Visible = false;

            // Order indices 998 and 999 sort these two entries after every binding entry, as long
            // as there are fewer than 998 actions.
            resetDefaultsEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Reset to Defaults", 998, this);
            resetDefaultsEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(ResetDefaultsMenuEntrySelected);
            backEntry = HUDUtil.CreateZomMenuEntry(ScreenManager.FontNormal, "Back", 999, this);
            backEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(BackMenuEntrySelected);

            zomMenuEntries.Add(resetDefaultsEntry);
            zomMenuEntries.Add(backEntry);

            CreateBindingsEntries();

            bindingsContainer = new HUDStackContainer(new Vector2(800, 600), false);            
            // The left column gets the larger half: 7 actions give halfPoint = 4, so 4 entries go
            // left and 3 go right.
            int halfPoint = (int)System.Math.Ceiling(bindingEntries.Count / 2f);
            bindingsContainerLeft = new HUDStackContainer(new Vector2(400, 600), true);
            for (int i = 0; i < halfPoint; i++)
            {
                bindingsContainerLeft.AddElement(bindingEntries[i], 
                    new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING_SMALL });
            }
            bindingsContainerRight = new HUDStackContainer(new Vector2(400, 600), true);
            for (int i = halfPoint; i < bindingEntries.Count; i++)
            {
                bindingsContainerRight.AddElement(bindingEntries[i],
                    new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING_SMALL });
            }

            bindingsContainer.AddElement(bindingsContainerLeft, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            bindingsContainer.AddElement(bindingsContainerRight, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            AddElement(bindingsContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter });

            entryContainer = new HUDStackContainer(new Vector2(800, 100), true);
            // The entry row has no margin when the safe area is in use, and 0.1 otherwise.
            AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0 : 0.1f });

            AddEntry(resetDefaultsEntry);
            AddEntry(backEntry);

            // Sorting after every entry has been added makes up/down navigation follow the
            // bindings in enum order, then Reset, then Back.
            SortEntries();
            entryContainer.StretchToFitContents();

            // Runs after StretchToFitContents, so the layout uses the stretched size.
            container.Layout();

            UpdateMenuText();
        }

        protected void CreateBindingsEntries()
        {
            bindingEntries = new List<ZomMenuEntry>();
            int index = 0;
            foreach (InputAction action in System.Enum.GetValues(typeof(InputAction)))
            {
                // Order indices count up from 0 in the order Enum.GetValues returns the actions.
                // Each entry goes into bindingEntries for layout and text, and into zomMenuEntries
                // for navigation.
                KeybindMenuEntry entry = HUDUtil.CreateKeybindEntry(ScreenManager.FontSmall, index++, action, this);
                entry.DropShadowOffset = new Vector2(4f);
                entry.Selected += new System.EventHandler<PlayerIndexEventArgs>(KeybindEntrySelected);
                bindingEntries.Add(entry);
                zomMenuEntries.Add(entry);
            }
        }

        protected void UpdateMenuText()
        {
            // The cast holds because CreateBindingsEntries only stores KeybindMenuEntry objects
            // here.
            foreach (KeybindMenuEntry entry in bindingEntries)
            {
                entry.UpdateText();
            }
        }

        private void UpdateChanges()
        {
            UpdateMenuText();
            settingsChanged = true;
        }

        protected void ResetDefaultsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The bindings are reset first, so the refreshed texts show the defaults.
            InputManager.Instance.ResetBindings();
            UpdateChanges();
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void KeybindEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This handler is only attached to keybind entries, so the sender is always one of
            // them.
            KeybindMenuEntry entry = (KeybindMenuEntry)sender;
            BindKeyPromptScreen prompt = new BindKeyPromptScreen(entry.Action);
            prompt.Accepted += new System.EventHandler<PlayerIndexEventArgs>(prompt_Accepted);
            // The prompt is pushed on top of this menu. Only acceptance is handled; other outcomes
            // leave the texts and settingsChanged as they are.
            this.ScreenManager.AddScreen(prompt);
        }

        void prompt_Accepted(object sender, PlayerIndexEventArgs e)
        {
            justReceivedBinding = true;
            UpdateChanges();
        }

        public override void HandleInput(InputState input)
        {
            if (justReceivedBinding)
            {
                justReceivedBinding = false;
                return;
            }

            base.HandleInput(input);
        }

        protected void AddEntry(ZomMenuEntry entry)
        {
            // Unlike the binding rows, these entries may sit outside the safe area.
            entryContainer.AddElement(entry, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true });
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // Saves once per batch of changes, however many bindings were edited.
            if (settingsChanged)
            {
                settingsChanged = false;
                Core.Singleton<ZomLib.SaveManager>.Instance.SaveSettings();
            }

            // Plays the back sound and then fades out or is removed.
            ExitScreen();
        }
    }
}
