/*
 * Handler for a typed character passed on by a text input receiver.
 */
namespace Core.Input
{
    public delegate void CharReceived(char character);
}
