/*
 * Spawns and tracks the monsters on a level. LoadContent must run first: it loads the monster
 * table, fills the level distribution's template pool and resolves its boss template names, which
 * PopulateMap then reads to place bosses and then ordinary monsters within a cost budget. Every
 * spawned monster goes into one shared list; Update rebuilds a subset of living monsters near the
 * player each frame and updates only those, while HandleMonsterPostDeath scans the whole list.
 * Champions are ordinary spawns with more health and XP and one or two random attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics;
using Microsoft.Xna.Framework.Content;
using ZomDataTypes;
using FarseerPhysics.Dynamics;
using ZomLib.Monsters.MonsterAttributes;

namespace ZomLib.Monsters
{
    public class MonsterManager
    {
        #region Constants

        // Champions
        protected static float CHAMPION_HEALTH_FACTOR = 2.0f;
        protected static float CHAMPION_HEALTH_BASE_INCREASE = 20;
        /// <summary>
        /// Multiplies a champion's reward XP after the normal level-based reward is set, so a
        /// champion is worth four ordinary monsters of the same template and level.
        /// </summary>
        protected static float CHAMPION_XP_FACTOR = 4.0f;

        #endregion

        #region Private Variables

        protected List<MonsterTemplate> monsterTemplates; // List of templates that can be loaded in
        protected List<Monster> monsters; // List of loaded monsters
        /// <summary>
        /// Living monsters close enough to the player to be updated this frame; cleared and
        /// refilled at the start of every Update.
        /// </summary>
        protected List<Monster> monstersInUpdateRange;
        /// <summary>
        /// Attribute types that champions draw from, with replacement, in SpawnMonster.
        /// </summary>
        protected List<MonsterAttributeType> availableAttributes;

        /// <summary>
        /// Read-only wrapper over the live list, so it reflects later spawns and removals without
        /// letting callers change the list.
        /// </summary>
        public ReadOnlyCollection<Monster> Monsters { get { return monsters.AsReadOnly(); } }

        #endregion

        public void LoadContent(ContentManager content, LevelDistribution levelDistribution)
        {
            monsterTemplates = content.Load<List<MonsterTemplate>>(@"data\table\monsters");

            availableAttributes = new List<MonsterAttributeType>();
            availableAttributes.Add(MonsterAttributeType.ExtraFast);
            availableAttributes.Add(MonsterAttributeType.Explosive);
            availableAttributes.Add(MonsterAttributeType.ExtraStrong);
            availableAttributes.Add(MonsterAttributeType.ImmuneToProjectile);
            availableAttributes.Add(MonsterAttributeType.ExtraHealth);

            monsters = new List<Monster>();
            monstersInUpdateRange = new List<Monster>();

            // Cleared first so loading again does not add the same templates twice.
            levelDistribution.MonsterTemplates.Clear();
            // Initialize monster templates
            // If there are any names defined, use them to init list. Otherwise, use all available monsters.
            if (levelDistribution.MonsterTemplateNames.Count == 0)
            {
                foreach (MonsterTemplate monsterTemplate in monsterTemplates)
                {
                    // These three templates are left out of the default pool; they can still be
                    // spawned by naming them in the template list or as bosses.
                    if (!monsterTemplate.Name.Equals("Dr. Odious") && !monsterTemplate.Name.Equals("Devastator Prime")
                        && !monsterTemplate.Name.Equals("Fairy"))
                        levelDistribution.MonsterTemplates.Add(monsterTemplate);
                }
            }
            else
            {
                foreach (string templateName in levelDistribution.MonsterTemplateNames)
                {
                    // Blank names are skipped, but an unknown name makes GetMonsterTemplateByName
                    // throw and stops loading.
                    if (!String.IsNullOrEmpty(templateName))
                    {
                        MonsterTemplate mt = GetMonsterTemplateByName(templateName);
                        levelDistribution.MonsterTemplates.Add(mt);
                    }
                }
            }

            for (int i = 0; i < levelDistribution.BossTemplates.Count; i++)
            {
                // Boss entries with no name keep whatever Template they already had; SpawnBosses
                // skips entries whose Template is null.
                if (!String.IsNullOrEmpty(levelDistribution.BossTemplates[i].TemplateName))
                {
                    levelDistribution.BossTemplates[i].Template = GetMonsterTemplateByName(levelDistribution.BossTemplates[i].TemplateName);
                }
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; the first match wins, and no match throws
        /// instead of returning null.
        /// </summary>
        protected MonsterTemplate GetMonsterTemplateByName(string name)
        {
            foreach (MonsterTemplate monsterTemplate in monsterTemplates)
            {
                if (monsterTemplate.Name.Equals(name))
                    return monsterTemplate;
            }

            throw new Exception("Referenced monster template not found!");
        }

        internal void PopulateMap(ContentManager content, LevelDistribution dist)
        {
            // Bosses are spawned first, so they come before ordinary monsters in the shared list.
            SpawnBosses(content, dist);
            SpawnMonsters(content, dist);
        }

        public void Remove(Monster monster)
        {
            // Only the main list changes; the monster stays in the in-range list until that list
            // is rebuilt on the next Update.
            monsters.Remove(monster);
        }

        /// <summary>
        /// Spawns a monster with the specified name at the specified position. 
        /// Should only be used for debugging purposes. Does not track stat changes.
        /// </summary>
        public Monster SpawnBasicMonsterByName(string name, Vector2 position)
        {
            return SpawnBasicMonsterByName(name, position, false);
        }

        public Monster SpawnBasicMonsterByName(string name, Vector2 position, bool hasRewardXP)
        {
            MonsterTemplate mt = GetMonsterTemplateByName(name);
            // Uses the template's own base level and, unlike SpawnMonster, neither calls
            // LoadContent on the monster nor applies champion changes.
            Monster spawnedMonster = MonsterUtil.CreateInstance(mt, Core.Singleton<SceneManager>.Instance.CurrentScene.World, position, mt.BaseLevel, Core.Singleton<SceneManager>.Instance.CurrentScene.Rand);
            // Same reward formula as SpawnMonster at the base level; when false, RewardXP keeps
            // whatever CreateInstance gave it.
            if (hasRewardXP)
                spawnedMonster.RewardXP = Stats.CalcUtil.GetRewardXPFromMonsterCost(mt.BaseCost) * mt.BaseLevel * 2;
            
                monsters.Add(spawnedMonster);
            return spawnedMonster;
        }

        /// <summary>
        /// Spawns a monster at the specified position.
        /// </summary>
        protected int SpawnMonster(ContentManager content, MonsterTemplate template, int level, Vector2 position, bool isChampion, out Monster monster)
        {
            // A bossID of -1 marks an ordinary monster.
            return SpawnMonster(content, template, level, position, isChampion, -1, out monster);
        }

        protected int SpawnMonster(ContentManager content, MonsterTemplate template, int level, Vector2 position, bool isChampion, int bossID, out Monster monster)
        {
            // The returned cost is the template's base cost only; level and champion status do not
            // change what the budget is charged.
            int cost = template.BaseCost;
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;

            Monster spawnedMonster = MonsterUtil.CreateInstance(template, scene.World, position, level, scene.Rand);
            // Example: if GetRewardXPFromMonsterCost returns 5 and level is 3, RewardXP is 5 * 3 *
            // 2 = 30.
            spawnedMonster.RewardXP = Stats.CalcUtil.GetRewardXPFromMonsterCost(cost) * level * 2;
            spawnedMonster.BossID = bossID;

            if (isChampion)
            {
                spawnedMonster.IsChampion = true;
                // Health is doubled and refilled, so 50 max health becomes 100, and the reward XP
                // is multiplied by four, so 30 becomes 120.
                spawnedMonster.MaxHealth = (int)(spawnedMonster.MaxHealth * CHAMPION_HEALTH_FACTOR);
                spawnedMonster.Health = spawnedMonster.MaxHealth;
                spawnedMonster.RewardXP = (int)(spawnedMonster.RewardXP * CHAMPION_XP_FACTOR);

                // attributeLevel is a random 10 to 39, and a monster whose level exceeds it gets
                // two attributes, else one; level 10 or lower always gets one and level 40 or
                // higher always gets two.
                int attributeLevel = Core.Singleton<SceneManager>.Instance.CurrentScene.Rand.Next(10, 40);
                int numAttributes = (int)(level > attributeLevel ? 2 : 1);

                for (int i = 0; i < numAttributes; i++)
                {
                    // Picks with replacement, so both draws can be the same type; the tint ends up
                    // as that of the last attribute drawn.
                    int index = Core.Singleton<SceneManager>.Instance.CurrentScene.Rand.Next(0, availableAttributes.Count);
                    spawnedMonster.AddAttribute(availableAttributes[index]);
                    spawnedMonster.Tint = MonsterUtil.GetTintFromAttributeType(availableAttributes[index]);
                }

                foreach (MonsterAttribute attribute in spawnedMonster.Attributes)
                {
                    // Projectile immunity halves the doubled health back to its base, 100 back to
                    // 50, and the break keeps this to a single halving.
                    if (attribute is ImmuneToProjectileAttribute)
                    {
                        spawnedMonster.MaxHealth = spawnedMonster.MaxHealth / 2;
                        spawnedMonster.Health = spawnedMonster.MaxHealth;
                        break;
                    }
                }

                spawnedMonster.Name = "Superior " + spawnedMonster.Name;
            }

            // Content is loaded only after all stat and attribute changes have been made.
            spawnedMonster.LoadContent(content);

            monster = spawnedMonster;
            monsters.Add(spawnedMonster);

            return cost;
        }

        internal void Update(GameTime gameTime)
        {
            // The in-range list is rebuilt before updating, so monsters that died or moved out of
            // range since the last frame are skipped.
            UpdateMonstersInRangeList();

            foreach (Monster m in monstersInUpdateRange)
            {
                m.Update(gameTime);
            }
        }

        protected void UpdateMonstersInRangeList()
        {
            monstersInUpdateRange.Clear();

            foreach (Monster m in monsters)
            {
                if (m.IsAlive)
                {
                    // Squared distance avoids a square root; 1600 is 40 squared, so only monsters
                    // within 40 world units of the player are updated.
                    float distSqr = (m.Fixture.Body.Position - Core.Singleton<SceneManager>.Instance.CurrentScene.Player.Position).LengthSquared();

                    if (distSqr < 1600f)
                    {
                        monstersInUpdateRange.Add(m);
                    }
                }
            }
        }

        public void HandleMonsterPostDeath()
        {
            // Walks every monster, not just those in range, so deaths far from the player are
            // still handled.
            foreach (Monster m in monsters)
            {
                if (m.JustDied)
                    m.HandlePostDeath();
            }
        }

        protected void SpawnMonsters(ContentManager content, LevelDistribution dist)
        {
            // A zero or negative budget spawns no ordinary monsters.
            if (dist.Budget > 0)
            {
                Random rand = Core.Singleton<SceneManager>.Instance.CurrentScene.Rand;
                Map map = Core.Singleton<SceneManager>.Instance.CurrentScene.Map;

                // Copy list
                List<MonsterTemplate> tempList = new List<MonsterTemplate>();
                // Works on a copy so that removing picked templates does not change the
                // distribution's own list.
                for (int i = 0; i < dist.MonsterTemplates.Count; i++)
                {
                    tempList.Add(dist.MonsterTemplates[i]);
                }

                // First select random monster templates
                List<MonsterTemplate> selectedTemplates = new List<MonsterTemplate>();
                // The upper bound of Next is exclusive, hence the +1 to include
                // MaxNumMonsterTypes; the count is then capped at the number of templates
                // available.
                int numToSelect = rand.Next(dist.MinNumMonsterTypes, dist.MaxNumMonsterTypes + 1);
                numToSelect = Math.Min(numToSelect, tempList.Count);

                for (int i = 0; i < numToSelect; i++)
                {
                    // Each pick is removed from the copy, so the same template is never chosen
                    // twice.
                    MonsterTemplate mt = tempList[rand.Next(0, tempList.Count)];
                    selectedTemplates.Add(mt);
                    tempList.Remove(mt);
                }

                // Next select random base level
                if (selectedTemplates.Count > 0)
                {
                    // Budget is split evenly with integer division; 100 over three types gives
                    // each 33, and the remaining 1 is never spent.
                    int budget = dist.Budget / selectedTemplates.Count;
                    int[] numLeft = new int[selectedTemplates.Count];

                    for (int i = 0; i < selectedTemplates.Count; i++)
                    {
                        // Each type gets its own random level in the inclusive BaseLevelMin to
                        // BaseLevelMax range.
                        int baseLevel = rand.Next(dist.BaseLevelMin, dist.BaseLevelMax + 1);
                        numLeft[i] = SpawnMonstersByTemplate(content, map, budget, selectedTemplates[i], baseLevel, dist.ChampionPercentage);
                    }
                }
            }
        }

        private void SpawnBosses(ContentManager content, LevelDistribution dist)
        {
            Random rand = Core.Singleton<SceneManager>.Instance.CurrentScene.Rand;
            Map map = Core.Singleton<SceneManager>.Instance.CurrentScene.Map;

            for (int i = 0; i < dist.BossTemplates.Count; i++)
            {
                // Entries with no resolved template or a count of zero or less are skipped.
                if (dist.BossTemplates[i].Template != null && dist.BossTemplates[i].Num > 0)
                {
                    // Boss entry i uses the BossSpawn cells whose ExtraData is i + 1 and spawns at
                    // the template's base level.
                    SpawnBossByTemplate(content, map, i + 1, dist.BossTemplates[i].Num, dist.BossTemplates[i].Template, dist.BossTemplates[i].Template.BaseLevel);
                }
            }
        }

        private void SpawnBossByTemplate(ContentManager content, Map map, int spawnPointIndex, int numToSpawn, MonsterTemplate template, int baseLevel)
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;

            List<Cell> bossSpawnCells = map.GetCellsByType(Cell.CellTypeEnum.BossSpawn);

            int numBossSpawnCells = bossSpawnCells.Count;
            // Removes cells that belong to other boss entries, iterating backwards so RemoveAt
            // does not shift items not yet visited.
            for (int i = numBossSpawnCells - 1; i >= 0; i--)
            {
                if (bossSpawnCells[i].ExtraData != spawnPointIndex)
                    bossSpawnCells.RemoveAt(i);
            }

            int numSpawned = 0;
            for (int i = 0; i < numToSpawn; i++)
            {
                // Stops once every matching cell holds a boss; the remaining bosses go to the
                // fallback below.
                if (bossSpawnCells.Count <= 0)
                    break;

                int num = scene.Rand.Next(0, bossSpawnCells.Count);
                Monster monster;
                // Placed on the cell centre, never as a champion, with the spawn point index as
                // its boss ID, and then reported to the map.
                SpawnMonster(content, template, baseLevel, bossSpawnCells[num].Center, false, spawnPointIndex, out monster);
                map.ReportBossSpawn(monster);
                numSpawned++;
                Console.Out.WriteLine("Spawning Boss {0} at pos {1}", template.Name, bossSpawnCells[num].Center);
                // Each tagged boss cell is used at most once.
                bossSpawnCells.RemoveAt(num);
            }

            // Bosses that did not fit on tagged cells go to random floor cells outside the
            // player's starting room; these get boss ID -1 and are not reported to the map.
            if (numSpawned < numToSpawn)
            {
                List<Cell> floorCells = map.GetCellsByType(Cell.CellTypeEnum.Floor);
                Vector2 spawnPoint = map.GetPlayerSpawnPoint(Core.Singleton<SceneManager>.Instance.WentDownStairs);
                List<Cell> spawnRoomCells = map.GetCellsInRoom(spawnPoint);

                foreach (Cell c in spawnRoomCells)
                {
                    floorCells.Remove(c);
                }

                // Floor cells are not removed here, so two fallback bosses can land on the same
                // cell.
                for (int i = numSpawned; i < numToSpawn; i++)
                {
                    int num = scene.Rand.Next(0, floorCells.Count);
                    Monster monster;
                    SpawnMonster(content, template, baseLevel, floorCells[num].Center, false, out monster);
                    numSpawned++;
                    Console.Out.WriteLine("Spawning Boss {0} at pos {1}", template.Name, floorCells[num].Center);
                }
            }
        }

        /// <summary>
        /// Populates the map with as many monsters as the budget affords
        /// </summary>
        private int SpawnMonstersByTemplate(ContentManager content, Map map, int budget, MonsterTemplate monsterTemplate, int baseLevel, float championPercentage)
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;
            // Create available spawn points
            List<Cell> spawnCells = map.GetCellsByType(Cell.CellTypeEnum.Floor);
            // The player's starting room is excluded so no monster spawns where the player
            // appears.
            Vector2 spawnPoint = map.GetPlayerSpawnPoint(Core.Singleton<SceneManager>.Instance.WentDownStairs);
            List<Cell> spawnRoomCells = map.GetCellsInRoom(spawnPoint);

            // Remove those cells from standard spawn location
            foreach (Cell c in spawnRoomCells)
            {
                spawnCells.Remove(c);
            }

            // Next spawn monsters
            int total = 0;
            // Each spawn is charged the template's base cost until the budget runs out, and the
            // last one may overshoot: with 33 and a cost of 10, four monsters spawn and the budget
            // ends at -7. Cells are reused, so several monsters can share one cell.
            while (budget > 0 && spawnCells.Count > 0)
            {
                // NextDouble is in [0, 1), so a championPercentage of 0.1 makes about one in ten a
                // champion, 0 makes none and 1 makes all.
                bool isChampion = scene.Rand.NextDouble() < championPercentage;
                int num = scene.Rand.Next(0, spawnCells.Count);
                // Random offset from minus half to plus half the cell size on each axis, so
                // monsters on the same cell do not stack exactly.
                Vector2 offSet = new Vector2(-map.CellWidth / 2f, -map.CellHeight / 2f) + new Vector2((float)scene.Rand.NextDouble() * map.CellWidth, (float)scene.Rand.NextDouble() * map.CellHeight);

                Monster monster;
                int cost = SpawnMonster(content, monsterTemplate, baseLevel, spawnCells[num].Center + offSet, isChampion, out monster);
                budget -= cost;
                total++;
            }

            return total;
        }
    }
}
