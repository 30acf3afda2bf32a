/*
 * Text helpers for menus. One inserts line breaks so that words fit a pixel width measured with a
 * SpriteFont. The other swaps brace tokens that name input actions for button names taken from
 * InputUtil.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Input;
using System.Text.RegularExpressions;

namespace ZomLib
{
    public class TextUtil
    {
        /// <summary>
        /// Returns a copy of str wrapped to fit the max width, but does not balance the text if maxWidth is too large.
        /// </summary>
        /// <param name="font"></param>
        /// <param name="str"></param>
        /// <param name="maxWidth"></param>
        /// <returns></returns>
        public static string FitStringToWidth(SpriteFont font, string str, float maxWidth)
        {
            //An expensive way to word-wrap without balancing the text
            string[] words = str.Split(' ');
            // Running width of the current line in pixels, counting a trailing space after each
            // word.
            float width = 0;
            // Character index in str where the current word starts; it keeps pace with the string
            // as inserted newlines lengthen it.
            int wrappedIndex = 0;
            float spaceWidth = font.MeasureString(" ").X;
            foreach (string wordStr in words)
            {
                Vector2 wordSize = font.MeasureString(wordStr);
                width += wordSize.X + spaceWidth;
                // When adding a word reaches maxWidth, a newline is inserted before that word and
                // the new line starts at the word's width. With a space 5 wide, maxWidth 100 and
                // words 40 and 50 wide, the first word brings the width to 45 and the second to
                // 100, so a newline goes before the second word and the width resets to 50.
                if (width >= maxWidth)
                {
                    str = str.Insert(wrappedIndex, "\n");
                    width = wordSize.X;
                    // Steps past the inserted newline so the index stays on the word's first
                    // character.
                    wrappedIndex++;
                }
                // Moves to the next word: its length plus the space that Split removed.
                wrappedIndex += (wordStr.Length + 1);
            }
            return str;
        }

        /// <summary>
        /// Replaces inputs in braces in the input string (like {Pause}) with the real name of the input (like Start)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string SubstituteButtonNames(string input)
        {
            // Captures letters, digits and hyphens between braces; group 1 is the token without
            // its braces.
            string regexPattern = "{([A-Za-z0-9\\-]+)}";
            Regex regex = new Regex(regexPattern);
            // After each replacement the string is searched again from the start, and the loop
            // ends when no brace token is left; each pass removes the braces of one token.
            for (Match match = Regex.Match(input, regexPattern, RegexOptions.IgnoreCase); match.Success; match = Regex.Match(input, regexPattern, RegexOptions.IgnoreCase))
            {
                string toMatchStr = match.Groups[1].Value;

                // A token that is not an InputAction, such as {Foo}, is replaced by its bare text
                // Foo in the catch block, so the loop cannot match it again.
                try
                {
                    // Enum.Parse ignores case here and throws for names that are not InputAction
                    // members, which sends the token to the catch block.
                    InputAction matchedAction = (InputAction)Enum.Parse(typeof(InputAction), toMatchStr, true);
                    string replacementString = InputUtil.GetFriendlyButtonName(matchedAction);
                    // A count of 1 replaces only the first token, which is the one that was just
                    // parsed.
                    input = regex.Replace(input, replacementString, 1);
                }
                catch (Exception)
                {
                    //must have been an invalid match
                    input = regex.Replace(input, toMatchStr, 1);
                }
            }
            return input;
        }
    }
}
