/*
 * Placement rules for one decal texture, using CornerType flag sets for allowed, required and
 * forbidden corners.
 */
namespace ZomDataTypes
{
    public class StaticDecalDefinition
    {
        #region Fields

        public string TextureName;
        public CornerType ValidCornerTypes;
        public CornerType RequiredCornerTypes;
        public CornerType InvalidCornerTypes;
        public bool ValidOnFloor;

        #endregion
    }
}
