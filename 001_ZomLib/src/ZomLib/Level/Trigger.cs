/*
 * Raises OnActivate with empty arguments whenever a player activates the area; the trigger keeps
 * no state of its own and ignores which player caused it.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Weapons;
using ZomLib.Audio;
using System;
using ZomLib.Level.Props;

namespace ZomLib.Level {
    /// <summary>
    /// A visible trigger area.
    /// </summary>
    public class Trigger : Prop {
        /// <summary>
        /// Event fired when the sensor is triggered.
        /// </summary>
        public event EventHandler OnActivate;

        /// <summary>
        /// Creates a new Trigger object.
        /// </summary>
        /// <param name="fixture">Fixture to use for the trigger.</param>
        public Trigger(Fixture fixture) : base(fixture) { }

        /// <summary>
        /// Called when the sensor is triggered.
        /// </summary>
        /// <param name="player">The player causing the trigger.</param>
        public override void Activate(Player player) {
            // The null check skips raising the event when nothing has subscribed, because invoking
            // a null delegate would throw a NullReferenceException.
            if (OnActivate != null) {
                OnActivate(this, EventArgs.Empty);
            }
        }
    }
}
