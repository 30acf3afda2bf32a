/*
 * Abstract base for item templates, holding the level, name, texture and drop flags that
 * WeaponTemplate inherits.
 */
namespace ZomDataTypes
{
    public abstract class ItemTemplate
    {
        #region Fields

        public int Level;
        public string Name;
        public string TextureName;
        public bool MonsterOnly;
        public float MagicChance;

        #endregion
    }
}
