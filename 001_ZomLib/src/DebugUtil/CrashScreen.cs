/*
 * Shown instead of the game once an exception has stopped it: a title line and the call stack,
 * drawn straight to the window with its own SpriteBatch and font, since the screens may be what
 * broke. Escape or the gamepad's Back button quits. WriteLogToFile saves the same two texts.
 */
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DebugUtil
{
    public class CrashScreen
    {
        public string TitleMessage { get; set; }
        public string Callstack { get; set; }

        protected Game game;
        protected SpriteBatch spriteBatch;
        protected SpriteFont font;

        public CrashScreen(Game game)
        {
            this.game = game;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            font = game.Content.Load<SpriteFont>(@"font\menufont");
            TitleMessage = string.Empty;
            Callstack = string.Empty;
        }

        public void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) ||
                GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
            {
                game.Exit();
            }
        }

        public void Draw(GameTime gameTime)
        {
            // The crash may have left a target bound; draw to the window itself.
            game.GraphicsDevice.SetRenderTarget(null);
            game.GraphicsDevice.Clear(Color.DarkRed);

            Vector2 pos = new Vector2(40, 40);
            spriteBatch.Begin();
            spriteBatch.DrawString(font, Printable(TitleMessage), pos, Color.White);
            pos.Y += font.LineSpacing * 2;
            spriteBatch.DrawString(font, Printable(Callstack), pos, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }

        public void WriteLogToFile(string path)
        {
            File.WriteAllText(path, TitleMessage + "\n" + Callstack + "\n");
        }

        /// <summary>
        /// DrawString throws on a character the font lacks; those become '?'.
        /// </summary>
        protected string Printable(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                sb.Append(c == '\n' || font.Characters.Contains(c) ? c : '?');
            }
            return sb.ToString();
        }
    }
}
