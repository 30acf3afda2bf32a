/*
 * Generates a random floor by splitting the map into rooms. The whole width by height rectangle is
 * walled round, then cut recursively by single wall lines into rooms, and every cut gets one door
 * 'D' between the two halves, so all floor is connected and every room is walled. Stair
 * candidates 'S', containers 'C', super containers 'L' and computers 'P' are then put on floor
 * cells along room walls, never next to a door or another of them, so no prop blocks a way
 * through. The same seed always gives the same map (System.Random(seed)).
 *
 * Template file: one "key value" pair a line; '#' starts a comment; blank lines are skipped.
 *   minRoom n          smallest room interior side (a region is cut only if both halves keep it)
 *   maxRoom n          a region wider or taller than this is always cut
 *   splitChance f      chance (0..1) that a region no larger than maxRoom is still cut
 *   stairs n           stair candidates 'S', in different rooms where there are enough
 *   containers n       'C' cells
 *   superContainers n  'L' cells
 *   computers n        'P' cells
 * GenerateMap fails (returns false) when fewer than two rooms or two stair candidates come out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MapGeneration
{
    public class BasicMapGenerator : IMapGenerator
    {
        protected int minRoom = 3;
        protected int maxRoom = 8;
        protected double splitChance = 0.5;
        protected int stairs = 2;
        protected int containers = 3;
        protected int superContainers = 1;
        protected int computers = 2;

        protected Random rand;
        protected char[,] grid;
        protected List<int[]> rooms;

        public void LoadTemplate(string path)
        {
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);

                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;

                string value = parts[1];
                switch (parts[0])
                {
                    case "minRoom": minRoom = int.Parse(value); break;
                    case "maxRoom": maxRoom = int.Parse(value); break;
                    case "splitChance": splitChance = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                    case "stairs": stairs = int.Parse(value); break;
                    case "containers": containers = int.Parse(value); break;
                    case "superContainers": superContainers = int.Parse(value); break;
                    case "computers": computers = int.Parse(value); break;
                    default: throw new FormatException("Unknown map template key: " + parts[0]);
                }
            }
        }

        public bool GenerateMap(int width, int height, int seed, ref string output)
        {
            rand = new Random(seed);
            grid = new char[width, height];
            rooms = new List<int[]>();

            if (width < minRoom + 2 || height < minRoom + 2)
                return false;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    bool border = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                    grid[x, y] = border ? 'W' : '.';
                }
            }

            if (!Split(0, 0, width - 1, height - 1) || rooms.Count < 2)
                return false;

            // Stairs go to rooms in a shuffled order, so two candidates share a room only when
            // there are more candidates than rooms.
            List<int[]> order = new List<int[]>(rooms);
            for (int i = order.Count - 1; i > 0; i--)
            {
                int j = rand.Next(i + 1);
                int[] swap = order[i];
                order[i] = order[j];
                order[j] = swap;
            }

            int placedStairs = 0;
            for (int i = 0; i < stairs; i++)
            {
                if (PlaceInRoom(order[i % order.Count], 'S'))
                    placedStairs++;
            }

            if (placedStairs < 2)
                return false;

            Place('C', containers);
            Place('L', superContainers);
            Place('P', computers);

            StringBuilder text = new StringBuilder();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                    text.Append(grid[x, y]);
                text.Append('\n');
            }

            output = text.ToString();
            return true;
        }

        /// <summary>
        /// Cuts the walled rectangle (x0, y0)-(x1, y1), whose interior is floor, or keeps it as a
        /// room. Returns false when a cut finds no cell for its door.
        /// </summary>
        protected bool Split(int x0, int y0, int x1, int y1)
        {
            int w = x1 - x0 - 1;
            int h = y1 - y0 - 1;
            bool canCutX = w >= 2 * minRoom + 1;
            bool canCutY = h >= 2 * minRoom + 1;
            bool mustCut = w > maxRoom || h > maxRoom;

            if ((!canCutX && !canCutY) || (!mustCut && rand.NextDouble() >= splitChance))
            {
                rooms.Add(new int[] { x0 + 1, y0 + 1, x1 - 1, y1 - 1 });
                return true;
            }

            // Cut across the longer side; a tie is decided by the dice.
            bool cutX = canCutX && (!canCutY || w > h || (w == h && rand.Next(2) == 0));

            List<int> doorCells = new List<int>();
            if (cutX)
            {
                int s = rand.Next(x0 + minRoom + 1, x1 - minRoom);
                for (int y = y0; y <= y1; y++)
                    grid[s, y] = 'W';

                if (!Split(x0, y0, s, y1) || !Split(s, y0, x1, y1))
                    return false;

                for (int y = y0 + 1; y < y1; y++)
                {
                    if (grid[s - 1, y] == '.' && grid[s + 1, y] == '.')
                        doorCells.Add(y);
                }

                if (doorCells.Count == 0)
                    return false;

                grid[s, doorCells[rand.Next(doorCells.Count)]] = 'D';
            }
            else
            {
                int s = rand.Next(y0 + minRoom + 1, y1 - minRoom);
                for (int x = x0; x <= x1; x++)
                    grid[x, s] = 'W';

                if (!Split(x0, y0, x1, s) || !Split(x0, s, x1, y1))
                    return false;

                for (int x = x0 + 1; x < x1; x++)
                {
                    if (grid[x, s - 1] == '.' && grid[x, s + 1] == '.')
                        doorCells.Add(x);
                }

                if (doorCells.Count == 0)
                    return false;

                grid[doorCells[rand.Next(doorCells.Count)], s] = 'D';
            }

            return true;
        }

        /// <summary>
        /// Puts count marks, each in a random room; a full room passes the mark on to another.
        /// </summary>
        protected void Place(char mark, int count)
        {
            for (int i = 0; i < count; i++)
            {
                for (int tries = 0; tries < 10; tries++)
                {
                    if (PlaceInRoom(rooms[rand.Next(rooms.Count)], mark))
                        break;
                }
            }
        }

        /// <summary>
        /// Tries random cells of the room until one fits the mark, a few times at most.
        /// </summary>
        protected bool PlaceInRoom(int[] room, char mark)
        {
            for (int attempt = 0; attempt < 20; attempt++)
            {
                int x = rand.Next(room[0], room[2] + 1);
                int y = rand.Next(room[1], room[3] + 1);
                if (Fits(x, y))
                {
                    grid[x, y] = mark;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A floor cell against a wall, with only floor and walls among its eight neighbours.
        /// </summary>
        protected bool Fits(int x, int y)
        {
            if (grid[x, y] != '.')
                return false;

            bool againstWall = grid[x - 1, y] == 'W' || grid[x + 1, y] == 'W' || grid[x, y - 1] == 'W' || grid[x, y + 1] == 'W';
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    char c = grid[x + dx, y + dy];
                    if (c != '.' && c != 'W')
                        return false;
                }
            }

            return againstWall;
        }
    }
}
