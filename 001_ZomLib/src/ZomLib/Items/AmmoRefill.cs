/*
 * Defines consumable ammo pickups. The constructor picks the icon and display name from the ammo
 * type and size. CanConsume allows use only while the player's ammo of that type is below its
 * maximum, and Consume adds a fixed amount and plays the pickup cue.
 */
using ZomLib.Stats;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using ZomLib.Level;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics;
using ZomLib.Audio;

namespace ZomLib.Items {
    public class AmmoRefill : Item, IConsumable {
        public enum AmmoSizeEnum { Small, Medium, Large };

        public AmmoTypeEnum Ammo { get; set; }
        public AmmoSizeEnum AmmoSize { get; set; }

        private static string SMALL_PRIMARY_AMMO_NAME   = "Small Ammo";
        private static string MED_PRIMARY_AMMO_NAME     = "Medium Ammo";
        private static string LARGE_PRIMARY_AMMO_NAME   = "Large Ammo";
        private static string SECONDARY_AMMO_NAME       = "Secondary Ammo";

        /// <summary>
        /// For Secondary ammo the size is stored but ignored, so every secondary refill has the
        /// same icon and name.
        /// </summary>
        public AmmoRefill(AmmoTypeEnum ammoType, AmmoSizeEnum ammoSize) {
            this.Ammo = ammoType;
            this.AmmoSize = ammoSize;

            switch (Ammo) {
                case AmmoTypeEnum.Primary:
                    this.IconTextureName = "item_pammo_64_64";

                    switch (AmmoSize) {
                        case AmmoSizeEnum.Small:
                            BaseName = SMALL_PRIMARY_AMMO_NAME;
                            break;
                        case AmmoSizeEnum.Medium:
                            BaseName = MED_PRIMARY_AMMO_NAME;
                            break;
                        case AmmoSizeEnum.Large:
                            BaseName = LARGE_PRIMARY_AMMO_NAME;
                            break;
                    }
                    break;
                case AmmoTypeEnum.Secondary:
                    this.IconTextureName = "item_sammo_64_64";
                    BaseName = SECONDARY_AMMO_NAME;
                    break;
            }
        }

        /// <summary>
        /// Called when the player desires to consume the ammo item.
        /// </summary>
        /// <param name="player"></param>
        public void Consume(Player player) {
            // This stays 0 if the type or size matches no case, so such a refill adds nothing.
            int ammoToGain = 0;

            switch (this.Ammo) {
                case Stats.AmmoTypeEnum.Primary:

                    // Primary amounts by size are: Small 40, Medium 75 and Large 125.
                    switch (AmmoSize) {
                        case AmmoSizeEnum.Small:
                            ammoToGain = 40;
                            break;
                        case AmmoSizeEnum.Medium:
                            ammoToGain = 75;
                            break;
                        case AmmoSizeEnum.Large:
                            ammoToGain = 125;
                            break;
                    }
                    break;

                case Stats.AmmoTypeEnum.Secondary:
                    // Secondary ammo always gives 20, whatever AmmoSize is.
                    ammoToGain = 20;
                    break;
            }

            // Consume does not call CanConsume, so that check has to happen before this point if a
            // full player should not use the item.
            player.AddAmmo(this.Ammo, ammoToGain);

            AudioManager.Instance.PlayCue("pickup_ammo");
        }

        /// <summary>
        /// Whether the player is able to consume the ammo item.
        /// </summary>
        /// <param name="player"></param>
        public bool CanConsume(Player player) {
            // The comparison is strict: a player at exactly the maximum cannot consume, while one
            // who is a single round short can.
            return player.GetAmmo(Ammo) < player.GetMaxAmmo(Ammo);
        }
    }
}
