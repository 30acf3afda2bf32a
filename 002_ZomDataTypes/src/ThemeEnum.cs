/*
 * Names the three visual themes and maps each one to its content folder name.
 */
namespace ZomDataTypes
{
    public enum ThemeEnum
    {
        Lab,
        Dungeon,
        Office
    }

    public static class ThemeUtil
    {
        private static string LAB_FOLDER = "labHD";
        private static string DUNGEON_FOLDER = "dungeonHD";
        private static string OFFICE_FOLDER = "officeHD";

        public static string GetFolderName(ThemeEnum theme)
        {
            switch (theme)
            {
                case ThemeEnum.Lab:
                    return LAB_FOLDER;
                case ThemeEnum.Dungeon:
                    return DUNGEON_FOLDER;
                case ThemeEnum.Office:
                // Office, and any integer cast to ThemeEnum outside the listed members, both
                // return the office folder rather than failing.
                default:
                    return OFFICE_FOLDER;
            }
        }
    }
}
