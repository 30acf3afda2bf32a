/*
 * Builds an item affix from a template by rolling each effect's value at random, and applies the
 * affix's effects when it is attached to an item. Only the Piercing effect changes anything, and
 * only on guns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using Core;
using ZomDataTypes;
using ZomLib.Weapons;
using ZomLib.Items;

namespace ZomLib.Items
{
	public class ItemAffix
	{
		public string Name;
		public List<ModData> Effects;
		public bool IsPrefix;

		public ItemAffix()
		{
			Effects = new List<ModData>();
		}

		/// <summary>
		/// Called when an item is created with this affix.
		/// </summary>
		public virtual void OnAdd(Item item)
		{
			foreach (ModData data in this.Effects)
			{
				ItemAffixTypeEnum affixType = data.AffixType;

				switch (affixType)
				{
					case ItemAffixTypeEnum.Piercing:
						if (item is GunWeapon)
						{
							((GunWeapon)item).Piercing = true;
						}
						break;
				}
			}
		}

		public static ItemAffix CreateInstance(ItemAffixTemplate itemAffixTemplate, Random rand)
		{
			ItemAffix instance = new ItemAffix();
			instance.Name = itemAffixTemplate.Name;
			ModData mod;

			foreach (ModDataTemplate modData in itemAffixTemplate.Effects)
			{
				mod = new ModData();
				mod.AffixType = modData.AffixType;
				// Negative ranges whose MaxVal lies below MinVal are rolled with MaxVal as the lower
				// bound; e.g. MinVal -5 and MaxVal -10 give Next(-10, -4), a value from -10 to -5.
				// Random.Next throws if the first bound exceeds the second.
				if (modData.MinVal < 0 && modData.MaxVal < modData.MinVal)
				{
					mod.Val = rand.Next(modData.MaxVal, modData.MinVal + 1);
				}
				else
				{
					mod.Val = rand.Next(modData.MinVal, modData.MaxVal + 1);
				}
				instance.Effects.Add(mod);
			}
			instance.IsPrefix = itemAffixTemplate.IsPrefix;

			return instance;
		}
	}
}
