/*
 * Places gameplay props and decorative decals onto an already generated Map by converting marked
 * cells. Each placement routine gathers candidate cells with GetCellsByType and picks among them
 * with the shared Random. It then creates a prop or decal at the cell centre and usually sets the
 * chosen cell to Filled, so later queries skip it. LoadContent must run first, because it fills
 * the message and decal tables that AddProps and AddDecorations read. AddProps runs its passes in
 * a fixed order, so earlier passes claim cells before later ones look for free floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using ZomDataTypes;
using ZomLib.Level.Props;
using Microsoft.Xna.Framework.Content;

namespace ZomLib.Level
{
    public class MapPopulator
    {
        /// <summary>
        /// Every random choice in this class draws from this one generator, so the same seed with
        /// the same sequence of calls reproduces the same layout.
        /// </summary>
        protected Random rand;

        /// <summary>
        /// Terminal messages keyed by floor number; AddComputers removes entries from these lists
        /// as it uses them.
        /// </summary>
        protected Dictionary<int, List<ComputerMessage>> computerMessages;
        /// <summary>
        /// Decal definitions keyed by level theme; a theme with no entry gets no decals.
        /// </summary>
        protected Dictionary<ThemeEnum, List<StaticDecalDefinition>> staticDecals;

        public MapPopulator(Random rand)
        {
            this.rand = rand;
        }

        /// <summary>
        /// Both tables stay null until this runs, and the Add methods dereference them, so call
        /// this before AddProps or AddDecorations.
        /// </summary>
        public void LoadContent(ContentManager content, int floorNumber)
        {            
            computerMessages = content.Load<Dictionary<int, List<ComputerMessage>>>("data\\misc\\messages");
            staticDecals = content.Load<Dictionary<ThemeEnum, List<StaticDecalDefinition>>>("data\\table\\staticDecals");
        }


        /// <summary>
        /// Tries half of the wall cells that do not touch a door or boss door. The count is
        /// truncated, so 36 candidates give 18 attempts and 7 give 3. Each attempt picks a random
        /// remaining cell and asks GetStaticDecal for a definition matching its corner shape. The
        /// cell is then removed whether or not a definition fitted, so no cell gets two decals and
        /// the returned count can fall below the number of attempts.
        /// </summary>
        protected int AddStaticWallsDecals(Map map, LevelDistribution levelDistribution)
        {
            float percentChance = 0.5f;
            List<Cell> wallCells = GetCellsByType(map, Cell.CellTypeEnum.Wall);
            //Filter out cells that touch doors
            for (int i = wallCells.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so that RemoveAt never shifts a cell still to be
                // checked; break stops at the first door neighbour found.
                List<Cell> n = map.GetCellNeighbours(wallCells[i]);
                foreach (Cell nc in n)
                {
                    if (nc.CellType == Cell.CellTypeEnum.Door || nc.CellType == Cell.CellTypeEnum.BossDoor)
                    {
                        wallCells.RemoveAt(i);
                        break;
                    }
                }
            }
            int num = (int)(percentChance * wallCells.Count);

            int decalsSpawned = 0;

            // GetStaticDecal indexes the table by theme directly, so this check is what makes a
            // theme without decals place nothing and return 0.
            if (staticDecals.ContainsKey(levelDistribution.Theme))
            {
                for (int i = 0; i < num; i++)
                {
                    if (wallCells.Count > 0)
                    {
                        int cellIndex = rand.Next(0, wallCells.Count);

                        StaticDecalDefinition def = GetStaticDecal(levelDistribution.Theme, wallCells[cellIndex]);

                        if (def != null)
                        {
                            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddStaticDecal(def, wallCells[cellIndex].Center);
                            decalsSpawned++;
                        }

                        wallCells.RemoveAt(cellIndex);                        
                    }
                }
            }


            return decalsSpawned;
        }

        /// <summary>
        /// Same procedure as the wall pass, but over Floor cells at 20% and without the door
        /// filter; 250 floor cells give 50 attempts. GetStaticDecal offers floor cells only
        /// definitions marked ValidOnFloor.
        /// </summary>
        protected int AddStaticFloorDecals(Map map, LevelDistribution levelDistribution)
        {
            float percentChance = 0.2f;
            List<Cell> wallCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
            int num = (int)(percentChance * wallCells.Count);

            int decalsSpawned = 0;

            if (staticDecals.ContainsKey(levelDistribution.Theme))
            {
                for (int i = 0; i < num; i++)
                {
                    if (wallCells.Count > 0)
                    {
                        int cellIndex = rand.Next(0, wallCells.Count);

                        StaticDecalDefinition def = GetStaticDecal(levelDistribution.Theme, wallCells[cellIndex]);

                        if (def != null)
                        {
                            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddStaticDecal(def, wallCells[cellIndex].Center);
                            decalsSpawned++;
                        }

                        wallCells.RemoveAt(cellIndex);
                    }
                }
            }

            return decalsSpawned;
        }

        /// <summary>
        /// Collects the theme's definitions that fit this cell and returns one at random, or null
        /// when none fit. Floor cells accept only ValidOnFloor definitions. Wall cells accept only
        /// the others, and only when the cell's corner flags share a bit with ValidCornerTypes,
        /// share none with InvalidCornerTypes and contain every bit of RequiredCornerTypes. Cells
        /// of any other type never match.
        /// </summary>
        protected StaticDecalDefinition GetStaticDecal(ThemeEnum theme, Cell cell)
        {
            StaticDecalDefinition def = null;

            List<StaticDecalDefinition> defs = staticDecals[theme];

            List<StaticDecalDefinition> validDefs = new List<StaticDecalDefinition>();
            foreach (StaticDecalDefinition d in defs)
            {
                if (d.ValidOnFloor && cell.CellType == Cell.CellTypeEnum.Floor)
                    validDefs.Add(d);

                // Example: a wall with corner North|East fits a definition valid on North, invalid
                // on South and requiring East, but it is rejected if that definition also requires
                // West.
                if (!d.ValidOnFloor && cell.CellType == Cell.CellTypeEnum.Wall &&
                        ((cell.Corner & d.ValidCornerTypes) != CornerType.None) &&
                        ((cell.Corner & d.InvalidCornerTypes) == CornerType.None) &&
                        ((cell.Corner & d.RequiredCornerTypes) == d.RequiredCornerTypes))
                    validDefs.Add(d);
            }

            if (validDefs.Count > 0)
            {
                def = validDefs[rand.Next(0, validDefs.Count)];
            }

            return def;
        }



        /// <summary>
        /// Both passes only add decals and leave cell types unchanged, so running walls before
        /// floors does not change which cells qualify.
        /// </summary>
        public void AddDecorations(Map map, LevelDistribution dist)
        {
            AddStaticWallsDecals(map, dist);
            AddStaticFloorDecals(map, dist);
        }

        public void AddProps(Map map, int floorNumber, bool isFirstFloor, bool isLastFloor, LevelDistribution dist)
        {
            // Floors above 20 reuse floor-20 values for computers, containers and crate loot, so
            // floor 25 becomes 20 while floor 7 stays 7. Stairs and the densities taken from dist
            // are not affected.
            int boundedFloorNumber = Math.Min(floorNumber, 20);
            AddStairs(map, isFirstFloor, isLastFloor);
            
            AddComputers(map, boundedFloorNumber);
            AddContainers(map, boundedFloorNumber, dist.MinContainers, dist.MaxContainers, dist.BoobyTrapChance, Container.ContainerTypeEnum.Misc);
            AddContainers(map, boundedFloorNumber, dist.MinAmmo, dist.MaxAmmo, dist.BoobyTrapChance, Container.ContainerTypeEnum.Ammo);
            AddContainers(map, boundedFloorNumber, dist.MinHealth, dist.MaxHealth, dist.BoobyTrapChance, Container.ContainerTypeEnum.Health);
            AddContainers(map, boundedFloorNumber, dist.MinWeapon, dist.MaxWeapon, dist.BoobyTrapChance, Container.ContainerTypeEnum.Weapon);
            // Passing 1 and 1 makes rand.Next(1, 1) return 1, so exactly one super container is
            // placed when any PotentialSuperContainer cell exists.
            AddSuperContainers(map, boundedFloorNumber, 1, 1);

            // Spikes run before barrels and crates and mark their cells Filled, so those later
            // passes never choose a spike cell.
            AddFloorSpikes(map, dist.FloorSpikeDensity);
            AddBarrels(map, dist.MinBarrels, dist.MaxBarrels);
            AddCrates(map, boundedFloorNumber, dist.CrateDensity);
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so min 2 and max 5 give 2, 3 or 4 barrels. Barrels
        /// leave the cell as Floor, so one cell can receive several barrels.
        /// </summary>
        private int AddBarrels(Map map, int min, int max)
        {
            List<Cell> floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
            int num = rand.Next(min, max);

            int propsSpawned = 0;
            for (int i = 0; i < num; i++)
            {
                if (floorCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, floorCells.Count);
                    Cell c = floorCells[cellIndex];

                    // Random point inside the cell: each axis spans minus half to plus half the
                    // cell size around the centre, for example -32 to 32 for a 64-wide cell.
                    Microsoft.Xna.Framework.Vector2 offsetVector = new Microsoft.Xna.Framework.Vector2(-map.CellWidth / 2f, -map.CellHeight / 2f) + new Microsoft.Xna.Framework.Vector2((float)rand.NextDouble() * map.CellWidth, (float)rand.NextDouble() * map.CellHeight);

                    Barrel b = new Barrel(c.Center + offsetVector);
                    map.PropList.Add(b);

                    floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
                    propsSpawned++;
                }
            }

            return propsSpawned;
        }

        /// <summary>
        /// Places percentChance times the current floor cell count, truncated, so 0.05 over 300
        /// cells gives 15 crates. Like barrels, crates are offset within the cell and do not fill
        /// it.
        /// </summary>
        private int AddCrates(Map map, int floorNumber, float percentChance)
        {
            List<Cell> floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
            int num = (int)(percentChance * floorCells.Count);

            int propsSpawned = 0;
            for (int i = 0; i < num; i++)
            {
                if (floorCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, floorCells.Count);
                    Cell c = floorCells[cellIndex];

                    Microsoft.Xna.Framework.Vector2 offsetVector = new Microsoft.Xna.Framework.Vector2(-map.CellWidth / 2f, -map.CellHeight / 2f) + new Microsoft.Xna.Framework.Vector2((float)rand.NextDouble() * map.CellWidth, (float)rand.NextDouble() * map.CellHeight);

                    Crate crate = new Crate(c.Center + offsetVector);
                    // Loot table name built from the bounded floor number, so floor 7 gives
                    // CrateFloor7.
                    crate.TreasureClass = "CrateFloor" + floorNumber;
                    map.PropList.Add(crate);

                    floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
                    propsSpawned++;
                }
            }

            return propsSpawned;
        }

        /// <summary>
        /// Each spike fills its cell, and the floor list is rebuilt, so a cell holds at most one
        /// spike and the target is computed from the floor count before any spike is placed.
        /// </summary>
        private int AddFloorSpikes(Map map, float percentChance)
        {
            List<Cell> floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
            int num = (int)(percentChance * floorCells.Count);

            int propsSpawned = 0;
            for (int i = 0; i < num; i++)
            {
                if (floorCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, floorCells.Count);
                    Cell c = floorCells[cellIndex];
                    c.CellType = Cell.CellTypeEnum.Filled;
                    FloorSpike fs = new FloorSpike(c.Center, 30);
                    map.PropList.Add(fs);

                    floorCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);
                    propsSpawned++;
                }
            }

            return propsSpawned;
        }



        /// <summary>
        /// Fills up to num random PotentialSuperContainer cells with Super containers and marks
        /// each one Filled. Any marked cells left over are then turned into PotentialContainer, so
        /// no PotentialSuperContainer cells remain afterwards. AddProps calls this after its
        /// regular container passes.
        /// </summary>
        protected int AddSuperContainers(Map map, int floorNumber, int min, int max)
        {
            List<Cell> containerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialSuperContainer);
            int num = rand.Next(min, max);

            int propsSpawned = 0;
            for (int i = 0; i < num; i++)
            {
                if (containerCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, containerCells.Count);
                    Cell c = containerCells[cellIndex];
                    c.CellType = Cell.CellTypeEnum.Filled;
                    Container cont = new Container(c.Center, floorNumber, Container.ContainerTypeEnum.Super);
                    map.PropList.Add(cont);

                    containerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialSuperContainer);
                    propsSpawned++;
                }
            }

            //Remaining potential super container cells become regular potential container cells
            containerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialSuperContainer);
            foreach (Cell c in containerCells)
                c.CellType = Cell.CellTypeEnum.PotentialContainer;

            return propsSpawned;
        }

        /// <summary>
        /// Places min to max - 1 containers of one type. It uses PotentialContainer cells first and
        /// turns to plain floor cells only for the shortfall. Every placed container fills its
        /// cell.
        /// </summary>
        protected int AddContainers(Map map, int floorNumber, int min, int max, float trapChance, Container.ContainerTypeEnum containerType)
        {
            List<Cell> containerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialContainer);
            int num = rand.Next(min, max);

            int propsSpawned = 0;
            for (int i = 0; i < num; i++)
            {
                if (containerCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, containerCells.Count);                    
                    Cell c = containerCells[cellIndex];
                    c.CellType = Cell.CellTypeEnum.Filled;
                    Container cont = new Container(c.Center, floorNumber, containerType);
                    // A fresh draw per container: trapChance 0 never traps, 1 always traps, and
                    // 0.25 traps about one in four.
                    bool boobyTrapped = (float)rand.NextDouble() < trapChance;
                    cont.BoobyTrapped = boobyTrapped;
                    map.PropList.Add(cont);

                    containerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialContainer);
                    propsSpawned++;
                }
            }

            //If we couldn't find enough containers to fit, let's search the floor for valid cells
            if (propsSpawned < num)
            {
                // Example: num 4 with a single PotentialContainer cell places 1 above and tries
                // the remaining 3 here on floor cells.
                containerCells = GetCellsByType(map, Cell.CellTypeEnum.Floor);

                //Filter out cells with exactly two floor neighbours
                for (int i = containerCells.Count - 1; i >= 0; i--)
                {
                    // doorNum counts Floor neighbours only; cells with exactly two are dropped,
                    // and any other count keeps the cell.
                    List<Cell> neighbours = map.GetCellNeighbours(containerCells[i]);
                    int doorNum = 0;
                    for (int j = 0; j < neighbours.Count; j++)
                    {
                        if (neighbours[j].CellType == Cell.CellTypeEnum.Floor)
                            doorNum++;
                    }

                    if (doorNum == 2)
                        containerCells.RemoveAt(i);
                }

                // Starting at propsSpawned keeps the total number of attempts across both loops at
                // num.
                for (int i = propsSpawned; i < num; i++)
                {
                    if (containerCells.Count > 0)
                    {
                        int cellIndex = rand.Next(0, containerCells.Count);
                        Cell c = containerCells[cellIndex];
                        c.CellType = Cell.CellTypeEnum.Filled;
                        Container cont = new Container(c.Center, floorNumber, containerType);
                        bool boobyTrapped = (float)rand.NextDouble() < trapChance;
                        cont.BoobyTrapped = boobyTrapped;
                        map.PropList.Add(cont);

                        containerCells.RemoveAt(cellIndex);
                        propsSpawned++;
                    }
                }
            }

            return propsSpawned;
        }

        /// <summary>
        /// Runs only when the message table has an entry for this floor. It tries 2 to 5 terminals,
        /// stopping early when PotentialComputer cells or unused messages run out, and each
        /// terminal fills its cell.
        /// </summary>
        protected int AddComputers(Map map, int floorNumber)
        {
            int propsSpawned = 0;
            if (computerMessages.ContainsKey(floorNumber))
            {
                List<Cell> computerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialComputer);
                List<ComputerMessage> messages = computerMessages[floorNumber];
                int num = rand.Next(2, 6);

                for (int i = 0; i < num; i++)
                {
                    if (computerCells.Count > 0 && messages.Count > 0)
                    {
                        int messageIndex = rand.Next(0, messages.Count);
                        int cellIndex = rand.Next(0, computerCells.Count);
                        Cell c = computerCells[cellIndex];
                        c.CellType = Cell.CellTypeEnum.Filled;

                        ComputerProp p = new ComputerProp(c.Center);
                        p.Message = messages[messageIndex];
                        // Removing the message stops two terminals from sharing it. This edits the
                        // list held in computerMessages, so the message is also gone for later
                        // calls on this instance.
                        messages.RemoveAt(messageIndex);
                        map.PropList.Add(p);

                        computerCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialComputer);
                        propsSpawned++;
                    }
                }
            }

            return propsSpawned;
        }

        /// <summary>
        /// The first floor gets no up stair and the last floor no down stair; a floor that is both
        /// gets neither.
        /// </summary>
        protected void AddStairs(Map map, bool isFirstFloor, bool isLastFloor)
        {
            bool addUp = !isFirstFloor;
            bool addDown = !isLastFloor;

            if (addUp)
                PlaceStair(map, Stair.StairType.Up);

            if (addDown)
                PlaceStair(map, Stair.StairType.Down);
        }
        /// <summary>
        /// Chooses stair cells in three tiers. Every cell already typed StairUp or StairDown for
        /// this direction gets a stair. Failing that, one random PotentialStair cell is used, and
        /// failing that, one random Floor cell. If none exist, no stair is placed. Used cells
        /// become Filled, so the later down call cannot reuse the up stair's cell.
        /// </summary>
        private void PlaceStair(Map map, Stair.StairType stairType)
        {
            bool placedStair = false;
            if (stairType == Stair.StairType.Up)
            {
                List<Cell> stairCells = GetCellsByType(map, Cell.CellTypeEnum.StairUp);
                foreach (Cell c in stairCells)
                {
                    c.CellType = Cell.CellTypeEnum.Filled;
                    map.PropList.Add(new Stair(c.Center, Stair.StairType.Up));
                    placedStair = true;
                    Console.WriteLine("Placed definite Stair.Up at {0}", c.Center);
                }
            }
            else if (stairType == Stair.StairType.Down)
            {
                List<Cell> stairCells = GetCellsByType(map, Cell.CellTypeEnum.StairDown);
                foreach (Cell c in stairCells)
                {
                    c.CellType = Cell.CellTypeEnum.Filled;
                    map.PropList.Add(new Stair(c.Center, Stair.StairType.Down));
                    placedStair = true;
                    Console.WriteLine("Placed definite Stair.Down at {0}", c.Center);
                }
            }

            if (!placedStair)
            {
                List<Cell> potentialStairCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialStair);
                if (potentialStairCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, potentialStairCells.Count);
                    Cell c = potentialStairCells[cellIndex];
                    c.CellType = Cell.CellTypeEnum.Filled;
                    map.PropList.Add(new Stair(c.Center, stairType));
                    placedStair = true;
                }
            }
            if (!placedStair)
            {
                List<Cell> floorCells = map.GetCellsByType(Cell.CellTypeEnum.Floor);
                if (floorCells.Count > 0)
                {
                    int cellIndex = rand.Next(0, floorCells.Count);
                    Cell c = floorCells[cellIndex];
                    c.CellType = Cell.CellTypeEnum.Filled;
                    map.PropList.Add(new Stair(c.Center, stairType));
                    placedStair = true;
                }
            }
        }

        /// <summary>
        /// Puts one SpawnPoint on a random PotentialSpawnPoint cell and fills it, or does nothing
        /// when no such cell exists.
        /// </summary>
        private void PlaceSpawn(Map map)
        {
            List<Cell> potentialSpawnCells = GetCellsByType(map, Cell.CellTypeEnum.PotentialSpawnPoint);
            if (potentialSpawnCells.Count > 0)
            {
                int cellIndex = rand.Next(0, potentialSpawnCells.Count);
                Cell c = potentialSpawnCells[cellIndex];
                c.CellType = Cell.CellTypeEnum.Filled;
                map.PropList.Add(new SpawnPoint(c.Center));
            }

        }

        /// <summary>
        /// Scans the grid column by column and returns a new list. Removing from that list leaves
        /// the map untouched, but its entries are the map's own Cell objects, so setting CellType
        /// on one changes the map and the next query.
        /// </summary>
        protected List<Cell> GetCellsByType(Map map, Cell.CellTypeEnum cellType)
        {
            List<Cell> l = new List<Cell>();

            for (int i = 0; i < map.NumCellsX; i++)
            {
                for (int j = 0; j < map.NumCellsY; j++)
                {
                    if (map.Cells[i, j].CellType == cellType)
                        l.Add(map.Cells[i, j]);
                }
            }

            return l;
        }
    }
}
