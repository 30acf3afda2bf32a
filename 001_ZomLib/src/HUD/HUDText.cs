/*
 * A HUD element that draws text held in a StringBuilder. Appending text, changing the alignment or
 * resizing measures the text again and recomputes a horizontal offset that places it left, centred
 * or right within the element's width. Draw adds that offset to Position and can first draw a drop
 * shadow two pixels down and right. Alignment is computed only while AutoTextAlignment is true.
 */
namespace HUD
{
    using System.Text;
    using Extensions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class HUDText : HUDContainer
    {
    	public enum TextAlignmentEnum 
    	{
    		Left,
    		Center,
    		Right
    	}

        public HUDText(SpriteFont font, Vector2 size) : base(size)
        {
            stringBuilder = new StringBuilder();
            this.font = font;
            // This setter calls UpdateTextAlignment, but AutoTextAlignment is still false at this
            // point, so nothing is measured until the next change.
            TextAlignment = TextAlignmentEnum.Left;
            alignmentOffset = Vector2.Zero;
            AutoTextAlignment = true;
        }

        /// <summary>
        /// The width is enough for maxChars copies of "W", one line high. For example, a 12-pixel
        /// "W" with 10 characters gives a width of 120.
        /// </summary>
        public HUDText(SpriteFont font, int maxChars) : this(font, font.MeasureString("W")*new Vector2(maxChars, 1))
        {           
        }

		public bool AutoTextAlignment { get; set; }

    	public TextAlignmentEnum TextAlignment
    	{
    		get
			{
				return textAlignment;
			}
			set
			{
				textAlignment = value;
				UpdateTextAlignment();
			}    	
		}

		public bool HasTextDropShadow { get; set; }
		public Color TextDropShadowColor { get; set; }

    	public Vector2 MeasureString()
        {
            return this.font.MeasureString(this.stringBuilder);
        }

        public SpriteFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

		public void ClearString()
		{
			stringBuilder.Remove(0, stringBuilder.Length);
		}

    	public void Append(string str)
		{
			stringBuilder.Append(str);
			UpdateTextAlignment();
		}

    	public void AppendLine(string str)
		{
			stringBuilder.AppendLine(str);
			UpdateTextAlignment();
		}

    	public void AppendLong(long value)
		{
			stringBuilder.AppendLong(value);
			UpdateTextAlignment();
		}

    	public override void SetSize(Vector2 size)
		{
			base.SetSize(size);
			UpdateTextAlignment();
		}

    	public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
        }

		protected void UpdateTextAlignment()
		{
		    if (AutoTextAlignment)
		    {
		        Vector2 size = this.font.MeasureString(this.stringBuilder);
				this.origin = size/2.0f;
		        switch (TextAlignment)
		        {
		            case TextAlignmentEnum.Left:
		                this.alignmentOffset = Vector2.Zero;
		                break;
		            case TextAlignmentEnum.Center:
		                // Centred text starts at half of the leftover width. For example, box 200
		                // and text 80 gives an offset of 60.
		                this.alignmentOffset = new Vector2((this.Size.X/2) - (size.X/2), 0);
		                break;
		            case TextAlignmentEnum.Right:
		                // Right alignment puts the text end at the box edge: 200 - 80 = 120. Text
		                // wider than the box gives a negative offset and starts left of Position.
		                this.alignmentOffset = new Vector2(this.Size.X - size.X, 0);
		                break;
		        }
		    }
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (this.Visible)
            {
                base.Draw(gameTime, spriteBatch);
                if (HasTextDropShadow)
                {
                    // The shadow is drawn before the main text, so the text covers it.
                    spriteBatch.DrawString(this.font, stringBuilder, this.Position + this.alignmentOffset + new Vector2(2), TextDropShadowColor);
                }
                spriteBatch.DrawString(this.font, this.stringBuilder, this.Position + this.alignmentOffset, this.Tint);
            }
        }
        protected StringBuilder stringBuilder;

    	protected SpriteFont font;
        protected Vector2 alignmentOffset;
		protected TextAlignmentEnum textAlignment;
        protected Vector2 origin;
	}
}
