/*
 * Holds the fixed stats, sprites, sounds and drop settings shared by every monster of one kind, as
 * plain public fields with no behavior or validation. Other content is referenced only by name
 * strings, such as WeaponName, TreasureClass and ChampionTreasureClass, so a mistyped name is not
 * caught by this type. Attributes is never created here, so it stays null unless the data or other
 * code supplies a list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZomDataTypes
{
    /// <summary>
    /// Defines the monster's base stats, which include health, movement speed, and rotation speed.
    /// These instances define particular "types" of monsters.
    /// </summary>
    public class MonsterTemplate
    {
        #region Fields

        /// <summary>
        /// Defines the basic, derived monster types.
        /// </summary>
        public enum MonsterTypeEnum
        {
            /// <summary>
            /// Members take the default integer values 0 to 5 in this order, so inserting or
            /// reordering names changes what any stored number means.
            /// </summary>
            Zombie, Turret, Charger, ShieldMonster, Fairy, DrOdious
        }

        // The monster's name.
        public string Name;

        // The monster's type.
        public MonsterTypeEnum MonsterType;

        // The names of the sprite sheet indices used for the monster's states.
        public string SpriteSheetIndexName;
        public string AttackSpriteSheetIndexName;
        public string CooldownSpriteSheetIndexName;

        // The monster's base health.
        public int BaseHealth;

        // The monster's base level.
        public int BaseLevel;

        // The monster's base cost.
        public int BaseCost;

        // The monster's base movement speed and rotation speed.
        public float MovementSpeed;
        public float MovementDamping;
        public float MaxRotationSpeed;
        public bool Bounces;

        /// <summary>
        /// A float, while BaseHealth is an int, so combining the two needs a conversion.
        /// </summary>
        public float HealthIncreasePerLevel;

        // The name of the monster's weapon.
        public string WeaponName;

        // The treasure class associated with this monster.
        public string TreasureClass;
        public string ChampionTreasureClass;

        // The monster's attributes.
        public List<MonsterAttributeType> Attributes;

        // The monster cooldown of attack.
        public float AttackCooldown;

        // The monster delay to attack in seconds
        public float AttackDelay;

        // The monster delay to wake up
        public float WakeUpDelay;

        // The mass of the monster.
        public float Mass;

        // The radius of the monster.
        public float SizeRadius;
        /// <summary>
        /// Kept apart from SizeRadius, so the drawn size can differ from that value.
        /// </summary>
        public float RenderSizeRadius;

        // The color of the blood the monster makes.
        public Color BloodColor;

        // The name of the cue associated with the action when the monster takes damage.
        public string TakeDamageCueName;

        // The name of the cue associated with the wake up "grunt".
        public string WakeUpCueName;

        // The name of the cue associated with the monster dying.
        public string DieCueName;

        // The name of the cue associated with the attack "grunt".
        public string AttackCueName;

        /// <summary>
        /// Separate from MovementSpeed, and every template carries it whatever MonsterType is.
        /// </summary>
        public float ChargeSpeed;

        #endregion
    }
}
