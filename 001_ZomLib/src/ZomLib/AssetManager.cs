/*
 * Loads the sprite sheets used while a level is played, through the given ContentManager. The
 * universal, player and monster sheets come from fixed paths. The tile and prop sheets are taken
 * from the folder that ThemeUtil.GetFolderName returns for the level's theme.
 */
#region using statements

using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using Core;
using ZomDataTypes;

#endregion

namespace ZomLib
{
    public class AssetManager
    {
        public SpriteSheet SpriteSheet { get; set; }
        public SpriteSheet MapSpriteSheet { get; set; }
        public SpriteSheet PropSpriteSheet { get; set; }
        public SpriteSheet PlayerSpriteSheet { get; set; }
        public SpriteSheet MonsterSpriteSheet { get; set; }

        internal void LoadContent(ContentManager content, ThemeEnum theme)
        {
            // Load all of the magical content stuffs.
            
            //universal
            SpriteSheet = content.Load<SpriteSheet>(@"texture\spritesheet");
            
            //level texture
            MapSpriteSheet = content.Load<SpriteSheet>(@"texture\level\" + ThemeUtil.GetFolderName(theme) + @"\tiles\tiles");
            // The same theme folder holds both tiles\tiles and props\props, so both sheets change
            // together when the theme changes.
            PropSpriteSheet = content.Load<SpriteSheet>(@"texture\level\" + ThemeUtil.GetFolderName(theme) + @"\props\props");
            
            //used in more than one place
            PlayerSpriteSheet = content.Load<SpriteSheet>(@"texture\monster\playerSpriteSheet");
            MonsterSpriteSheet = content.Load<SpriteSheet>(@"texture\monster\monsterSpriteSheet");
        }
    }
}
