/*
 * Rules of the random floor generator, checked on the six shipped endless-mode templates at the
 * smallest, largest and mixed sizes the endless level distribution asks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using MapGeneration;
using Xunit;

namespace ZomTests.MapGeneration
{
    public class BasicMapGeneratorTests
    {
        /// <summary>
        /// Six templates × five sizes × four seeds give 120 maps in each pass of AllMaps.
        /// </summary>
        static readonly string[] Templates = { "labTemplate_small.txt", "labTemplate_large.txt", "dungeonTemplate_small.txt", "dungeonTemplate_large.txt", "officeTemplate_small.txt", "officeTemplate_large.txt" };
        /// <summary>
        /// Pairs are width then height: two squares, both orientations of 16 by 40, and one odd
        /// size.
        /// </summary>
        static readonly int[][] Sizes = { new[] { 16, 16 }, new[] { 40, 40 }, new[] { 16, 40 }, new[] { 40, 16 }, new[] { 23, 31 } };

        static string MapFolder([CallerFilePath] string here = "")
        {
            // CallerFilePath is filled in at compile time with this source file's path, so the map
            // folder is found relative to the source tree, not the working directory.
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "003_ZomGame", "Content", "data", "map");
        }

        /// <summary>
        /// Retries seeds the way MapLoaderUtil.GenerateRandomMap does, but gives up after 50.
        /// </summary>
        static string Generate(string template, int width, int height, int seed)
        {
            IMapGenerator generator = new BasicMapGenerator();
            generator.LoadTemplate(Path.Combine(MapFolder(), template));
            // The test seed only seeds this Random. Its successive values are the generation seeds
            // tried, so one test seed always produces the same series of attempts.
            Random attempts = new Random(seed);
            string output = null;
            // At most 50 attempts; GenerateMap's false return means a new seed is tried.
            for (int i = 0; i < 50; i++)
            {
                if (generator.GenerateMap(width, height, attempts.Next(), ref output))
                    return output;
            }

            throw new Exception("No map from " + template + " at " + width + "x" + height);
        }

        static IEnumerable<(string[] rows, int width, int height)> AllMaps()
        {
            // The maps are generated lazily, and again for each test that walks the sequence.
            foreach (string template in Templates)
                foreach (int[] size in Sizes)
                    for (int seed = 0; seed < 4; seed++)
                        yield return (Generate(template, size[0], size[1], seed).Split('\n'), size[0], size[1]);
        }

        [Fact]
        public void SameSeedGivesTheSameMap()
        {
            Assert.Equal(Generate("labTemplate_large.txt", 30, 25, 7), Generate("labTemplate_large.txt", 30, 25, 7));
        }

        [Fact]
        public void DifferentSeedsGiveDifferentMaps()
        {
            // Distinct leaves five strings only if all five seeds produced different maps.
            var maps = Enumerable.Range(0, 5).Select(seed => Generate("dungeonTemplate_small.txt", 30, 25, seed)).Distinct();
            Assert.Equal(5, maps.Count());
        }

        [Fact]
        public void MapFitsTheSizeAndUsesOnlyTheLegend()
        {
            foreach (var (rows, width, height) in AllMaps())
            {
                // Every row ends with '\n', so splitting leaves one empty piece after the last.
                Assert.Equal(height + 1, rows.Length);
                Assert.Equal("", rows[height]);
                for (int y = 0; y < height; y++)
                {
                    Assert.Equal(width, rows[y].Length);
                    // Every character must be from the template legend this test lists.
                    Assert.All(rows[y], c => Assert.Contains(c, "W. <>SCLPD123!@#"));
                }
            }
        }

        [Fact]
        public void FloorIsWalledInAndConnected()
        {
            foreach (var (rows, width, height) in AllMaps())
            {
                // Any cell that is neither a wall nor blank counts as open.
                var open = new HashSet<(int, int)>();
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        if (rows[y][x] != 'W' && rows[y][x] != ' ')
                            open.Add((x, y));

                // No open cell may lie on the outer border.
                Assert.DoesNotContain(open, c => c.Item1 == 0 || c.Item2 == 0 || c.Item1 == width - 1 || c.Item2 == height - 1);

                // Flood fill over the four neighbours, starting from any open cell; First throws
                // if a map has no open cell.
                var reached = new HashSet<(int, int)> { open.First() };
                var todo = new Stack<(int, int)>(reached);
                while (todo.Count > 0)
                {
                    var (x, y) = todo.Pop();
                    foreach (var n in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                        if (open.Contains(n) && reached.Add(n))
                            todo.Push(n);
                }

                // Equal counts mean every open cell was reached, so the floor is one connected
                // area.
                Assert.Equal(open.Count, reached.Count);
            }
        }

        [Fact]
        public void HoldsTheCellsTheMapPopulatorUses()
        {
            foreach (var (rows, width, height) in AllMaps())
            {
                // Split has already taken out the newlines, so this joins just the cells.
                string all = string.Concat(rows);
                // Up and down stairs each take one 'S'; doors split the floor into rooms so that
                // monsters have somewhere to spawn outside the player's room.
                Assert.True(all.Count(c => c == 'S') >= 2);
                Assert.Contains('D', all);
                Assert.Contains('C', all);
                Assert.Contains('P', all);

                // A door's orientation is read from its west neighbour, so marks never touch a door.
                for (int y = 1; y < height - 1; y++)
                    for (int x = 1; x < width - 1; x++)
                        if ("SCLP".Contains(rows[y][x]))
                            Assert.DoesNotContain('D', new[] { rows[y][x - 1], rows[y][x + 1], rows[y - 1][x], rows[y + 1][x] });
            }
        }
    }
}
