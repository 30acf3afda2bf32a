/*
 * A rectangular grid of cells, indexed [x, y], that is filled from a text layout, turned into
 * static physics bodies and props, and then queried for positions and rooms. The expected order is
 * CreateFromString, then assigning World, then LoadContent. LoadContent adds wall and floor bodies
 * and door props for each cell, computes wall corner flags from neighbouring walls, and loads the
 * content of those bodies and of all props. Cell x, y is centred at world position (x * CellWidth,
 * y * CellHeight). The world-to-cell lookup, the stair and spawn searches, the neighbour queries
 * and the room flood fill all rely on that mapping.
 */
namespace ZomLib
{
    using System;
    using System.Collections.Generic;
    using Core;
    using FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using SpriteSheetRuntime;
    using ZomLib.Level;
    using ZomLib.Level.Props;
    using ZomLib.Monsters;

    /// <summary>
    /// Represents a map in the game, as a grid of cells each made of impassable floors, walls,
    /// or ramps
    /// </summary>
    public class Map
    {
        /// <summary>
        /// The cells within this map
        /// </summary>
        protected Cell[,] cells;

        /// <summary>
        /// The associated physics world
        /// </summary>
        protected FarseerPhysics.Dynamics.World world;

        /// <summary>
        /// The number of cells on the x axis
        /// </summary>
        protected int numCellsX;

        /// <summary>
        /// The number of cells on the y axis
        /// </summary>
        protected int numCellsY;

        /// <summary>
        /// The width of the cells (should be square)
        /// </summary>
        protected float cellWidth = 6.0f;

        /// <summary>
        /// The height of a single cell (should be square)
        /// </summary>
        protected float cellHeight = 6.0f;

        /// <summary>
        /// Index of what floor texture everything uses
        /// </summary>
        protected SpriteSheet floorSpriteSheet;
        /// <summary>
        /// Index of the floor texture on sprite sheet
        /// </summary>
        protected string floorSpriteSheetIndex;

        /// <summary>
        /// The lights that the map contains.
        /// </summary>
        protected List<MapLight> lights;

        /// <summary>
        /// The props placed in the map
        /// </summary>
        protected List<Prop> propList;

        /// <summary>
        /// Gets the list of cells in this map
        /// </summary>
        public Cell[,] Cells
        {
            // Returns the live array, so changes made through it change the map.
            get { return this.cells; }
        }

        /// <summary>
        /// Gets or sets an element of cells
        /// </summary>
        /// <param name="point">The cell index to get</param>
        /// <returns>The cell element</returns>
        public Cell this[Point point]
        {
            get
            {
                // No bounds check is made here; an index outside the grid throws from the array.
                return this.cells[point.X, point.Y];
            }

            set
            {
                this.cells[point.X, point.Y] = value;
            }
        }

        /// <summary>
        /// Gets or sets an element of cells
        /// </summary>
        /// <param name="x">The x index of the cell to get</param>
        /// <param name="y">The y index of the cell to get</param>
        /// <returns>The cell element</returns>
        public Cell this[int x, int y]
        {
            get
            {
                return this.cells[x, y];
            }

            set
            {
                this.cells[x, y] = value;
            }
        }

        /// <summary>
        /// Gets or sets the physics world the map lives in
        /// </summary>
        public FarseerPhysics.Dynamics.World World
        {
            get { return this.world; }
            set { this.world = value; }
        }

        /// <summary>
        /// Gets the list of all the props
        /// </summary>
        public List<Prop> PropList
        {
            get { return this.propList; }
        }

        /// <summary>
        /// Gets the list of all the map lights
        /// </summary>
        public List<MapLight> Lights
        {
            get { return this.lights; }
        }

        /// <summary>
        /// Gets or sets the width of a cell
        /// </summary>
        public float CellWidth
        {
            get { return this.cellWidth; }
            set { this.cellWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height of a cell
        /// </summary>
        public float CellHeight
        {
            get { return this.cellHeight; }
            set { this.cellHeight = value; }
        }

        /// <summary>
        /// Gets the total number of cells on the x axis
        /// </summary>
        public int NumCellsX
        {
            get { return this.numCellsX; }
        }

        /// <summary>
        /// Gets the total number of cells on the Y axis
        /// </summary>
        public int NumCellsY
        {
            get { return this.numCellsY; }
        }

        /// <summary>
        /// Gets the total width of the level in world co-ordinates
        /// (which should be a multiple of the total width number of cells)
        /// </summary>
        public float TotalMapWidth
        {
            // For example, 20 cells of width 6 give 120. Because cells are centred on multiples of
            // the width, the grid actually spans from -CellWidth / 2 to TotalMapWidth - CellWidth
            // / 2.
            get { return this.numCellsX * this.cellWidth; }
        }

        /// <summary>
        /// Gets the total height of the level in world co-ordinates
        /// (which should be a multiple of the total height number of cells)
        /// </summary>
        public float TotalMapHeight
        {
            get { return this.numCellsY * this.cellHeight; }
        }

        /// <summary>
        /// Initializes a new instance of the Map class with an empty grid of cells
        /// </summary>
        /// <param name="numCellsX">The number of cells on the x axis</param>
        /// <param name="numCellsY">The number of cells on the y axis</param>
        public Map(int numCellsX, int numCellsY)
        {
            // The array starts with every entry null, so callers such as CreateFromString must
            // fill it before LoadContent or any query touches the cells.
            this.numCellsX = numCellsX;
            this.numCellsY = numCellsY;

            // Create the cells in the world
            this.cells = new Cell[numCellsX, numCellsY];

            this.lights = new List<MapLight>();
            this.propList = new List<Prop>();
        }

        /// <summary>
        /// Create a new Map from a map string for the given width and height
        /// </summary>
        /// <param name="mapString">The string with new lines indicating sections</param>
        /// <param name="width">The width of the map</param>
        /// <param name="height">The height of the map</param>
        /// <returns>An object of type Map</returns>
        public static Map CreateFromString(string mapString, int width, int height)
        {
            // Every cell is created first, so positions the string does not reach still hold a
            // Cell with its Index set.
            Map map = new Map(width, height);

            // Initialize all cells
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    map.cells[i, j] = new Cell();
                    map.cells[i, j].Index = new Point(i, j);
                }
            }

            // Pass through the map string and create the cells
            int xPos = 0;
            // yPos counts characters within a line and is used as the first array index; xPos
            // counts lines and is the second index. The k-th character of line n therefore lands
            // in Cells[k, n], and a line longer than the first dimension throws.
            int yPos = 0;

            for (int i = 0; i < mapString.Length; i++)
            {
                switch (mapString[i])
                {
                    // Each character sets only the cell type. A character with no case leaves the
                    // type unchanged but still takes up a position.
                    case 'W':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.Wall;
                        break;
                    case '.':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.Floor;
                        break;
                    case 'S':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.PotentialStair;
                        break;
                    case '<':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.StairUp;
                        break;
                    case '>':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.StairDown;
                        break;
                    case 's':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.PotentialSpawnPoint;
                        break;
                    case 'C':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.PotentialContainer;
                        break;
                    case 'L':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.PotentialSuperContainer;
                        break;
                    case 'P':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.PotentialComputer;
                        break;
                    case 'D':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.Door;
                        break;
                    case ' ':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.Empty;
                        break;
                    case '1':
                    case '2':
                    case '3':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.BossSpawn;
                        // The digit itself becomes ExtraData, e.g. '2' gives a boss spawn with
                        // ExtraData 2.
                        map.Cells[yPos, xPos].ExtraData = int.Parse(mapString.Substring(i, 1));
                        break;
                    case '!':
                        // '!', '@' and '#' mark boss doors with ExtraData 1, 2 and 3.
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.BossDoor;
                        map.Cells[yPos, xPos].ExtraData = 1;
                        break;
                    case '@':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.BossDoor;
                        map.Cells[yPos, xPos].ExtraData = 2;
                        break;
                    case '#':
                        map.Cells[yPos, xPos].CellType = Cell.CellTypeEnum.BossDoor;
                        map.Cells[yPos, xPos].ExtraData = 3;
                        break;

                    // New line, reset the x and increment the y
                    case '\n':
                        // A newline moves on to the next line and skips both the centre assignment
                        // and the position step below, so it occupies no cell.
                        xPos++;
                        yPos = 0;

                        continue;
                }

                map.Cells[yPos, xPos].Center = new Vector2((yPos) * map.CellWidth, (xPos) * map.cellHeight);

                // Increment to the next position
                yPos++;
            }

            return map;
        }

        /// <summary>
        /// Load graphics for this map
        /// </summary>
        /// <param name="content">The content manager to use</param>
        public void LoadContent(ContentManager content)
        {
            // Load textures
            this.floorSpriteSheet = SceneManager.Instance.CurrentScene.AssetManager.MapSpriteSheet;
            // Every cell uses this one floor region and FloorTextureID 0.
            this.floorSpriteSheetIndex = "floor_tile_2";

            // World must be set before this loop, because AddCellToWorld creates bodies in it.
            // Door props are also created here, from each cell's Center.
            for (int i = 0; i < this.numCellsX; i++)
            {
                for (int j = 0; j < this.numCellsY; j++)
                {
                    this.AddCellToWorld(i, j);

                    this.cells[i, j].FloorTextureID = 0;
                }
            }

            // Set corner values
            this.UpdateCorners();

            // Load physics object content
            for (int i = 0; i < this.numCellsX; i++)
            {
                // UpdateCorners has already run by this point, so each wall cell's sprite index is
                // set before the wall and floor objects load their content.
                for (int j = 0; j < this.numCellsY; j++)
                {
                    // Add wall object
                    if (this.cells[i, j].WallPhysicsObject != null)
                    {
                        this.cells[i, j].WallPhysicsObject.LoadContent(content, SceneManager.Instance.CurrentScene.AssetManager.MapSpriteSheet);
                    }

                    // Add floor object
                    if (this.cells[i, j].FloorPhysicsObject != null)
                    {
                        this.cells[i, j].FloorPhysicsObject.LoadContent(content, SceneManager.Instance.CurrentScene.AssetManager.MapSpriteSheet);
                    }
                }
            }

            // Load props
            foreach (Prop prop in this.propList)
            {
                // Only props in the list at this moment are loaded, including the doors
                // AddCellToWorld just added; props added later must load their own content.
                prop.LoadContent(content);
            }
        }

        /// <summary>
        /// Set the material type of the walls and props in the map
        /// </summary>
        /// <param name="theme">The new theme to set</param>
        public void SetWallMaterials(ZomDataTypes.ThemeEnum theme)
        {
            // Stone is the fallback for any theme not listed, so Dungeon and unlisted themes both
            // give stone. Only cells that have a wall object are changed, so this has an effect
            // only after LoadContent has created those objects.
            Material.MaterialEnum mat = Material.MaterialEnum.Stone;
            switch (theme)
            {
                case ZomDataTypes.ThemeEnum.Lab: mat = Material.MaterialEnum.Metal; break;
                case ZomDataTypes.ThemeEnum.Dungeon: mat = Material.MaterialEnum.Stone; break;
                case ZomDataTypes.ThemeEnum.Office: mat = Material.MaterialEnum.Wood; break;
            }

            for (int i = 0; i < this.numCellsX; i++)
            {
                for (int j = 0; j < this.numCellsY; j++)
                {
                    if (this.cells[i, j].WallPhysicsObject != null)
                    {
                        this.cells[i, j].WallPhysicsObject.MaterialType = mat;
                    }
                }
            }
        }

        /// <summary>
        /// Get a list of cells with a specific type
        /// </summary>
        /// <param name="cellType">The cell type</param>
        /// <returns>A list of cells matching the type</returns>
        public List<Cell> GetCellsByType(Cell.CellTypeEnum cellType)
        {
            List<Cell> cells = new List<Cell>();
            Cell cell;

            // foreach over a two-dimensional array varies the second index fastest, so results
            // come in [0,0], [0,1], ... order. An empty list means no cell has the type.
            foreach (Cell cell2 in this.Cells)
            {
                cell = cell2;
                if (cell.CellType == cellType)
                {
                    cells.Add(cell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Get the cell holding stairs of a specific type
        /// </summary>
        /// <param name="stairType">The stair type we're looking for</param>
        /// <returns>The cell with the stairs, or null if none exists</returns>
        public Cell GetCellWithStairs(Stair.StairType stairType)
        {
            Cell retVal = null;

            // Every prop is scanned and the last matching stair wins. The cell comes from rounding
            // the stair body's position, and the result is null if no stair matches or the stair
            // lies off the grid.
            foreach (Prop prop in this.propList)
            {
                if (prop is Stair && ((Stair)prop).stairType == stairType)
                {
                    retVal = this.GetCellFromWorldPosition(prop.Fixture.Body.Position);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get the cell say where we should place stuff if we want to start the player at
        /// a spawn point.
        /// </summary>
        /// <returns>The cell where a spawn point exists</returns>
        internal Cell GetCellWithSpawnPoint()
        {
            // As with stairs, the last SpawnPoint in PropList decides the result, and null means
            // none was found.
            Cell retVal = null;

            foreach (Prop prop in this.propList)
            {
                if (prop is SpawnPoint)
                {
                    retVal = this.GetCellFromWorldPosition(prop.Fixture.Body.Position);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Add an individual cell to the world
        /// </summary>
        /// <param name="x">X index</param>
        /// <param name="y">Y index</param>
        protected void AddCellToWorld(int x, int y)
        {
            // Horizontal doors are nudged 0.01 units along y from the cell centre.
            Vector2 doorOffset = new Vector2(0.0f, 0.01f);

            switch (this.cells[x, y].CellType)
            {
                case Cell.CellTypeEnum.Wall:
                    // Wall bodies are centred at (x * cellWidth, y * cellHeight), the same point
                    // GetWorldPositionFromCell returns, and are made static so nothing can push
                    // them.
                    FarseerPhysics.Dynamics.Fixture tempFixture =
                        FixtureFactory.CreateRectangle(
                        this.world, 
                        this.cellWidth, 
                        this.cellHeight, 
                        1,
                        new Vector2(x * this.cellWidth, y * this.cellHeight));
                    tempFixture.Body.IsStatic = true;
                    this.cells[x, y].WallPhysicsObject = 
                        new StaticMapObject(
                        tempFixture, 
                        this.cellWidth, 
                        this.cellHeight, 
                        StaticMapObject.WallType.FullBlock);
                    break;
                case Cell.CellTypeEnum.Door:
                    // Find out if we're a horizontal or vertical door. We used to find
                    // out if its horizontal or vertical by floor space, but because we
                    // biased the success chance of horizontal doors, we just need to find
                    // out if its horizontal or vertical by checking for the presence of an
                    // adjoining wall or door to the left
                    bool isHorizontalDoor = true;
                    // Orientation is read from the cell at x - 1: the door counts as horizontal
                    // (Horizontal) unless that cell is Floor or Filled, and a door in column 0 is always
                    // horizontal. A wall or another door to the left therefore gives a horizontal
                    // door, while open floor gives a vertical one (Vertical).
                    if (x > 0)
                    {
                        // Any abutting doors will be flagged too
                        isHorizontalDoor = (this.cells[x - 1, y].CellType != Cell.CellTypeEnum.Floor) && (this.cells[x - 1, y].CellType != Cell.CellTypeEnum.Filled);
                    }
                    
                    DoorProp.OrientationEnum orientation = isHorizontalDoor ? DoorProp.OrientationEnum.Horizontal : DoorProp.OrientationEnum.Vertical;
                    // Door props are placed from the Center set by CreateFromString rather than
                    // from the index, so cells built another way need Center set first.
                    Vector2 position = this.cells[x, y].Center + (isHorizontalDoor ? doorOffset : Vector2.Zero);
                    this.propList.Add(new DoorProp(position, orientation, false));
                    break;

                case Cell.CellTypeEnum.BossDoor:
                    // Boss doors follow the same orientation rule and also pass the cell's
                    // ExtraData, which is the number from '!', '@' or '#'.
                    bool isHorizontalDoor2 = true;
                    if (x > 0)
                    {
                        // Any abutting doors will be flagged too
                        isHorizontalDoor2 = (this.cells[x - 1, y].CellType != Cell.CellTypeEnum.Floor) && (this.cells[x - 1, y].CellType != Cell.CellTypeEnum.Filled);
                    }
                    
                    DoorProp.OrientationEnum orient2 = isHorizontalDoor2 ? DoorProp.OrientationEnum.Horizontal : DoorProp.OrientationEnum.Vertical;
                    Vector2 position2 = this.cells[x, y].Center + (isHorizontalDoor2 ? doorOffset : Vector2.Zero);
                    this.propList.Add(new BossDoor(position2, orient2, false, cells[x, y].ExtraData));
                    break;

                case Cell.CellTypeEnum.Floor:
                    // No physics object is stored, because this is what we will
                    // walk on, surround with walls etc.
                    break;
            }

            // Add a floor physics object under every cell that isn't empty
            if (this.cells[x, y].CellType != Cell.CellTypeEnum.Empty)
            {
                // Every non-Empty cell, walls and doors included, also gets a static floor body of
                // full cell size at the same centre.
                FarseerPhysics.Dynamics.Fixture tempFixture =
                    FixtureFactory.CreateRectangle(
                    this.world,
                    this.cellWidth,
                    this.cellHeight,
                    1,
                    new Vector2(x * this.cellWidth, y * this.cellHeight));
                tempFixture.Body.IsStatic = true;
                this.cells[x, y].FloorPhysicsObject =
                    new FloorMapObject(
                    tempFixture,
                    this.cellWidth,
                    this.cellHeight);
            }
        }

        /// <summary>
        /// Update the corner flags for wall tiles using the neighbouring wall positions
        /// </summary>
        protected void UpdateCorners()
        {
            // Set corner values
            for (int i = 0; i < this.numCellsX; i++)
            {
                for (int j = 0; j < this.numCellsY; j++)
                {
                    Cell cell = this.cells[i, j];

                    // Only wall cells get corner flags; all other cells are left as they are.
                    if (cell.CellType != Cell.CellTypeEnum.Wall)
                    {
                        continue;
                    }

                    // Each neighbouring wall in the four directions adds one flag, e.g. a wall
                    // with walls to the north and east gets North | East. Off-grid
                    // neighbours come back null and count as no wall.
                    ZomDataTypes.CornerType corners = ZomDataTypes.CornerType.None;
                    Cell adjacentNorth = this.GetAdjacentCell(i, j, Direction.North);
                    Cell adjacentWest = this.GetAdjacentCell(i, j, Direction.West);
                    Cell adjacentEast = this.GetAdjacentCell(i, j, Direction.East);
                    Cell adjacentSouth = this.GetAdjacentCell(i, j, Direction.South);

                    if (adjacentNorth != null && adjacentNorth.CellType == Cell.CellTypeEnum.Wall)
                    {
                        corners |= ZomDataTypes.CornerType.North;
                    }

                    if (adjacentWest != null && adjacentWest.CellType == Cell.CellTypeEnum.Wall)
                    {
                        corners |= ZomDataTypes.CornerType.West;
                    }

                    if (adjacentEast != null && adjacentEast.CellType == Cell.CellTypeEnum.Wall)
                    {
                        corners |= ZomDataTypes.CornerType.East;
                    }

                    if (adjacentSouth != null && adjacentSouth.CellType == Cell.CellTypeEnum.Wall)
                    {
                        corners |= ZomDataTypes.CornerType.South;
                    }

                    // The combined flags select the wall's sprite through the cell.
                    cell.SetSpriteSheetIndex(corners);
                }
            }
        }

        /// <summary>
        /// Get the adjacent cell off the cell coordinates and direction
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinates</param>
        /// <param name="dir">Direction to get the cell in</param>
        /// <returns>The cell in that direction, or null if none exists</returns>
        protected Cell GetAdjacentCell(int x, int y, Direction dir)
        {
            // North is y - 1, South y + 1, East x + 1 and West x - 1. A direction that leads off
            // the grid returns null rather than throwing.
            Cell retVal = null;

            switch (dir)
            {
                case Direction.North:
                    if (y > 0)
                    {
                        retVal = this.cells[x, y - 1];
                    }

                    break;
                case Direction.East:
                    if (x < this.numCellsX - 1)
                    {
                        retVal = this.cells[x + 1, y];
                    }

                    break;
                case Direction.South:
                    if (y < this.numCellsY - 1)
                    {
                        retVal = this.cells[x, y + 1];
                    }

                    break;
                case Direction.West:
                    if (x > 0)
                    {
                        retVal = this.cells[x - 1, y];
                    }

                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Get the cells that neighbour a given cell
        /// </summary>
        /// <param name="cell">The cell to search around</param>
        /// <returns>A list of adjacent cells to the cell</returns>
        public List<Cell> GetCellNeighbours(Cell cell)
        {
            List<Cell> retVal = new List<Cell>();
            
            // We only need to check north, east, south, west, not the diagonal cells, as
            // there are no gaps in level geometry for them.
            Cell north = this.GetAdjacentCell(cell.Index.X, cell.Index.Y, Direction.North);
            // Neighbours are listed in north, west, east, south order, and border cells simply
            // have fewer; corner (0, 0) has only east and south.
            Cell west = this.GetAdjacentCell(cell.Index.X, cell.Index.Y, Direction.West);
            Cell east = this.GetAdjacentCell(cell.Index.X, cell.Index.Y, Direction.East);
            Cell south = this.GetAdjacentCell(cell.Index.X, cell.Index.Y, Direction.South);

            if (north != null)
            {
                retVal.Add(north);
            }

            if (west != null)
            {
                retVal.Add(west);
            }

            if (east != null)
            {
                retVal.Add(east);
            }

            if (south != null)
            {
                retVal.Add(south);
            }

            return retVal;
        }

        /// <summary>
        /// Return the cell at the world position
        /// </summary>
        /// <param name="position">The world position</param>
        /// <returns>The cell the position lies within, or null</returns>
        public Cell GetCellFromWorldPosition(Vector2 position)
        {
            Cell retVal = null;

            // Adding 0.5 before flooring rounds to the nearest cell centre, since centres lie on
            // multiples of the cell size. With 6-unit cells, x = 8.9 gives 1.98 and cell 1, while
            // x = 9.1 gives 2.02 and cell 2.
            int xPos = (int)Math.Floor((position.X / cellWidth) + 0.5f);
            int yPos = (int)Math.Floor((position.Y / cellHeight) + 0.5f);

            // A position that rounds to an index outside the grid returns null, e.g. any x below
            // -3 with 6-unit cells.
            if (xPos >= 0 && xPos < this.numCellsX && yPos >= 0 && yPos < this.numCellsY)
            {
                retVal = this.cells[xPos, yPos];
            }

            return retVal;
        }

        /// <summary>
        /// Get the position of a cell in the system
        /// </summary>
        /// <param name="x">X index</param>
        /// <param name="y">Y index</param>
        /// <returns>Vector where the cell is in world - this will be the centre of the room</returns>
        public Vector2 GetWorldPositionFromCell(int x, int y)
        {
            // This is pure arithmetic with no bounds check and returns the cell's centre, e.g. (3,
            // 3) gives (18, 18) for 6-unit cells.
            return new Vector2(x * this.CellWidth, y * this.CellHeight);
        }

        /// <summary>
        /// Draw the floor tiles around the map for the purposes of outputting the minimap
        /// </summary>
        /// <param name="gameTime">The game time object</param>
        /// <param name="spriteBatch">The spritebatch</param>
        public void DrawFloorTilesForMinimap(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw all floor tiles
            var objs = SceneManager.Instance.CurrentScene.VisibleStaticFloorObjects;
            // For each visible static floor object in the current scene, one blank tile is drawn
            // in white, stretched to a full cell and centred on the object's position.
            foreach (var obj in objs)
            {
                var tex = this.floorSpriteSheet.Texture;
                var rect = this.floorSpriteSheet.SourceRectangle("blank");
                var origin = new Vector2(rect.Width / 2f, rect.Height / 2f);
                // The scale maps the region's pixels to cell units, e.g. a 32-pixel region and
                // 6-unit cells give 0.1875.
                var scale = new Vector2(CellWidth / rect.Width, CellHeight / rect.Height);

                spriteBatch.Draw(tex, obj.Fixture.Body.Position, rect, Color.White, 0f, origin, scale, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Flood fill a room from a position to get a list of all cells in the room
        /// </summary>
        /// <param name="position">The position to start from</param>
        /// <returns>A list of cells in the room (that contains a door or are floor)</returns>
        internal List<Cell> GetCellsInRoom(Vector2 position)
        {
            List<Cell> visited = new List<Cell>();

            // Flood fill using neighbours until we hit a door cell
            Cell cellAtLocation = this.GetCellFromWorldPosition(position);
            // The list doubles as the visited set, and its order is the depth-first visiting
            // order.
            this.VisitCell(visited, cellAtLocation);

            return visited;
        }

        /// <summary>
        /// Visit a cell and all its children
        /// </summary>
        /// <param name="visitedCells">List of cells visited previously</param>
        /// <param name="cell">The cell to visit</param>
        protected void VisitCell(List<Cell> visitedCells, Cell cell)
        {
            // Each newly reached cell adds one level of recursion, and Contains scans the whole
            // list on every check.
            visitedCells.Add(cell);

            List<Cell> neighbours = this.GetCellNeighbours(cell);
            foreach (Cell neighbour in neighbours)
            {
                // The stop test looks at the current cell, not the neighbour. A door, boss door,
                // wall or empty cell is added when reached, but its own neighbours are not
                // followed, so the result includes the room's boundary cells.
                if (!visitedCells.Contains(neighbour) &&
                    cell.CellType != Cell.CellTypeEnum.Door &&
                    cell.CellType != Cell.CellTypeEnum.BossDoor &&
                    cell.CellType != Cell.CellTypeEnum.Wall &&
                    cell.CellType != Cell.CellTypeEnum.Empty)                    
                {
                    this.VisitCell(visitedCells, neighbour);
                }
            }
        }

        /// <summary>
        /// Get the position a player starts in the level
        /// </summary>
        /// <param name="wentDownStairs">True if the player arrived by going down stairs</param>
        /// <returns>The position a player starts in the level</returns>
        internal Vector2 GetPlayerSpawnPoint(bool wentDownStairs)
        {
            Vector2 pos = Vector2.Zero;

            // Start the player going down stairs, or from a spawn point
            var type = wentDownStairs ? Stair.StairType.Up : Stair.StairType.Down;
            // Arriving by going down stairs starts at the Up stair (where the player came in);
            // otherwise at the Down stair.
            var cell = this.GetCellWithStairs(type);

            if (cell != null)
            {
                pos = cell.Center;
            }
            else
            {
                // No matching stairs, so fall back to a spawn point
                var spCell = this.GetCellWithSpawnPoint();
                // Without a matching stair the last spawn point is used, and with neither the
                // result stays Vector2.Zero.
                if (spCell != null)
                {
                    pos = spCell.Center;
                }
            }

            return pos;
        }

        /// <summary>
        /// Report that a boss has spawned to all boss doors
        /// </summary>
        /// <param name="boss">The boss that spawned</param>
        internal void ReportBossSpawn(Monster boss)
        {
            this.GetCellsByType(Cell.CellTypeEnum.BossDoor);

            // Every BossDoor in PropList is told about the boss, whatever its ExtraData number.
            foreach (Prop prop in this.PropList)
            {
                if (prop is BossDoor)
                {
                    ((BossDoor)prop).ReportBossSpawn(boss);
                }
            }
        }
    }
}
