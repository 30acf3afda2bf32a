/*
 * Handler for a binding captured by KeybindInputReceiver. It names ZomLib's Binding, so it lives
 * here in ZomLib, in the Core.Input namespace its callers import with the other input types.
 */
namespace Core.Input
{
    public delegate void BindingReceived(ZomLib.Input.Binding binding);
}
