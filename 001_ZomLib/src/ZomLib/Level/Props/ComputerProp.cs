/*
 * Creates a computer prop with a square 2-unit physics body, drawn at 3 units. When the player
 * uses it, it opens a message box with its message, where button placeholders are replaced by
 * button names. A default line is shown when no message is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;

using Core;
using ZomDataTypes;

using GameStateManagement;
using ZomLib;

namespace ZomLib.Level.Props
{
	public class ComputerProp : Prop
	{
		private static float PHYSICS_SIZE = 2.0f;
		private static float RENDER_SIZE = 3.0f;

		public ComputerMessage Message { get; set; }

		public ComputerProp( Vector2 position )
			: base( FixtureFactory.CreateRectangle( Singleton<SceneManager>.Instance.CurrentScene.World, PHYSICS_SIZE, PHYSICS_SIZE, 1, position ) )
		{
			renderDimensions = new Vector2( RENDER_SIZE );
			spriteSheetIndexName = "computer";
			Name = "Use Computer";
		}

		public override void Activate( Player player )
		{
			if( Message != null )
			{
				// Placeholders are substituted at use time, not when the message is assigned.
				string msg = TextUtil.SubstituteButtonNames(Message.MessageString);
				ScreenManager.Instance.AddScreen( new MessageBoxScreen( msg ) );
			}
			else
			{
				ScreenManager.Instance.AddScreen( new MessageBoxScreen( "There doesn't seem to be anything here..." ) );
			}
		}
	}
}
