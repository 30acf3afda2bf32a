/*
 * Builds a Map from a text template in the map content folder. LoadMap reads the template file up
 * to its first blank line and sizes the map from the text itself, while GenerateRandomMap hands
 * the template to a generator and keeps retrying with new seeds until one attempt succeeds. Both
 * end by passing the text and its size to Map.CreateFromString.
 */
using System.IO;
using System;
using ZomDataTypes;
using MapGeneration;

namespace ZomLib.Level
{
    public class MapLoaderUtil
    {
        public static Map LoadMap(LevelDistribution levelDistribution, int seed)
        {
            Map generatedMap = null;

            int width = levelDistribution.Width, height = levelDistribution.Height;

            string generatedString = string.Empty;

            // LoadMapFromTemplate
            int length = 0;
            int count = 0;
            using (StreamReader reader = new StreamReader(Path.Combine(AppContext.BaseDirectory, "Content", "data", "map", levelDistribution.RoomTemplateFileName)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // blank line = end of map data
                    if (line.Trim().Equals(string.Empty))
                        break;

                    generatedString += line + "\n";

                    // Width is the longest line and height the line count: lines of 10, 12 and 8
                    // characters give a 12 by 3 map.
                    length = Math.Max(length, line.Length);
                    count++;
                }
            }

            // The level distribution's Width and Height are replaced by the file's own size.
            width = length;
            height = count;
            generatedMap = Map.CreateFromString(generatedString, width, height);

            return generatedMap;
        }

        public static Map GenerateRandomMap(LevelDistribution levelDistribution, int seed)
        {
            Map generatedMap = null;

            int width = levelDistribution.Width, height = levelDistribution.Height;

            string generatedString = string.Empty;

            IMapGenerator generator = new BasicMapGenerator();
            generator.LoadTemplate(Path.Combine(AppContext.BaseDirectory, "Content", "data", "map", levelDistribution.RoomTemplateFileName));

            bool success = false;
            // Attempt seeds come from a Random seeded with the given seed, so the same seed always
            // yields the same sequence of attempt seeds.
            Random rand = new Random(seed);
            int numTries = 0;

            int mapSeed = 0;
            while (!success)
            {
                mapSeed = rand.Next();
                Console.Out.Write("Generating map from {0}... ", mapSeed);
                success = generator.GenerateMap(width, height, mapSeed, ref generatedString);
                Console.Out.WriteLine("{0}!", success ? "Success" : "Failed");
                numTries++;
            }

            Console.Out.WriteLine("Generated map using seed {0}. Took {1} attempts.", mapSeed, numTries);

            generatedMap = Map.CreateFromString(generatedString, width, height);

            return generatedMap;
        }
    }
}
