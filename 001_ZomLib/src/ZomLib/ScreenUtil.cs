/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace ZomLib
{
    public class ScreenUtil
    {
        public ScreenUtil()
        {
        }
    }
}
