/*
 * Shows a modal pop-up with a centred, word-wrapped message in a white bordered box that has a
 * drop shadow. LoadContent builds the box, fills it through SetData, binds the accept keys and
 * hides the game HUD. Accepting or cancelling first raises the matching event for subscribers,
 * then Exit closes the screen and brings the HUD back. Draw dims the screens underneath in step
 * with the transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ZomLib.Screens;

namespace GameStateManagement
{
	public class MessageBoxScreen : ZomMenuScreen
	{
		protected string message;
		protected HUDText text;
		protected HUDContainer textContainer;

		public event EventHandler<PlayerIndexEventArgs> Accepted;
		public event EventHandler<PlayerIndexEventArgs> Cancelled;

		public MessageBoxScreen(string message)
			: this(message, true)
		{
		}

		/// <summary>
		/// The message is only stored here; the HUD elements that show it exist only after
		/// LoadContent.
		/// </summary>
		public MessageBoxScreen(string message, bool includeUsageText)
		{
			this.message = message;

			IsPopup = true;
		}

		/// <summary>
		/// Needs text and textContainer, so it only works after LoadContent. The message is wrapped
		/// to 684 pixels in the 18-point HUD font, and the box grows 20 pixels wider and 50 taller
		/// than the measured text.
		/// </summary>
		protected void SetData( string message )
		{
			string formattedMessage = ZomLib.TextUtil.FitStringToWidth(ScreenManager.Instance.HudManager.HudFont18, message, 684 );

			text.ClearString();
			text.Append( formattedMessage );
			text.SetSize( text.MeasureString() );

			textContainer.SetSize( text.GetSize() + new Vector2( 20, 50 ) );
		}

		public override void LoadContent()
		{
			base.LoadContent();

			textContainer = new HUDContainer( new Vector2( 300, 100 ) );
			textContainer.BackgroundColor = Color.White;
			textContainer.Tint = Color.Black;
			textContainer.HasBorder = true;
			textContainer.BorderThickness = 3;
			textContainer.HasDropShadow = true;
			textContainer.DropShadowColor = Color.Black;
			textContainer.DropShadowOffset = new Vector2(6);

			text = ZomLib.HUD.HUDUtil.CreateText( ScreenManager.Instance.HudManager.HudFont18, 1 );
			text.TextAlignment = HUDText.TextAlignmentEnum.Center;
			text.Tint = Color.Black;
			text.TextDropShadowColor = Color.DarkGray;

			textContainer.AddElement( text, new AlignmentConstraints() { AlignmentType = Alignment.Center } );

			AddElement( textContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center } );

			SetData( message );

			// The gamepad A button, Space and Enter all accept; no cancel input is bound here.
			List<Buttons> buttons = new List<Buttons> { Buttons.A };
			List<Keys> keys = new List<Keys>();
			keys.Add( Keys.Space );
			keys.Add( Keys.Enter );

			EnableInput( null, new MenuInput( buttons, keys, "Accept", OnAccept ), null );
			container.Layout();

			// The HUD stays hidden until Exit turns it back on.
			ScreenManager.HudManager.ShowHUD = false;
		}


		public void OnAccept( PlayerIndex index )
		{
			// Subscribers are notified before the screen begins to close.
			if( Accepted != null )
				Accepted( this, new PlayerIndexEventArgs( index ) );

			Exit();
		}

		protected void Exit()
		{
			// Input is shut off first, so a second accept cannot fire while the screen transitions
			// out.
			DisableInput();
			inputPanel.Visible = false;

			ScreenManager.HudManager.ShowHUD = true;
			ExitScreen();
		}


		public void OnCancel( PlayerIndex index )
		{
			if( Cancelled != null )
				Cancelled( this, new PlayerIndexEventArgs( index ) );

			Exit();
		}

		public override void Draw( GameTime gameTime )
		{
			// Darken down any other screens that were drawn beneath the popup.
			float alpha = 0.5f;
			// The dimming follows the transition: when fully shown, TransitionAlpha 1 gives 0.5
			// darkness; halfway through a transition it gives 0.25.
			float fade = MathHelper.Lerp( 0, alpha, TransitionAlpha );
			ScreenManager.FadeBackBufferToBlack( fade, ScreenManager.SpriteBatch );

			base.Draw( gameTime );
		}
	}
}
