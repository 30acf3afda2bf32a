/*
 * Carries the index of the player whose input raised a menu event; it is set at construction and
 * can only be read.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
     /// Custom event argument which includes the index of the player who
     /// triggered the event. This is used by the MenuEntry.Selected event.
     /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

    }


}
