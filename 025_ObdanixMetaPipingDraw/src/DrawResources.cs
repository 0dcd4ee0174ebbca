namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Names of the anchor-plate stiffener shapes. A name holds its prefix (web, extra, flange
    /// side) and its X-axis descriptor, so that a shape's partner is found by swapping the
    /// descriptor for its reverse.
    /// </summary>
    public static class DrawResources
    {
        public const string DrawStiffenerExtraShapeNamePrefix = "StiffenerExtra";
        public const string DrawStiffenerFlangeNegativeYBottomShapeName = "StiffenerFlangeNegativeYBottom";
        public const string DrawStiffenerFlangeNegativeYDirectionPartNamePrefix = "NegativeY";
        public const string DrawStiffenerFlangeNegativeYLeftBottomShapeName = "StiffenerFlangeNegativeYLeftBottom";
        public const string DrawStiffenerFlangeNegativeYLeftTopShapeName = "StiffenerFlangeNegativeYLeftTop";
        public const string DrawStiffenerFlangeNegativeYRightBottomShapeName = "StiffenerFlangeNegativeYRightBottom";
        public const string DrawStiffenerFlangeNegativeYRightTopShapeName = "StiffenerFlangeNegativeYRightTop";
        public const string DrawStiffenerFlangeNegativeYTopShapeName = "StiffenerFlangeNegativeYTop";
        public const string DrawStiffenerFlangePositiveYBottomShapeName = "StiffenerFlangePositiveYBottom";
        public const string DrawStiffenerFlangePositiveYLeftBottomShapeName = "StiffenerFlangePositiveYLeftBottom";
        public const string DrawStiffenerFlangePositiveYLeftTopShapeName = "StiffenerFlangePositiveYLeftTop";
        public const string DrawStiffenerFlangePositiveYRightBottomShapeName = "StiffenerFlangePositiveYRightBottom";
        public const string DrawStiffenerFlangePositiveYRightTopShapeName = "StiffenerFlangePositiveYRightTop";
        public const string DrawStiffenerFlangePositiveYTopShapeName = "StiffenerFlangePositiveYTop";
        public const string DrawStiffenerMiddleNegativeYBottomShapeName = "StiffenerMiddleNegativeYBottom";
        public const string DrawStiffenerMiddleNegativeYTopShapeName = "StiffenerMiddleNegativeYTop";
        public const string DrawStiffenerMiddlePositiveYBottomShapeName = "StiffenerMiddlePositiveYBottom";
        public const string DrawStiffenerMiddlePositiveYTopShapeName = "StiffenerMiddlePositiveYTop";
        public const string DrawStiffenerPlateBottomShapeNamePrefix = "StiffenerPlateBottom";
        public const string DrawStiffenerPlateTopShapeNamePrefix = "StiffenerPlateTop";
        public const string DrawStiffenerWebNegativeXBottomShapeName = "StiffenerWebNegativeXBottom";
        public const string DrawStiffenerWebNegativeXNegativeYBottomShapeName = "StiffenerWebNegativeXNegativeYBottom";
        public const string DrawStiffenerWebNegativeXNegativeYTopShapeName = "StiffenerWebNegativeXNegativeYTop";
        public const string DrawStiffenerWebNegativeXPositiveYBottomShapeName = "StiffenerWebNegativeXPositiveYBottom";
        public const string DrawStiffenerWebNegativeXPositiveYTopShapeName = "StiffenerWebNegativeXPositiveYTop";
        public const string DrawStiffenerWebNegativeXTopShapeName = "StiffenerWebNegativeXTop";
        public const string DrawStiffenerWebPositiveXBottomShapeName = "StiffenerWebPositiveXBottom";
        public const string DrawStiffenerWebPositiveXNegativeYBottomShapeName = "StiffenerWebPositiveXNegativeYBottom";
        public const string DrawStiffenerWebPositiveXNegativeYTopShapeName = "StiffenerWebPositiveXNegativeYTop";
        public const string DrawStiffenerWebPositiveXPositiveYBottomShapeName = "StiffenerWebPositiveXPositiveYBottom";
        public const string DrawStiffenerWebPositiveXPositiveYTopShapeName = "StiffenerWebPositiveXPositiveYTop";
        public const string DrawStiffenerWebPositiveXTopShapeName = "StiffenerWebPositiveXTop";
        public const string DrawStiffenerWebShapeNamePrefix = "StiffenerWeb";
        public const string DrawDescriptorXAxisExtruder = "PositiveX";
        public const string DrawDescriptorReverseXAxisExtruder = "NegativeX";
    }
}
