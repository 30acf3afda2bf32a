/*
 * Represents an item lying in the world as a physics pickup that shows the item's icon with a
 * coloured tag. Setting Item picks the tag colours. Respawn sizes the icon to the pickup's render
 * dimensions. Touching the pickup marks it as the player's nearest item, and it is picked up
 * automatically when PickupOnCollision is set. Consumables are used on pickup if possible, and
 * Draw tints other items to show magic affixes and the current selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;

namespace ZomLib.Items
{
	public class ItemPickup : AbstractPickup
	{
		private static readonly float WIDTH = 1.5f;
		private static readonly float HEIGHT = 1.5f;

		private static readonly float SMALL_WIDTH = 1.2f;
		private static readonly float SMALL_HEIGHT = 1.2f;

		private static readonly float DENSITY = 10f;


		protected Item item;
		public Item Item
		{
			get { return item; }
			set
			{
				// Colours are recomputed whenever the item changes, so the tag always matches the
				// current item.
				item = value;
				UpdateColors();
			}
		}

		public bool PickupOnCollision { get; set; }

		static Color DEFAULT_TEXT = Color.White;
		static Color DEFAULT_BG = Color.DarkGray;

		static Color HEALTH_BG = Color.PaleVioletRed;
		static Color AMMO_BG = Color.LightGreen;
		static Color MAGIC_BG = Color.LightSteelBlue;

		public Color TagTextColor { get; set; }
		public Color TagBackgroundColor { get; set; }

		/// <summary>
		/// The physics rectangle and the drawn size share the same dimensions, with density 10.
		/// </summary>
		public ItemPickup( Vector2 size )
			: base( FixtureFactory.CreateRectangle( Core.Singleton<SceneManager>.Instance.CurrentScene.World, size.X, size.Y, DENSITY ) )
		{
			renderDimensions = size;
		}

		/// <summary>
		/// Small pickups are 1.2 units square, normal ones 1.5.
		/// </summary>
		public ItemPickup( bool small ): this( ( small ) ? new Vector2( SMALL_WIDTH, SMALL_HEIGHT ) : new Vector2( WIDTH, HEIGHT ) )
		{
		}

		/// <summary>
		/// Text is always white. The background goes by priority: health potions, then ammo
		/// refills, then items with any affix, and dark gray otherwise.
		/// </summary>
		protected void UpdateColors()
		{
			TagTextColor = DEFAULT_TEXT;
			TagBackgroundColor = DEFAULT_BG;

			if( item is HealthPotion )
			{
				TagBackgroundColor = HEALTH_BG;
				return;
			}

			if( item is AmmoRefill )
			{
				TagBackgroundColor = AMMO_BG;
				return;
			}

			if( item.Affixes.Count > 0 )
			{
				TagBackgroundColor = MAGIC_BG;
				return;
			}
		}


		public override void Respawn( Vector2 position )
		{
			spriteSheet = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet;
			spriteSheetIndexName = this.Item.IconTextureName;

			Rectangle sourceRect = spriteSheet.SourceRectangle( spriteSheetIndexName );
			// The centre of the icon is the pivot, and the scale maps source pixels to world
			// units. For example, a 1.5-unit pickup with a 64-pixel icon gets a scale of about
			// 0.023.
			textureOrigin = new Vector2( sourceRect.Width / 2, sourceRect.Height / 2 );
			scale = new Vector2( renderDimensions.X / sourceRect.Width,
								renderDimensions.Y / sourceRect.Height );
			base.Respawn( position );
		}

		public override bool OnPlayerCollision( Player player )
		{
			player.NearestPickupItem = this;

			if( PickupOnCollision )
				Pickup( player );

			// Returning false in every case leaves the rest of the collision handling to the
			// caller.
			return false;
		}

		public override void Pickup( Player newOwner )
		{
			// A consumable that cannot be used yet returns early and stays on the ground. One that
			// can be used is consumed and then goes through the normal pickup.
			if( item is IConsumable )
			{
				IConsumable consumable = (IConsumable)item;

				if( consumable.CanConsume( newOwner ) )
					consumable.Consume( newOwner );
				else
					return;
			}

			base.Pickup(newOwner);
		}
		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Consumables keep their existing tint. Other items are darkened or turned light blue
			// while they are the player's nearest pickup, and otherwise show magic blue or white.
			if(!(this.Item is IConsumable))
			{
				if(Core.Singleton<SceneManager>.Instance.CurrentScene.Player.NearestPickupItem == this)
				{
					if(this.item.Affixes.Count > 0)
						this.Tint = Color.Lerp(MAGIC_BG, Color.Black, 0.5f);
					else
						this.Tint = Color.LightBlue;
				}
				else if(item.Affixes.Count > 0)
					this.Tint = MAGIC_BG;
				else
					this.Tint = Color.White;
			}
			base.Draw(gameTime, spriteBatch);
		}
	}
}
