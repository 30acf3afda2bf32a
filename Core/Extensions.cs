/*
 * Extension methods: appending a whole number to a StringBuilder, and reading a gamepad button
 * where the analog triggers and stick directions count as down past a given tolerance.
 */
using System.Text;
using Microsoft.Xna.Framework.Input;

namespace Extensions
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendLong(this StringBuilder builder, long value)
        {
            // Formats straight into the builder's buffer, without a temporary string.
            return builder.Append(value);
        }
    }

    public static class GamePadStateExtensions
    {
        /// <summary>
        /// Triggers count as down when pulled further than tolerance (0..1), stick directions when
        /// pushed further than tolerance that way; every other button is read as usual.
        /// </summary>
        public static bool IsButtonDown(this GamePadState state, Buttons button, float tolerance)
        {
            switch (button)
            {
                case Buttons.LeftTrigger:
                    return state.Triggers.Left > tolerance;
                case Buttons.RightTrigger:
                    return state.Triggers.Right > tolerance;
                case Buttons.LeftThumbstickLeft:
                    return state.ThumbSticks.Left.X < -tolerance;
                case Buttons.LeftThumbstickRight:
                    return state.ThumbSticks.Left.X > tolerance;
                case Buttons.LeftThumbstickUp:
                    return state.ThumbSticks.Left.Y > tolerance;
                case Buttons.LeftThumbstickDown:
                    return state.ThumbSticks.Left.Y < -tolerance;
                case Buttons.RightThumbstickLeft:
                    return state.ThumbSticks.Right.X < -tolerance;
                case Buttons.RightThumbstickRight:
                    return state.ThumbSticks.Right.X > tolerance;
                case Buttons.RightThumbstickUp:
                    return state.ThumbSticks.Right.Y > tolerance;
                case Buttons.RightThumbstickDown:
                    return state.ThumbSticks.Right.Y < -tolerance;
                default:
                    return state.IsButtonDown(button);
            }
        }
    }
}
