/*
 * Draws floating name tags over nearby item pickups while it is enabled. LoadContent sets up a
 * fixed pool of MAX_TAGS tags whose StringBuilders are reused every frame. Update takes pickups
 * from the scene, measures each name and places its tag at the pickup's body position plus OFFSET,
 * then pushes it clear of earlier tags it overlaps. Draw renders every tag that currently holds a
 * pickup. Positions and sizes are kept in meters and bounds in pixels, converted through Units,
 * and HandleItemHighlight switches the component on and off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Items;
using Core;

namespace ZomLib.HUD
{
    public class ItemHighlightDisplay : HUDComponent
    {
        /// <summary>
        /// World-space shift from a pickup's body to its tag: one meter toward negative Y.
        /// </summary>
        static protected Vector2 OFFSET = new Vector2( 0.0f, -1.0f);
        /// <summary>
        /// Pool size. Pickups beyond this count get no tag in that frame.
        /// </summary>
        static protected int MAX_TAGS = 25;

        /// <summary>
        /// One reusable tag slot. A null ItemPickup marks the slot as unused, so Draw skips it.
        /// </summary>
        protected class ItemTag
        {
            public StringBuilder StringBuilder;
            public Rectangle Bounds;
            public Vector2 Size;
            public Vector2 Position;
            public Vector2 Origin;
            public ItemPickup ItemPickup;
            public Color TextColor;
            public Color BackgroundColor;
        }

        protected List<ItemTag> itemTags;
        protected SpriteFont font;
        protected string spriteSheetIndex = "blank";

        public ItemHighlightDisplay(HUDManager hudManager)
            : base(hudManager, new Vector2(5.0f), true)
        {
            // Starts disabled and is switched on through HandleItemHighlight.
            Enabled = false;
        }

        public void HandleItemHighlight(bool activated)
        {
            Enabled = activated;            
        }

        public override void LoadContent(ContentManager content)
        {
            itemTags = new List<ItemTag>(MAX_TAGS);
            for (int i = 0; i < MAX_TAGS; ++i)
            {
                itemTags.Add(new ItemTag { StringBuilder = new StringBuilder(), ItemPickup = null, Origin = Vector2.Zero });
            }
            font = GameStateManagement.ScreenManager.Instance.HudManager.HudFont18;
        }

        public override void Update(GameTime gameTime)
        {
            // The returned list is consumed with RemoveAt(0) below, so pickups are taken in list
            // order and only the first MAX_TAGS get tags.
            var itemPickups = Singleton<SceneManager>.Instance.CurrentScene.GetNearbyPickups();

            // Fill tags
            for (int i = 0; i < itemTags.Count; ++i)
            {
                var itemTag = itemTags[i];

                if( itemPickups.Count > 0 )
                {
                    itemTag.ItemPickup = itemPickups[0];
                    itemPickups.RemoveAt(0);

                    // Clearing and appending reuses the slot's buffer instead of building a new
                    // string each frame.
                    itemTag.StringBuilder.Remove( 0, itemTag.StringBuilder.Length );
                    itemTag.StringBuilder.Append(itemTag.ItemPickup.Item.FullName);
                    Vector2 size = font.MeasureString(itemTag.StringBuilder);
                    
                    itemTag.BackgroundColor = itemTag.ItemPickup.TagBackgroundColor;
                    itemTag.TextColor = itemTag.ItemPickup.TagTextColor;
                    // The origin is half the measured text, so the text is drawn centered on
                    // Position. The 10-pixel width padding is added afterwards and widens only the
                    // background. Example: a 70 by 20 pixel name gives origin (35,10) and a padded
                    // 80 by 20, which at 35 pixels per meter becomes about 2.29 by 0.57 meters.
                    itemTag.Origin = size/2.0f;
                    size += new Vector2(10.0f,0);
                    itemTag.Size = size * Units.MetersPerPixel;
                    itemTag.Position = itemTag.ItemPickup.Fixture.Body.Position + OFFSET;

                    // Half the size in meters. Bounds subtracts it
                    // from Position and scales the result to pixels, while its width and height
                    // come from the padded pixel size.
                    Vector2 halfDimensions = new Vector2( itemTag.Size.X/2.0f, itemTag.Size.Y/2.0f);
                    itemTag.Bounds = new Rectangle( (int)((itemTag.Position.X - halfDimensions.X) * Units.PixelsPerMeter), 
                                                    (int)((itemTag.Position.Y - halfDimensions.Y) * Units.PixelsPerMeter), 
                                                    (int)size.X, (int)size.Y);

                    // Handle any overlaps with prev entries
                    for (int j = 0; j < i; ++j)
                    {
                        // Each earlier tag is tested in turn. On a hit, this tag keeps its X and
                        // is moved so its bottom edge meets the top of the earlier tag's Bounds,
                        // and Position is recomputed from the new Bounds. Later j values are
                        // tested against the moved bounds, so a tag can be pushed up more than
                        // once.
                        if( itemTag.Bounds.Intersects( itemTags[j].Bounds ) )
                        {
                            itemTag.Bounds = new Rectangle( itemTag.Bounds.X, 
                                                            itemTags[j].Bounds.Y - itemTag.Bounds.Height, 
                                                            itemTag.Bounds.Width, 
                                                            itemTag.Bounds.Height );
                            itemTag.Position = new Vector2( ((float)(itemTag.Bounds.X) * Units.MetersPerPixel) + halfDimensions.X, 
                                                            ((float)(itemTag.Bounds.Y) * Units.MetersPerPixel) + halfDimensions.Y);
                        }
                    }
                }
                else
                {
                    // Slots left without a pickup are cleared, so Draw skips them.
                    itemTag.ItemPickup = null;
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for( int i = 0; i < itemTags.Count; ++i )
            {
                if( itemTags[i].ItemPickup != null )
                {
                    // Drawn in world units: the background sprite is scaled by Size in meters, and
                    // the text is scaled by MetersPerPixel so font pixels become meters.
                    spriteBatch.Draw(hudManager.SpriteSheet.Texture, 
                                        itemTags[i].Position, 
                                        hudManager.SpriteSheet.SourceRectangle(spriteSheetIndex), 
                                        itemTags[i].BackgroundColor,
                                        0,
                                        new Vector2(0.5f),
                                        itemTags[i].Size, 
                                        SpriteEffects.None, 
                                        0);
                    // The shadow pass is drawn first, offset by one pixel's worth of meters on
                    // both axes, and the text in the tag's own color is drawn over it.
                    spriteBatch.DrawString( font, itemTags[i].StringBuilder, itemTags[i].Position + new Vector2(Units.MetersPerPixel), ColorUtil.ItemHighlightDropShadowColor, 0f, itemTags[i].Origin, Units.MetersPerPixel, SpriteEffects.None, 0.0f);
                    spriteBatch.DrawString( font, itemTags[i].StringBuilder, itemTags[i].Position, itemTags[i].TextColor, 0f, itemTags[i].Origin, Units.MetersPerPixel, SpriteEffects.None, 0.0f);
                }
                
            }
        }
    }
}
