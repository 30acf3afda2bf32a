/*
 * Holds one grid square of a level map: its type, wall corner flags, centre position, grid index
 * and the physics objects that draw it. Map population reads and rewrites CellType.
 * SetSpriteSheetIndex turns the corner flags into the wall object's sprite names.
 */
using System;
using ZomLib.Level;
using Microsoft.Xna.Framework;
using ZomDataTypes;

namespace ZomLib
{
    public class Cell
    {
        public PhysicsObject WallPhysicsObject;

        public PhysicsObject FloorPhysicsObject;
        /// <summary>
        /// Potential values mark cells set aside for a kind of prop, and MapPopulator turns each
        /// one it uses into Filled, which every later type query skips. Unused
        /// PotentialSuperContainer cells are turned into PotentialContainer there.
        /// </summary>
        public enum CellTypeEnum
        {
            Wall,
            Floor,
            Door,
            Empty,
            PotentialStair,
            StairUp,
            StairDown,
            PotentialSpawnPoint,
            PotentialContainer,
            PotentialSuperContainer,
            PotentialComputer,
            BossSpawn,
            BossDoor,
            Filled
        }
        public CellTypeEnum CellType;
        public CornerType Corner;
        public Vector2 Center;
        public Point Index;

        /// <summary>
        /// The id that corresponds to the appropriate texture spritesheet image
        /// </summary>
        public int FloorTextureID;

        /// <summary>
        /// Used by the map generator to support advanced logic on individual cells
        /// </summary>
        public int ExtraData;

        /// <summary>
        /// A new cell is Empty, with ExtraData at -1, until a generator assigns it.
        /// </summary>
        public Cell()
        {
            CellType = CellTypeEnum.Empty;
            ExtraData = -1;
        }

        /// <summary>
        /// Stores the flags, then names the wall sprite "corner" followed by the set directions in
        /// N, E, S, W order, or "cornerNone" when none are set. Each of the 15 non-empty
        /// combinations has its own branch, and only these four bits affect the name.
        /// WallPhysicsObject must already be assigned, because it is written without a check.
        /// </summary>
        internal void SetSpriteSheetIndex(CornerType corner)
        {
            Corner = corner;

            string index = "cornerNone";
            bool north = (corner & CornerType.North) == CornerType.North;
            bool east = (corner & CornerType.East) == CornerType.East;
            bool south = (corner & CornerType.South) == CornerType.South;
            bool west = (corner & CornerType.West) == CornerType.West;

            if (north || east || south || west)
            {
                // Example: North and West set give cornerNW, and a StaticMapObject wall also gets
                // cornerNW_sil as its silhouette name.
                if (!north && east && !south && !west)//E only
                {
                    index = "cornerE";
                }
                else if (!north && east && south && !west)//ES
                {
                    index = "cornerES";
                }
                else if (!north && east && south && west)//ESW
                {
                    index = "cornerESW";
                }
                else if (!north && east && !south && west)//EW
                {
                    index = "cornerEW";
                }
                else if (north && !east && !south && !west)//N
                {
                    index = "cornerN";
                }
                else if (north && east && !south && !west)//NE
                {
                    index = "cornerNE";
                }
                else if (north && east && south && !west)//NES
                {
                    index = "cornerNES";
                }
                else if (north && east && south && west)//NESW
                {
                    index = "cornerNESW";
                }
                else if (north && east && !south && west)//NEW
                {
                    index = "cornerNEW";
                }
                else if (north && !east && south && !west)//NS
                {
                    index = "cornerNS";
                }
                else if (north && !east && south && west)//NSW
                {
                    index = "cornerNSW";
                }
                else if (north && !east && !south && west)//NW
                {
                    index = "cornerNW";
                }
                else if (!north && !east && south && !west)//S
                {
                    index = "cornerS";
                }
                else if (!north && !east && south && west)//SW
                {
                    index = "cornerSW";
                }
                else if (!north && !east && !south && west)//W
                {
                    index = "cornerW";
                }
            }

            this.WallPhysicsObject.SpriteSheetIndexName = index;

            if (WallPhysicsObject is StaticMapObject)
                ((StaticMapObject)WallPhysicsObject).SilhouetteSpriteIndexName = index + "_sil";
        }

    }
}
