/*
 * Turns an item's affix effects into stat multipliers: each method starts at a neutral 1, walks
 * every effect of every affix, folds in the values of one effect type as percents, and clamps the
 * result at zero.
 */
namespace ZomLib.Items
{
    using System;
    using ZomDataTypes;

    public class ItemUtil
    {
        public static float GetDamagePercentMod(Item item)
        {
            var ret = 1f;

            foreach (var affix in item.Affixes)
            {
                foreach (var effect in affix.Effects)
                {
                    // Percents add rather than compound, so effects of +10 and +15 give 1 + 0.10 +
                    // 0.15 = 1.25.
                    if (effect.AffixType == ItemAffixTypeEnum.DamagePercent)
                        ret += effect.Val / 100f;
                }
            }

            // Math.Max keeps a large negative total from going below 0; for example, -150 damage
            // would give -0.5 and returns 0 instead.
            return Math.Max(0, ret);
        }


        public static float GetClipSizePercentMod(Item item)
        {
            var ret = 1f;

            foreach (var affix in item.Affixes)
            {
                foreach (var effect in affix.Effects)
                {
                    if (effect.AffixType == ItemAffixTypeEnum.ClipSizePercent)
                        ret += effect.Val / 100f;
                }
            }

            return Math.Max(0, ret);
        }

        public static float GetReloadRatePercentMod(Item item)
        {
            var ret = 1f;

            foreach (var affix in item.Affixes)
            {
                foreach (var effect in affix.Effects)
                {
                    // Reload rate subtracts, so a value of 20 gives 0.8; a total above 100 would
                    // go negative and is clamped to 0 on return.
                    if (effect.AffixType == ItemAffixTypeEnum.ReloadPercent)
                        ret -= effect.Val / 100f;
                }
            }

            return Math.Max(0, ret);
        }

        public static float GetRunWalkPercentMod(Item item)
        {
            var ret = 1f;

            // Only this method accepts a null item, and it returns the neutral 1 for it.
            if (item == null)
                return ret;

            foreach (var affix in item.Affixes)
            {
                foreach (var effect in affix.Effects)
                {
                    if (effect.AffixType == ItemAffixTypeEnum.RunWalkPercent)
                        ret += effect.Val / 100f;
                }
            }

            return Math.Max(0, ret);
        }

        public static float GetFireRatePercentMod(Item item)
        {
            var ret = 1f;

            foreach (var affix in item.Affixes)
            {
                foreach (var effect in affix.Effects)
                {
                    // Like reload rate, fire-rate values subtract from 1, so +30 yields 0.7.
                    if (effect.AffixType == ItemAffixTypeEnum.FireRatePercent)
                        ret -= effect.Val / 100f;
                }
            }

            return Math.Max(0, ret);
        }
    }
}
