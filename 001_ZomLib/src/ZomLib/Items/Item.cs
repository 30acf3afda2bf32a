/*
 * Base for items whose display name is rebuilt from a base name and a list of affixes, with
 * prefixes before the base name and suffixes after it, each group kept in list order.
 */
using System;
using System.Collections.Generic;
using ZomLib.Weapons;
using ZomDataTypes;
using Core;

namespace ZomLib.Items
{
    public abstract class Item
    {
        protected string baseName;
        protected string fullName;

        public string BaseName { 
            get { return baseName; }
            set { baseName = value; UpdateName(); }
        }
        public string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }
        
        public int Level;
        public string IconTextureName;
        public List<ItemAffix> Affixes;

        public Item()
        {
            Affixes = new List<ItemAffix>();
        }

        public void AddAffix(ItemAffix affix)
        {
            Affixes.Add(affix);
            // The affix is already in the list when OnAdd runs, and the name is rebuilt
            // afterwards.
            affix.OnAdd(this);
            UpdateName();
        }

        /// <summary>
        /// Prefix "Rusty", base "Axe" and suffix "of Doom" give "Rusty Axe of Doom"; with no
        /// affixes the result equals the base name. A value set through FullName lasts only until
        /// the next rebuild.
        /// </summary>
        protected void UpdateName()
        {
            fullName = String.Empty;
            foreach (ItemAffix itemAffix in Affixes)
            {
                if (itemAffix.IsPrefix)
                {
                    fullName += itemAffix.Name + " ";
                }
            }

            fullName += baseName;

            foreach (ItemAffix itemAffix in Affixes)
            {
                if (!itemAffix.IsPrefix)
                {
                    fullName += " " + itemAffix.Name;
                }
            }
        }

        public static Item CreateInstance(ItemTemplate template, Random rand)
        {
            Item item = null;

            // Any template that is not a WeaponTemplate yields null.
            if (template is WeaponTemplate)
            {
                item = Weapon.CreateInstance(template, rand);
            }

            return item;
        }

    }
}
