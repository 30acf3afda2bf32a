/*
 * Builds the weapon, treasure-class and affix lookup tables from content, then answers weapon
 * requests and drops loot. LoadContent must run first, and it also creates level-banded weapon
 * filters and files every droppable player weapon into one of them. DropLoot resolves a name
 * recursively, rolling weighted picks through treasure classes until it reaches an item template
 * or a health or ammo pickup. Item drops then pass through ApplyAffixes, which filters affix
 * templates by prefix flag, level and item type and adds at most one prefix and one suffix.
 */
using System;
using Core;
using ZomDataTypes;
using Tweaker;
using ZomLib.Monsters;
using Microsoft.Xna.Framework;
using ZomLib.Weapons;
using System.Collections.Generic;
using ZomLib.Stats;

namespace ZomLib.Items
{
    public class LootManager : Singleton<LootManager>
    {
        [TweakBool]
        protected static bool FORCE_PREFIX = false;
        [TweakBool]
        protected static bool FORCE_SUFFIX = false;

        /// <summary>
        /// All four tables are keyed by name and filled only in LoadContent; a duplicate name in
        /// any source, or a file treasure class sharing a generated filter name, makes
        /// Dictionary.Add throw.
        /// </summary>
        protected Dictionary<String, TreasureClass> treasureClasses;
        protected Dictionary<String, ItemTemplate> playerItems;
        protected Dictionary<String, WeaponTemplate> monsterWeapons;
        protected Dictionary<String, ItemAffixTemplate> itemAffixes;

        /// <summary>
        /// Shared scratch list that PopulatePotentialAffixes refills for each prefix or suffix
        /// roll, so its contents are valid only until the next call.
        /// </summary>
        protected List<ItemAffixTemplate> potentialAffixWorkingList;

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            playerItems = new Dictionary<String, ItemTemplate>();
            monsterWeapons = new Dictionary<string, WeaponTemplate>();
            List<WeaponTemplate> allTemplates = content.Load<List<WeaponTemplate>>("data\\table\\weapons");
            foreach (WeaponTemplate t in allTemplates)
            {
                // Monster-only templates go to monsterWeapons and everything else becomes a player
                // item, so CreatePlayerWeapon and item drops only ever use the second table.
                if (t.MonsterOnly)
                {
                    monsterWeapons.Add(t.Name, (WeaponTemplate)t);
                }
                else
                {
                    playerItems.Add(t.Name, (ItemTemplate)t);
                }
            }


            // load in the pre-made treasure classes from file
            var treasureClassList = content.Load<List<TreasureClass>>("data\\table\\treasureClasses");
            treasureClasses = new Dictionary<string, TreasureClass>();
            foreach (var t in treasureClassList)
            {
                treasureClasses.Add(t.Name, t);
            }

            // create a set of treasure class filters that include all weapons (created above) of a certain range
            // then, for all non-trivial weapon templates, include them in the filters
            String filterName;
            TreasureClass tc;
            // Creates filters weapon00, weapon03 and so on up to weapon30, eleven in all. Each one
            // above weapon00 holds the one below with weight 1, so a roll on weapon09 can fall
            // through to weapon06, then weapon03, and so on.
            for (int i = MIN_WEAPON_LEVEL; i <= MAX_WEAPON_LEVEL; i += LEVEL_RANGE)
            {
                filterName = string.Format("weapon{0:00}", i);
                treasureClasses.Add(filterName, new TreasureClass(filterName));

                if (i > MIN_WEAPON_LEVEL)
                {
                    tc = treasureClasses[filterName];
                    tc.AddItem(string.Format("weapon{0:00}", i - LEVEL_RANGE), 1);
                }
            }

            foreach (ItemTemplate it in playerItems.Values)
            {
                // Rounds the level down to its band: level 7 gives 7 - 1 = 6 and lands in
                // weapon06, while level 30 lands in weapon30.
                int lootLevel = it.Level - (it.Level % LEVEL_RANGE);

                String includeFilterName = string.Empty;
                if (it is WeaponTemplate && ((WeaponTemplate)it).CanBeDropped)
                {
                    // A level past the last band, such as 33, formats to weapon33, which is
                    // created here but is not linked from any lower filter.
                    includeFilterName = string.Format("weapon{0:00}", lootLevel);
                    // make sure the filter has been created, maxed out
                    if (!treasureClasses.ContainsKey(includeFilterName))
                        treasureClasses.Add(includeFilterName, new TreasureClass(includeFilterName));

                    tc = treasureClasses[includeFilterName];
                    // Every weapon gets weight 1, the same as the link to the band below, so
                    // within a band the lower band counts like one more weapon.
                    tc.AddItem(it.Name, WEIGHT);
                }
            }

            var affixTemplates = content.Load<List<ItemAffixTemplate>>("data\\table\\affixes");
            itemAffixes = new Dictionary<string, ItemAffixTemplate>();
            foreach (var t in affixTemplates)
            {
                itemAffixes.Add(t.Name, t);
            }
            potentialAffixWorkingList = new List<ItemAffixTemplate>();
        }

        public Weapon CreateMonsterWeapon(string name, Random rand)
        {
            // Unknown names throw rather than return null.
            if (monsterWeapons.ContainsKey(name))
            {
                return (Weapon)Weapon.CreateInstance(monsterWeapons[name], rand);
            }
            else
            {
                throw new Exception("Weapon not found!");
            }
        }

        public Weapon CreatePlayerWeapon(string name, Random rand)
        {
            if (playerItems.ContainsKey(name))
            {
                return (Weapon)Weapon.CreateInstance(playerItems[name], rand);
            }
            else
            {
                throw new Exception("Weapon not found!");
            }
        }

        /// <summary>
        /// Called to drop loot from a set of probabilites defined in a text file.
        /// </summary>
        /// <param name="position">The world position to drop the items</param>
        /// <param name="itemName">TreasureClass or item name to drop</param>
        public void DropLoot(Vector2 position, Random rand, String itemName)
        {
            // A magicMod of 1.0 leaves each template's MagicChance unchanged.
            DropLoot(position, rand, itemName, 1.0f);
        }

        public void DropLoot(Vector2 position, Random rand, String itemName, float magicMod)
        {
            // Names are resolved in a fixed order: treasure classes first, then player item
            // templates, then the health and ammo pickup names; a name matching none of these only
            // logs a message.
            Console.Out.WriteLine("Dropping from {0}", itemName);
            // if the name is an item set...
            if (treasureClasses.ContainsKey(itemName))
            {
                TreasureClass itemSet = treasureClasses[itemName];

                for (int i = 0; i < itemSet.NumPicks; ++i)
                {
                    // Rolls from 1 to TotalProbability inclusive. Example with ChanceNoDrop 2,
                    // entries A of weight 3 and B of weight 5, and a total of 10: a roll of 2
                    // drops nothing; 4 becomes 2 and picks A; 9 becomes 7, then 4 after passing A,
                    // and picks B.
                    int choice = rand.Next(1, itemSet.TotalProbability + 1);
                    Console.Out.WriteLine("Rolled a {0}", choice);
                    if (choice <= itemSet.ChanceNoDrop)
                    {
                        Console.Out.WriteLine("No drop!", choice);
                        continue;
                    }
                    else
                        choice -= itemSet.ChanceNoDrop;

                    // Walks the entries by subtracting each weight until the remaining roll fits;
                    // if the roll outlasts every entry, this pick yields nothing. A chosen entry
                    // may itself be a treasure class, so recursion continues with the same
                    // magicMod.
                    foreach (var kvp in itemSet.Items)
                    {
                        if (choice <= kvp.Value)
                        {
                            Console.Out.WriteLine("Looking into {0}...", kvp.Key);
                            DropLoot(position, rand, kvp.Key, magicMod);
                            break;
                        }
                        else
                            choice -= kvp.Value;
                    }
                }
            }
            else
            {
                // if the name is an actual template, create and drop an instance
                if (playerItems.ContainsKey(itemName))
                {
                    Console.Out.WriteLine("It's an item! Dropping {0}", itemName);
                    ItemTemplate it = playerItems[itemName];
                    // Affixes are added to the new item before it is handed to the pickup manager,
                    // which places it at position with zero velocity.
                    Item item = Item.CreateInstance(it, rand);
                    ApplyAffixes(it, item, rand, magicMod);
                    Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnItemPickup(position, item, Vector2.Zero);
                }
                else
                {
                    bool spawned = SpawnHealthOrAmmo(itemName, position);
                    if (!spawned)
                        Console.Out.WriteLine("Could not find {0}", itemName);
                }

            }
        }

        protected bool SpawnHealthOrAmmo(string itemName, Vector2 position)
        {
            bool spawned = false;

            // Secondary ammo names report success without spawning anything, which keeps DropLoot
            // from logging them as unknown.
            if (itemName.Equals("smallSecondaryAmmo") || itemName.Equals("medSecondaryAmmo") || itemName.Equals("largeSecondaryAmmo"))
            {
                // pickup is not present, do nothing
                spawned = true;
            }
            else if (itemName.Equals("smallPrimaryAmmo"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnAmmoPickup(position, AmmoTypeEnum.Primary, AmmoRefill.AmmoSizeEnum.Small);
            }
            else if (itemName.Equals("medPrimaryAmmo"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnAmmoPickup(position, AmmoTypeEnum.Primary, AmmoRefill.AmmoSizeEnum.Medium);
            }
            else if (itemName.Equals("largePrimaryAmmo"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnAmmoPickup(position, AmmoTypeEnum.Primary, AmmoRefill.AmmoSizeEnum.Large);
            }
            else if (itemName.Equals("smallHealthPotion"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnHealthPickup(position, Vector2.Zero, HealthPotion.HealthSizeEnum.Small);
            }
            else if (itemName.Equals("medHealthPotion"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnHealthPickup(position, Vector2.Zero, HealthPotion.HealthSizeEnum.Medium);
            }
            else if (itemName.Equals("largeHealthPotion"))
            {
                spawned = true;
                Singleton<SceneManager>.Instance.CurrentScene.PickupManager.SpawnHealthPickup(position, Vector2.Zero, HealthPotion.HealthSizeEnum.Large);
            }

            // Names are matched exactly and case-sensitively; any name not listed returns false.
            return spawned;
        }

        private void ApplyAffixes(ItemTemplate itemTemplate, Item item, Random rand, float magicMod)
        {
            // NextDouble is in [0, 1), so the chance is MagicChance / magicMod: a MagicChance of
            // 0.2 gives 20% at magicMod 1, 10% at 2 and 40% at 0.5. A magicMod of 0 makes the
            // product 0, so any positive MagicChance always succeeds.
            bool generatePrefix = rand.NextDouble() * magicMod < itemTemplate.MagicChance;
            
            if (generatePrefix || FORCE_PREFIX)
            {
                // expecting no affixes on this item
                PopulatePotentialAffixes(item, true, potentialAffixWorkingList);
                // An empty candidate list adds no affix, though the roll above has still used a
                // random number.
                if (potentialAffixWorkingList.Count > 0)
                {
                    int index = rand.Next(0, potentialAffixWorkingList.Count);
                    ItemAffixTemplate template = potentialAffixWorkingList[index];
                    item.AddAffix(ItemAffix.CreateInstance(template, rand));
                }
            }

            // The suffix roll is independent of the prefix roll, so an item can end up with
            // neither, either or both.
            bool generateSuffix = rand.NextDouble() * magicMod < itemTemplate.MagicChance;
            
            if (generateSuffix || FORCE_SUFFIX)
            {
                PopulatePotentialAffixes(item, false, potentialAffixWorkingList);
                if (potentialAffixWorkingList.Count > 0)
                {
                    int index = rand.Next(0, potentialAffixWorkingList.Count);
                    ItemAffixTemplate template = potentialAffixWorkingList[index];
                    item.AddAffix(ItemAffix.CreateInstance(template, rand));
                }
            }

        }

        /// <summary>
        /// Given the type of item, the desired prefix/suffix property and the level of the item, look through
        /// all the item affix templates to see which ones qualify. The list parameter will be populated with the
        /// qualifying affix templates.
        /// </summary>
        protected void PopulatePotentialAffixes(Item item, bool prefix, List<ItemAffixTemplate> list)
        {
            list.Clear();

            foreach (KeyValuePair<string, ItemAffixTemplate> kvp in itemAffixes)
            {
                // A MaxLevel of -1 means no upper bound: a level 5 item accepts an affix with
                // MinLevel 3 and MaxLevel -1, but not one with MaxLevel 4.
                if (kvp.Value.IsPrefix == prefix && kvp.Value.MinLevel <= item.Level &&
                    (kvp.Value.MaxLevel == -1 || kvp.Value.MaxLevel >= item.Level))
                {
                    // An affix must name the item in IncludeTypes and must not name it in
                    // ExcludeTypes, so an affix with an empty IncludeTypes list never qualifies.
                    if (IsItemIncluded(item, kvp.Value) && !IsItemExcluded(item, kvp.Value))
                    {
                        list.Add(kvp.Value);
                    }
                }
            }
        }

        protected bool IsItemIncluded(Item item, ItemAffixTemplate template)
        {
            return IsItemInList(item, template.IncludeTypes);
        }

        protected bool IsItemExcluded(Item item, ItemAffixTemplate template)
        {
            return IsItemInList(item, template.ExcludeTypes);
        }

        /// <summary>
        /// Sees if the item is included in the list, based on the general encapsulation property. A melee weapon is both
        /// considered a melee and a weapon.
        /// </summary>
        protected bool IsItemInList(Item item, List<String> list)
        {
            bool isInList = false;
            foreach (String s in list)
            {
                if (s.Equals("weapon"))
                {
                    // The category words weapon, gun and melee match by the item's runtime type,
                    // and several can match the same item.
                    isInList |= item as Weapon != null;
                }
                if (s.Equals("gun"))
                {
                    isInList |= item as GunWeapon != null;
                }
                if (s.Equals("melee"))
                {
                    isInList |= item as MeleeWeapon != null;
                }
                // Any entry, category word or not, also counts when it equals BaseName exactly,
                // case included.
                if (item.BaseName.Equals(s))
                {
                    isInList = true;
                }
            }

            return isInList;
        }

        #region Level range properties
        /// <summary>
        /// The minimum level weapon that can drop
        /// </summary>
        private const int MIN_WEAPON_LEVEL = 0;
        /// <summary>
        /// The maximum level weapon that can drop
        /// </summary>
        private const int MAX_WEAPON_LEVEL = 30;
        /// <summary>
        /// The range of levels included in one loot filter.
        /// </summary>
        private const int LEVEL_RANGE = 3;
        /// <summary>
        /// The probability mass given to the loot in the filter.
        /// </summary>
        private const int WEIGHT = 1;
        #endregion

    }
}
