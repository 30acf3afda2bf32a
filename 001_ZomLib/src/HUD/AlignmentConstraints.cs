/*
 * The constraints an element is added with: its anchor, margins as a fraction of the client size,
 * pads in pixels, and whether it may leave the safe area. A value type: callers pass default(AlignmentConstraints).
 */
namespace HUD
{
    public struct AlignmentConstraints
    {
        public Alignment AlignmentType;
        public bool AllowOutsideSafeArea;
        public float HorizontalMargin;
        public float VerticalMargin;
        public float HorizontalPad;
        public float VerticalPad;
    }
}
