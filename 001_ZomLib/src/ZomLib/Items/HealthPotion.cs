/*
 * Medkit item whose size chooses both its display name and how much health it restores. CanConsume
 * tells whether the player is below maximum health. Consume adds the size's amount to the player's
 * health and plays the pickup sound.
 */
using Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Items;

namespace ZomLib.Items
{
    public class HealthPotion : Item, IConsumable
    {
        public enum HealthSizeEnum { Small, Medium, Large }

        public HealthSizeEnum HealthSize { get; set; }

        public HealthPotion(HealthSizeEnum healthSize)
        {
            HealthSize = healthSize;
            IconTextureName = "item_health_64_64";
        
            // Sets BaseName from the size; all sizes share the same icon texture.
            switch (HealthSize)
            {
                case HealthSizeEnum.Small:
                    BaseName = "Small MedKit";
                    break;
                case HealthSizeEnum.Medium:
                    BaseName = "Medium MedKit";
                    break;
                case HealthSizeEnum.Large:
                    BaseName = "Large MedKit";
                    break;
            }
        }

        public void Consume(Player player)
        {
            // Restores 40, 100 or 250 health by size. Consume does not call CanConsume itself.
            switch (HealthSize)
            {
                case HealthSizeEnum.Small:
                    player.Stats.Health += 40;
                    break;
                case HealthSizeEnum.Medium:
                    player.Stats.Health += 100;
                    break;
                case HealthSizeEnum.Large:
                    player.Stats.Health += 250;
                    break;
            }
            Singleton<ZomLib.Audio.AudioManager>.Instance.PlayCue("pickup_health");
        }

        /// <summary>
        /// True only while health is below the maximum, so a player at full health cannot use a
        /// medkit.
        /// </summary>
        public bool CanConsume(Player player)
        {
            return player.Stats.Health < player.Stats.MaxHealth;
        }
    }
}
