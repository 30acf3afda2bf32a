/*
 * Plain data for one save: version string, the Player, current floor, seed and file name, all as
 * settable properties. CreateNewSaveData builds a fresh save at version "1" on floor 1, and leaves
 * Player, SaveFilename and Seed at their defaults (null, null, 0) for the caller to fill in.
 */
namespace ZomLib
{
    /// <summary>
    /// Class designed to find and store dynamically populated save data Since no rules exist for characters, and classes don't need to be static, this will exist to hold
    /// unique sotrage information. It also takes care of some house-keeping and initializes a new save if it can't find one to load. This is the saveGameScreen 
    /// singleton's best friend.
    /// </summary>
    public class PlayerSaveData
    {
        //required to make this save compatible with other versions of hte same game

        public string SaveVersion { get; set; }

        //save player information

        public Player Player { get; set; }
        /// <summary>
        /// Floor numbering starts at 1 for a new save.
        /// </summary>
        public int CurrentFloor { get; set; }

        /// <summary>
        /// Assimilated from accompanying listing in the SaveManager to keep track of the consistency of the filename used to generate this data
        /// </summary>

        public string SaveFilename
        {
            get;
            set;
        }

        public int Seed
        {
            get;
            set;
        }

        /// <summary>
        /// Generates some generic save data if we can't find any to load.
        /// </summary>
        public static PlayerSaveData CreateNewSaveData()
        {
            // Only the version and floor are set here; the caller must supply the Player.
            return new PlayerSaveData()
            {
                SaveVersion = "1",
                CurrentFloor = 1
            };
        }
    }
}
