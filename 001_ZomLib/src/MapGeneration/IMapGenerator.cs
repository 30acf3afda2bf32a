/*
 * A generator of random map text: LoadTemplate reads the generator's parameters from a template
 * file, and GenerateMap writes a width by height map in the map file legend (one line per row,
 * each ended by '\n'), or returns false when this seed gives no usable map.
 */
namespace MapGeneration
{
    public interface IMapGenerator
    {
        void LoadTemplate(string path);

        bool GenerateMap(int width, int height, int seed, ref string output);
    }
}
