/*
 * A popup menu that lists every tweakable value from TweakMan as a "Name: value" entry in a
 * left-aligned column near the top. Right or left on an entry goes through the base class to the
 * entry. This screen handles that entry's EntryRight and EntryLeft events by raising or lowering
 * the value through TweakMan and rewriting the label. The tweaker toggle input closes the screen.
 */
using System;
using Tweaker;
using ZomLib;
using Core;

namespace GameStateManagement
{
    class TweakerScreen : MenuScreen
    {
        public TweakerScreen()
            : base("Tweaker")
        {
            StealsFocus = false;
            IsPopup = true;
            foreach (Tweakable t in TweakMan.Instance.Tweakables)
            {
                // Labels are built once here and rebuilt only by the right and left handlers.
                TweakerMenuEntry entry = new TweakerMenuEntry(t.Name + ": " + t.GetValue(), t);
                entry.EntryRight += OnEntryRight;
                entry.EntryLeft += OnEntryLeft;
                MenuEntries.Add(entry);
            }
            // Keeps at least one entry in the list when TweakMan has no tweakables.
            if (MenuEntries.Count == 0)
            {
                MenuEntries.Add(new MenuEntry("No tweakables found"));
            }
        }

        private void OnEntryRight(object sender, PlayerIndexEventArgs e)
        {
            // The sender is the entry that raised the event; the cast holds because these handlers
            // are attached only to TweakerMenuEntry objects in the constructor.
            TweakerMenuEntry entry = (TweakerMenuEntry)sender;
            TweakMan.Instance.Increment(entry.Tweakable);
            // The label is rebuilt after the change so it shows the updated value.
            entry.Text = entry.Tweakable.Name + ": " + entry.Tweakable.GetValue();
        }

        private void OnEntryLeft(object sender, PlayerIndexEventArgs e)
        {
            TweakerMenuEntry entry = (TweakerMenuEntry)sender;
            TweakMan.Instance.Decrement(entry.Tweakable);
            entry.Text = entry.Tweakable.Name + ": " + entry.Tweakable.GetValue();
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // The same toggle that opens the tweaker also closes it, and ControllingPlayer must
            // have a value here; input still goes on to the base menu afterwards.
            if (input.IsTweakerMenu(ControllingPlayer))
                OnCancel(ControllingPlayer.Value);
            base.HandleInput(input);
        }

        protected override void UpdateMenuEntryLocations()
        {
            UpdateMenuEntryLocations(100); //move the menu up
        }

        protected override void UpdateMenuEntryLocations(float startingHeight)
        {
            // Like the base layout, except that entries sit at X 20 instead of centered, with no
            // padding between them.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Microsoft.Xna.Framework.Vector2 position = new Microsoft.Xna.Framework.Vector2(0f, startingHeight);

            // update each menu entry's location in turn
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                position.X = 20;
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
