/*
 * Collects everything needed to generate one level: map and script names, theme, size, counts and
 * densities of placed objects, and the monster budget and pool. Monster and boss templates are
 * listed by name for serialization. The matching MonsterTemplate objects sit in fields the content
 * serializer ignores, so after loading they are empty or null until code fills them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace ZomDataTypes
{
    public class LevelDistribution
    {
        public class BossData
        {
            public string TemplateName;
            public int Num;

            /// <summary>
            /// Not read from content, so it stays null until it is set from TemplateName.
            /// </summary>
            [ContentSerializerIgnoreAttribute]
            public MonsterTemplate Template;
        }

        #region Fields

        public int Level;
        public string RoomTemplateFileName;
        public string MapLoaderFunctionName;
        public string LevelScriptName;
        public ThemeEnum Theme;
        public String MusicCueName1;
        public int Width;
        public int Height;
        public bool NightMode;
        public int MinBarrels;
        public int MaxBarrels;
        public float CrateDensity;
        public float BoobyTrapChance;
        public int MinContainers;
        public int MaxContainers;
        public int MinAmmo;
        public int MaxAmmo;
        public int MinHealth;
        public int MaxHealth;
        public int MinWeapon;
        public int MaxWeapon;
        public float FloorSpikeDensity;

        public int Budget;
        public int BaseLevelMin;
        public int BaseLevelMax;
        public float ChampionPercentage;
        public int MinNumMonsterTypes;
        public int MaxNumMonsterTypes;
        public List<string> MonsterTemplateNames;
        public List<BossData> BossTemplates;

        [ContentSerializerIgnoreAttribute]
        public List<MonsterTemplate> MonsterTemplates;

        #endregion

        /// <summary>
        /// Creates all three lists so none is null, including MonsterTemplates, which content
        /// loading never fills.
        /// </summary>
        public LevelDistribution()
        {
            MonsterTemplateNames = new List<string>();
            MonsterTemplates = new List<MonsterTemplate>();
            BossTemplates = new List<BossData>();
        }
    }
}
