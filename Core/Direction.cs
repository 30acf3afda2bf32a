/*
 * The four compass directions, e.g. for the neighbour of a map cell.
 */
namespace Core
{
    public enum Direction
    {
        North,
        East,
        South,
        West
    }
}
