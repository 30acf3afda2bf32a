/*
 * Defines a selectable text menu entry that keeps a fading selection value, draws its text with a
 * drop shadow in a colour reflecting selected and disabled states, and reports its measured size
 * for layout. Update and Draw receive the owning MenuScreen and whether this entry is the current
 * selection. Button input reaches the entry through the protected internal On methods, which raise
 * the A, X, Y, left and right events to any subscribers. Subclasses override Draw, GetHeight and
 * GetWidth to change appearance and size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZomLib.Audio;
using Core;

namespace GameStateManagement
{
    /// <summary>
    /// Helper for adding and drawing menu entries.
    /// </summary>
    /// <remarks>
    /// This class exists to encapsulate the logic of navigating and rendering the entries in a MenuScreen.
    /// 
    /// To adapt this to your own games, you could just inline all the relevant logic into your MenuScreen
    /// subclass, or create a more versatile menu entry class that scales and fades individual entries,
    /// displays images alongside the text, or doesn't even display any text at all in favor of just showing
    /// textures.
    /// </remarks>
    public class MenuEntry
    {
        /// <summary>
        /// Backing field for Text; subclasses read it directly when drawing.
        /// </summary>
        protected string text;
        protected float selectionFade; // Entries transition out of the selection effect when they are deselected.
        /// <summary>
        /// Marks the left edge and vertical centre of the text, because Draw puts the origin at
        /// half the line spacing.
        /// </summary>
        protected Vector2 position;

		/// <summary>
		/// Gets or sets whether this MenuEntry should take button presses only when it is newly selected.
		/// </summary>
		/// <remarks>
		/// If this property is false, the MenuEntry will accept any new button presses received while selected.
		/// If this property is true, the MenuEntry will only accept button presses if it was not selected on the previous frame.
		/// </remarks>
		public bool AcceptNewButtonPressesOnly { get; set; }

        /// <summary>
        /// Gets or sets the size of the text on this entry.
        /// </summary>
        public TextSizeEnum TextSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

		/// <summary>
		/// Gets or sets whether or not this MenuEntry can be selected.
		/// </summary>
		/// <remarks>
		/// For UI display, this property should usually be used in combination with the <see cref="Disabled"/> property.
		/// </remarks>
		public bool Selectable
		{
			// A disabled entry is never selectable, whatever the stored flag says.
			get { return selectable && !Disabled; }
			set { selectable = value; }
		}
		protected bool selectable = true;

		/// <summary>
		/// Gets or sets whether or not this MenuEntry should be disabled.
		/// </summary>
		public bool Disabled
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> SelectedWithA;
		public event EventHandler<PlayerIndexEventArgs> SelectedWithX;
		public event EventHandler<PlayerIndexEventArgs> SelectedWithY;

		/// <summary>
		/// Event raised when the menu entry is moved into the right special case.
		/// This is used for special cases like a slider.
		/// </summary>
		public event EventHandler<PlayerIndexEventArgs> EntryRight;

		/// <summary>
		/// Event raised when the menu entry is moved into the left special case.
		/// This is used for special cases like a slider.
		/// </summary>
		public event EventHandler<PlayerIndexEventArgs> EntryLeft;

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
            // New entries default to the Large48 size and to accepting presses only when newly
            // selected.
            this.TextSize = TextSizeEnum.Large48;
			AcceptNewButtonPressesOnly = true;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 units per second a full fade takes a quarter second; at 60 frames per second
            // each frame moves selectionFade by about 0.067, reaching 1 after 15 frames, and the
            // value stays within 0 to 1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in orange-red, otherwise white.
            Color color = isSelected ? Color.OrangeRed : Color.White;
            // Disabled overrides the selected colour, so a disabled entry stays dark grey even
            // when highlighted.
            color = Disabled ? Color.DarkGray : color;

            // Scale is fixed at 1, so the entry's size comes from the font alone.
            float scale = 1f;

            // Modify the alpha to fade text out during transitions.
            color *= screen.TransitionAlpha;

            // The shadow fades with the screen as well, so it never outlasts the text during a
            // transition.
            Color dropShadowColor = Color.Black * screen.TransitionAlpha;

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
			SpriteFont font = GetFont(screenManager);
			// An origin at half the line height centres the text vertically on Position.Y, while X
			// stays the left edge.
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            // The shadow is drawn first, 3 pixels right and down, so the main text lands on top of
            // it.
            spriteBatch.DrawString(font, text, position+new Vector2(3), dropShadowColor,
                                   0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, scale, SpriteEffects.None, 0);
        }

		/// <summary>
		/// An enum specifying what size a menu entry should be.
		/// </summary>
        public enum TextSizeEnum
        {
            Small24,
            Medium36,
            Large48,
            VeryLarge72,
            Huge96
        }
		/// <summary>
		/// Gets the SpriteFont given the currently selected text size from the ScreenManager.
		/// </summary>
		public SpriteFont GetFont(ScreenManager screenManager)
		{
			// Every size returns FontNormal, so TextSize does not change the font, height or width
			// chosen here.
			switch (TextSize)
			{
				case TextSizeEnum.Small24:
					return screenManager.FontNormal;
				case TextSizeEnum.Medium36:
					return screenManager.FontNormal;
				case TextSizeEnum.Large48:
					return screenManager.FontNormal;
				case TextSizeEnum.VeryLarge72:
					return screenManager.FontNormal;
				case TextSizeEnum.Huge96:
				default:
					return screenManager.FontNormal;
			}
		}

		/// <summary>
		/// Returns the height of the MenuEntry.
		/// </summary>
		/// <param name="screen">The MenuScreen that the MenuEntry is in</param>
		public virtual int GetHeight(MenuScreen screen)
		{
			// Measures the whole Text, so multi-line text reports its full height.
			return (int)(GetFont(screen.ScreenManager).MeasureString(Text).Y);
		}

		/// <summary>
		/// Returns the width of the MenuEntry.
		/// </summary>
		public virtual int GetWidth(MenuScreen screen)
		{
			// The measured width is truncated to whole pixels.
			return (int)GetFont(screen.ScreenManager).MeasureString(Text).X;
		}

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntryWithA(PlayerIndex playerIndex)
        {
            // Nothing happens without subscribers; being protected internal and virtual, this can
            // be triggered from within the assembly and overridden by subclasses.
            if (SelectedWithA != null)
                SelectedWithA(this, new PlayerIndexEventArgs(playerIndex));
        }
		/// <summary>
		/// Method for raising the Selected event.
		/// </summary>
		protected internal virtual void OnSelectEntryWithX(PlayerIndex playerIndex)
		{
			if (SelectedWithX != null)
				SelectedWithX(this, new PlayerIndexEventArgs(playerIndex));
		}
		/// <summary>
		/// Method for raising the Selected event.
		/// </summary>
		protected internal virtual void OnSelectEntryWithY(PlayerIndex playerIndex)
		{
			if (SelectedWithY != null)
				SelectedWithY(this, new PlayerIndexEventArgs(playerIndex));
		}


		/// <summary>
		/// Method for raising the EntryRight event.
		/// </summary>
		protected internal virtual void OnEntryRight(PlayerIndex playerIndex)
		{
			// With no handler attached this does nothing, so plain entries ignore left and right
			// input.
			if (EntryRight != null)
				EntryRight(this, new PlayerIndexEventArgs(playerIndex));
		}

		/// <summary>
		/// Method for raising the EntryLeft event.
		/// </summary>
		protected internal virtual void OnEntryLeft(PlayerIndex playerIndex)
		{
			if (EntryLeft != null)
				EntryLeft(this, new PlayerIndexEventArgs(playerIndex));
		}
    }
}
