/*
 * Stands in for the Farseer physics engine's API, handing the work to Aether.Physics2D.
 * The contact passed to collision handlers; it holds the Aether contact.
 */
using AetherContact = nkast.Aether.Physics2D.Dynamics.Contacts.Contact;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        internal readonly AetherContact aether;

        internal Contact(AetherContact aether)
        {
            this.aether = aether;
        }
    }
}
