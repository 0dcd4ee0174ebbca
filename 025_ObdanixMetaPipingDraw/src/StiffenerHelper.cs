using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Contains helper methods to draw the shape of stiffeners connected to a beam.
    /// </summary>
    public static class StiffenerHelper
    {
        /// <summary>
        /// The list of the shapes creating the stiffener lined up with the flange of a beam.
        /// </summary>
        /// <param name="aAnchorPlate">The anchor plate containing the stiffeners.</param>
        /// <param name="aBeam">The beam to connect to the stiffeners.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        /// <param name="aBeamAxisExtension">A flag which determines whether the shapes will be considered in the center of beam(false) or not(true).</param>
        /// <returns>A list of shapes creating the stiffeners connected to a beam.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Shape> CreateStiffenerShapesLocalToBeam(AnchorPlate aAnchorPlate, Beam aBeam, bool aFor2DDrawing, bool aBeamAxisExtension = false)
        {
            List<Shape> resultShapeList = new List<Shape>();

            // Without a stiffener the result is an empty list, not null. In that case neither the
            // configuration shapes nor the plate shapes are produced.
            if (aAnchorPlate.Stiffener != null)
            {
                // h and b are half the section height and width. The outlines are therefore placed
                // symmetrically about the beam centre at 0.
                double h = (double)aBeam.Section.H / 2.0;
                double b = (double)aBeam.Section.B / 2.0;
                double tf = (double)aBeam.Section.Tf;
                double tw = (double)aBeam.Section.Tw;

                double rw = (double)aAnchorPlate.Stiffener.WebThickness;
                double rf = (double)aAnchorPlate.Stiffener.FlangeThickness;

                // ow and of are the margins that centre a stiffener plate within the beam's web or
                // flange thickness. For example, a beam web of 10 and a stiffener web of 8 give ow
                // = 1. They turn negative when the stiffener is thicker than the beam part.
                double ow = (tw - rw) / 2.0;
                double of = (tf - rf) / 2.0;

                // These offsets are non-zero only when aBeamAxisExtension is set. They pull the
                // outline ends inward by half the beam thickness, so the shapes reach toward the
                // beam axis. For example, tw = 10 gives oAdjX = 5.
                double oAdjX = aBeamAxisExtension ? tw / 2.0 : 0.0;
                double oAdjY = aBeamAxisExtension ? tf / 2.0 : 0.0;

                // A configuration not listed below adds no section shapes. Even then, the
                // stiffener plates are still appended afterwards.
                switch (aAnchorPlate.Stiffener.Configuration)
                {
                    case StiffenerConfiguration.TOP_ONLY:

                        // A section type not listed here adds nothing for this configuration.
                        switch (aBeam.Section.Type)
                        {
                            case BeamSectionType.I:
                                AppendTopStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.H:
                                AppendTopStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Tee:
                                AppendTopStiffenerShapesForTSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Channel:
                                AppendTopStiffenerShapesForChannelSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                        }
                        break;
                    case StiffenerConfiguration.BOTTOM_ONLY:
                        switch (aBeam.Section.Type)
                        {
                            case BeamSectionType.I:
                                AppendBottomStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.H:
                                AppendBottomStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Tee:
                                AppendBottomStiffenerShapesForTSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Channel:
                                AppendBottomStiffenerShapesForChannelSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                        }
                        break;
                    // For BOTH, the top shapes are appended before the bottom shapes. Callers
                    // reading the list in order see them in that sequence.
                    case StiffenerConfiguration.BOTH:
                        switch (aBeam.Section.Type)
                        {
                            case BeamSectionType.I:
                                AppendTopStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendBottomStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.H:
                                AppendTopStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendBottomStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Tee:
                                AppendTopStiffenerShapesForTSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendBottomStiffenerShapesForTSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.Channel:
                                AppendTopStiffenerShapesForChannelSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendBottomStiffenerShapesForChannelSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                        }
                        break;
                    case StiffenerConfiguration.MIDDLE:
                        switch (aBeam.Section.Type)
                        {
                            case BeamSectionType.I:
                                AppendMiddleStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.H:
                                AppendMiddleStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                        }
                        break;
                    case StiffenerConfiguration.MIDDLE_WITH_EXTRA:
                        switch (aBeam.Section.Type)
                        {
                            case BeamSectionType.I:
                                AppendMiddleStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendExtraStiffenerShapesForISection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                            case BeamSectionType.H:
                                AppendMiddleStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                AppendExtraStiffenerShapesForHSection(resultShapeList, aAnchorPlate, h, b, tf, tw, rw, rf, ow, of, oAdjX, oAdjY, aFor2DDrawing);
                                break;
                        }
                        break;
                }

                // Plate shapes always come after the configuration shapes. Each plate adds two
                // outlines, a bottom one and a top one, or none if it has zero length.
                if (aAnchorPlate.Stiffener.StiffenerPlates.Count > 0)
                {
                    foreach (var lStiffenerPlate in aAnchorPlate.Stiffener.StiffenerPlates)
                    {
                        AppendStiffenerPlateShapes(resultShapeList, lStiffenerPlate, aAnchorPlate, aFor2DDrawing);
                    }
                }
            }

            return resultShapeList;
        }

        /// <summary>
        /// Appends I Section shapes for top-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendTopStiffenerShapesForISection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // Web Negative X Direction - Bottom Length(from Flange)
            Shape lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -rw / 2.0, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, rw / 2.0, 0.0, true);
            // The outline name is how later code identifies a shape. The pairing in
            // TransformStiffenerShapesToExtrudableOnes finds a partner by editing the name, so
            // changing any of these names changes which shapes get paired.
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXBottomShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Negative X Direction - Top Length(from Desired Height)
            lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -rw / 2.0, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, rw / 2.0, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXTopShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Positive X Direction - Bottom Length(from Flange)
            Shape lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -rw / 2.0, -h + oAdjY, rw / 2.0, 0.0, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXBottomShapeName;
            aShapeList.Add(lRectWebPlaneLeft);

            // Web Positive X Direction - Top Length(from Desired Height)
            lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, -rw / 2.0, -h + oAdjY, rw / 2.0, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXTopShapeName;
            aShapeList.Add(lRectWebPlaneLeft);
        }

        /// <summary>
        /// Appends Channel Section shapes for top-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendTopStiffenerShapesForChannelSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // Web Negative X Direction - Bottom Length(from Flange)
            Shape lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -rw / 2.0, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, rw / 2.0, 0.0, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXBottomShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Negative X Direction - Top Length(from Desired Height)
            lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -rw / 2.0, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, rw / 2.0, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXTopShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Positive X Direction - Bottom Length(from Flange)
            Shape lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -rw / 2.0, -h + oAdjY, rw / 2.0, 0.0, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXBottomShapeName;
            aShapeList.Add(lRectWebPlaneLeft);

            // Web Positive X Direction - Top Length(from Desired Height)
            lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, -rw / 2.0, -h + oAdjY, rw / 2.0, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXTopShapeName;
            aShapeList.Add(lRectWebPlaneLeft);
        }

        /// <summary>
        /// Appends H Section shapes for top-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendTopStiffenerShapesForHSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // The 2D flag picks which side of the web the plate lies on. The 2D case uses the
            // negative-Y side, from -b + ow to -b + ow + rw. The other case uses the positive-Y
            // side, from b - ow - rw to b - ow. For example, with b = 100, ow = 1 and rw = 8, that
            // is -99..-91 versus 91..99.
            if (aFor2DDrawing)
            {
                // Web Negative X Direction
                Shape lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -b + ow, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, -b + ow + rw, 0.0, true);
                lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXBottomShapeName;
                aShapeList.Add(lRectWebPlaneRight);

                // Web Negative X Direction - Top Length(from Desired Height)
                lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -b + ow, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, -b + ow + rw, aAnchorPlate.Stiffener.Height, true);
                lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXTopShapeName;
                aShapeList.Add(lRectWebPlaneRight);

                // Web Positive X Direction
                Shape lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -b + ow, -h + oAdjY, -b + ow + rw, 0.0, true);
                lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXBottomShapeName;
                aShapeList.Add(lRectWebPlaneLeft);

                // Web Positive X Direction - Top Length(from Desired Height)
                lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, -b + ow, -h + oAdjY, -b + ow + rw, aAnchorPlate.Stiffener.Height, true);
                lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXTopShapeName;
                aShapeList.Add(lRectWebPlaneLeft);
            }
            else
            {
                // Web Negative X Direction
                Shape lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, b - ow - rw, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, b - ow, 0.0, true);
                lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXBottomShapeName;
                aShapeList.Add(lRectWebPlaneRight);

                // Web Negative X Direction - Top Length(from Desired Height)
                lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, b - ow - rw, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, b - ow, aAnchorPlate.Stiffener.Height, true);
                lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXTopShapeName;
                aShapeList.Add(lRectWebPlaneRight);

                // Web Positive X Direction 
                Shape lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, b - ow - rw, -h + oAdjY, b - ow, 0.0, true);
                lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXBottomShapeName;
                aShapeList.Add(lRectWebPlaneLeft);

                // Web Positive X Direction - Top Length(from Desired Height)
                lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, b - ow - rw, -h + oAdjY, b - ow, aAnchorPlate.Stiffener.Height, true);
                lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXTopShapeName;
                aShapeList.Add(lRectWebPlaneLeft);
            }
        }

        /// <summary>
        /// Appends T Section shapes for top-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendTopStiffenerShapesForTSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // Web Negative X Direction
            Shape lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -b + ow, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, -b + ow + rw, 0.0, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYBottomShapeName;
            aShapeList.Add(lRectWebPlaneRight);
            // This is the positive-Y counterpart of the outline above, mirrored about the section
            // centre with the same X extent.
            lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, b - ow - rw, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, b - ow, 0.0, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYBottomShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Negative X Direction - Top Length(from Desired Height)
            lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, -b + ow, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, -b + ow + rw, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYTopShapeName;
            aShapeList.Add(lRectWebPlaneRight);
            lRectWebPlaneRight = Shape.CreateLocalRectangle(h - oAdjY, b - ow - rw, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - oAdjY, b - ow, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneRight.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYTopShapeName;
            aShapeList.Add(lRectWebPlaneRight);

            // Web Positive X Direction - Bottom Length(from Flange)
            Shape lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -b + ow, -h + oAdjY, -b + ow + rw, 0.0, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYBottomShapeName;
            aShapeList.Add(lRectWebPlaneLeft);
            lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, b - ow - rw, -h + oAdjY, b - ow, 0.0, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYBottomShapeName;
            aShapeList.Add(lRectWebPlaneLeft);

            // Web Positive X Direction - Top Length(from Desired Height)
            lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, -b + ow, -h + oAdjY, -b + ow + rw, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYTopShapeName;
            aShapeList.Add(lRectWebPlaneLeft); 
            lRectWebPlaneLeft = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + oAdjY, b - ow - rw, -h + oAdjY, b - ow, aAnchorPlate.Stiffener.Height, true);
            lRectWebPlaneLeft.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYTopShapeName;
            aShapeList.Add(lRectWebPlaneLeft);
        }

        /// <summary>
        /// Appends I Section shapes for bottom-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendBottomStiffenerShapesForISection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // In the 2D case the flange stiffeners span outward from the flange edge at ±b. In the
            // other case the Y sides are swapped and the X bounds are given in the opposite order.
            // Each outline keeps its name, so the pairing still matches on names rather than on
            // position.
            if (aFor2DDrawing)
            {
                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of + rf, b, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of, b, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of + rf, b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of, b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b, -h + of + rf, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b, h - of, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b, -h + of + rf, -b - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b, h - of, -b - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);
            }
            else
            {
                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b, -h + of, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b, h - of - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b, -h + of, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b, h - of - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of, -b, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of - rf, -b, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of, -b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of - rf, -b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);
            }
        }

        /// <summary>
        /// Appends H Section shapes for bottom-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendBottomStiffenerShapesForHSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            if (aFor2DDrawing)
            {
                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of + rf, b, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of + rf, b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of, b, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of, b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b + oAdjX, -h + of + rf, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b + oAdjX, -h + of + rf, -b + oAdjX - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b + oAdjX, h - of, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b + oAdjX, h - of, -b + oAdjX - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);
            }
            else
            {
                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b - oAdjX, -h + of, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b - oAdjX, h - of - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b - oAdjX, -h + of, b - oAdjX + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b - oAdjX, h - of - rf, b - oAdjX + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of, -b, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of - rf, -b, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of, -b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of - rf, -b, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);
            }
        }

        /// <summary>
        /// Appends Channel Section shapes for bottom-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendBottomStiffenerShapesForChannelSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // A channel gets one flange stiffener per Y side. It is centred on X = 0 with a width
            // of rf, and its Y extent starts at ±h, pulled in by oAdjY when the extension is on.
            if (aFor2DDrawing)
            {
                // Flange Upper
                Shape lRectFlanitePositiveY = Shape.CreateLocalRectangle(-rf / 2.0, h + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, rf / 2.0, h - oAdjY, 0.0, false);
                lRectFlanitePositiveY.Name = DrawResources.DrawStiffenerFlangePositiveYBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveY);

                // Flange Upper
                lRectFlanitePositiveY = Shape.CreateLocalRectangle(-rf / 2.0, h + aAnchorPlate.Stiffener.FlangePositiveYTopLength - oAdjY, rf / 2.0, h - oAdjY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveY.Name = DrawResources.DrawStiffenerFlangePositiveYTopShapeName;
                aShapeList.Add(lRectFlanitePositiveY);

                // Flange Lower
                Shape lRectFlaniteNegativeY = Shape.CreateLocalRectangle(-rf / 2.0, -h + oAdjY, rf / 2.0, -h - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeY.Name = DrawResources.DrawStiffenerFlangeNegativeYBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeY);

                // Flange Lower
                lRectFlaniteNegativeY = Shape.CreateLocalRectangle(-rf / 2.0, -h + oAdjY, rf / 2.0, -h - aAnchorPlate.Stiffener.FlangeNegativeYTopLength + oAdjY, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeY.Name = DrawResources.DrawStiffenerFlangeNegativeYTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeY);
            }
            else
            {
                // Flange Lower
                Shape lRectFlaniteNegativeY = Shape.CreateLocalRectangle(rf / 2.0, h - oAdjY, -rf / 2.0, h + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeY.Name = DrawResources.DrawStiffenerFlangeNegativeYBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeY);

                // Flange Lower
                lRectFlaniteNegativeY = Shape.CreateLocalRectangle(rf / 2.0, h - oAdjY, -rf / 2.0, h + aAnchorPlate.Stiffener.FlangeNegativeYTopLength - oAdjY, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeY.Name = DrawResources.DrawStiffenerFlangeNegativeYTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeY);

                // Flange Upper
                Shape lRectFlanitePositiveY = Shape.CreateLocalRectangle(rf / 2.0, -h - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -rf / 2.0, -h + oAdjY, 0.0, false);
                lRectFlanitePositiveY.Name = DrawResources.DrawStiffenerFlangePositiveYBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveY);

                // Flange Upper
                lRectFlanitePositiveY = Shape.CreateLocalRectangle(rf / 2.0, -h - aAnchorPlate.Stiffener.FlangePositiveYTopLength + oAdjY, -rf / 2.0, -h + oAdjY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveY.Name = DrawResources.DrawStiffenerFlangePositiveYTopShapeName;
                aShapeList.Add(lRectFlanitePositiveY);
            }
        }

        /// <summary>
        /// Appends T Section shapes for bottom-only stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendBottomStiffenerShapesForTSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            if (aFor2DDrawing)
            {
                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of + rf, b - oAdjX, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength - oAdjX, -h + of + rf, b - oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of, b - oAdjX, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + aAnchorPlate.Stiffener.FlangePositiveYTopLength - oAdjX, h - of, b - oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b + oAdjX, -h + of + rf, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b + oAdjX, -h + of + rf, -b + oAdjX - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b + oAdjX, h - of, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b + oAdjX, h - of, -b + oAdjX - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);
            }
            else
            {
                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b - oAdjX, -h + of, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b - oAdjX, h - of - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b - oAdjX, -h + of, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength - oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b - oAdjX, h - of - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength - oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of, -b + oAdjX, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of - rf, -b + oAdjX, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength + oAdjX, -h + of, -b + oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - aAnchorPlate.Stiffener.FlangePositiveYTopLength + oAdjX, h - of - rf, -b + oAdjX, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);
            }
        }

        /// <summary>
        /// Appends I Section shapes for middle stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendMiddleStiffenerShapesForISection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // These adjustments are non-zero whenever either offset is non-zero, which in practice
            // means the extension was requested. The stiffener is then shifted by half its own
            // thickness in Y and by half the beam flange thickness in X. For example, rw = 8 and
            // tf = 12 give shifts of 4 and 6.
            double lYAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : rw / 2;
            double lXAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : tf / 2;

            // Web Negative X Direction - Bottom Length(from Flange)
            Shape lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b - rw + lYAdjust, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, -b + lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b - lYAdjust, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, b + rw - lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b - rw + lYAdjust, h - lXAdjust + aAnchorPlate.Stiffener.WebNegativeXTopLength, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYTopShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b - lYAdjust, h - lXAdjust + aAnchorPlate.Stiffener.WebNegativeXTopLength, b + rw - lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYTopShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -b - rw + lYAdjust, -h + lXAdjust, -b + lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, b - lYAdjust, -h + lXAdjust, b + rw - lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust - aAnchorPlate.Stiffener.WebPositiveXTopLength, -b - rw + lYAdjust, -h + lXAdjust, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYTopShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust - aAnchorPlate.Stiffener.WebPositiveXTopLength, b - lYAdjust, -h + lXAdjust, b + rw - lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYTopShapeName;
            aShapeList.Add(lRectWeb);

            // The middle outlines run between the two flanges, from -h to h, shortened at each end
            // by lXAdjust. They are added on both Y sides, at both the bottom and the top.
            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, b - lYAdjust, h - lXAdjust, b + rw - lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, -b - rw + lYAdjust, h - lXAdjust, -b + lYAdjust, 0.0, true);
            lRectWeb.Name = DrawResources.DrawStiffenerMiddleNegativeYBottomShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, b - lYAdjust, h - lXAdjust, b + rw - lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYTopShapeName;
            aShapeList.Add(lRectWeb);

            lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, -b - rw + lYAdjust, h - lXAdjust, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
            lRectWeb.Name = DrawResources.DrawStiffenerMiddleNegativeYTopShapeName;
            aShapeList.Add(lRectWeb);
        }

        /// <summary>
        /// Appends H Section shapes for middle stiffener configuration.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendMiddleStiffenerShapesForHSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            double lYAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : rw / 2;
            double lXAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : tf / 2;

            // An H section gets middle stiffeners on one Y side only, chosen by the 2D flag. The
            // 2D case uses +b, and the negative-Y names are kept for those outlines.
            if (aFor2DDrawing)
            {
                // Web Negative X Direction - Bottom Length(from Flange)
                Shape lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b + rw + lYAdjust, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, b + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b + rw + lYAdjust, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - lXAdjust, b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYTopShapeName;
                aShapeList.Add(lRectWeb);

                // In the 2D case this outline is shifted by oAdjX as well as lYAdjust.
                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b + oAdjX + lYAdjust + rw, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, -b + oAdjX + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b + oAdjX + lYAdjust + rw, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - lXAdjust, -b + oAdjX + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, b + rw + lYAdjust, -h + lXAdjust, b + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + lXAdjust, b + rw + lYAdjust, -h + lXAdjust, b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -b + oAdjX + lYAdjust + rw, -h + lXAdjust, -b + oAdjX + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + lXAdjust, -b + oAdjX + lYAdjust + rw, -h + lXAdjust, -b + oAdjX + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, b - lYAdjust, h - lXAdjust, b - lYAdjust + rw, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, b - lYAdjust, h - lXAdjust, b - lYAdjust + rw, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYTopShapeName;
                aShapeList.Add(lRectWeb);
            }
            else
            {
                // Web Negative X Direction - Bottom Length(from Flange)
                Shape lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b - rw, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, b, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, b - rw, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - lXAdjust, b, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXNegativeYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b + lYAdjust + rw, h + aAnchorPlate.Stiffener.WebNegativeXBottomLength, -b + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(h - lXAdjust, -b + lYAdjust + rw, h + aAnchorPlate.Stiffener.WebNegativeXTopLength - lXAdjust, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebNegativeXPositiveYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, b - rw, -h + lXAdjust, b, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + lXAdjust, b - rw, -h + lXAdjust, b, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXNegativeYTopShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXBottomLength, -b + lYAdjust + rw, -h + lXAdjust, -b + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);
                lRectWeb = Shape.CreateLocalRectangle(-h - aAnchorPlate.Stiffener.WebPositiveXTopLength + lXAdjust, -b + lYAdjust + rw, -h + lXAdjust, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerWebPositiveXPositiveYTopShapeName;
                aShapeList.Add(lRectWeb);

                // For an H section, only the positive-Y middle outlines exist. In the non-2D case
                // they are placed at the -b side.
                lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, -b + lYAdjust + rw, h - lXAdjust, -b + lYAdjust, 0.0, true);
                lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYBottomShapeName;
                aShapeList.Add(lRectWeb);

                lRectWeb = Shape.CreateLocalRectangle(-h + lXAdjust, -b + lYAdjust + rw, h - lXAdjust, -b + lYAdjust, aAnchorPlate.Stiffener.Height, true);
                lRectWeb.Name = DrawResources.DrawStiffenerMiddlePositiveYTopShapeName;
                aShapeList.Add(lRectWeb);
            }
        }

        /// <summary>
        /// Appends I Section shapes for middle stiffener configuration with extra.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendExtraStiffenerShapesForISection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // lExtraY is set to rw only when the extension is on. It moves the inner end of each
            // extra flange stiffener inward by one stiffener thickness, so it meets the middle
            // stiffener.
            double lExtraY = oAdjX == 0 && oAdjY == 0 ? 0 : rw;

            if (aFor2DDrawing)
            {
                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + rw + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of + rf, b + rw - lExtraY, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + rw + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of, b + rw - lExtraY, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of, b + rw + aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of + rf, b + rw - lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of - rf, b + rw + aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of, b + rw - lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b - rw + lExtraY, -h + of + rf, -b - rw - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b - rw + lExtraY, h - of, -b - rw - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of, -b - rw + lExtraY, -h + of + rf, -b - rw - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of - rf, -b - rw + lExtraY, h - of, -b - rw - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);
            }
            else
            {
                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b + rw - lExtraY, -h + of, b + rw + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b + rw - lExtraY, h - of - rf, b + rw + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + of + rf, b + rw - lExtraY, -h + of, b + rw - lExtraY + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - of, b + rw - lExtraY, h - of - rf, b + rw - lExtraY + aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + of, -b - rw + lExtraY, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - of - rf, -b - rw + lExtraY, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + of + rf, -b - rw + lExtraY - aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + of, -b - rw + lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - of, -b - rw + lExtraY - aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - of - rf, -b - rw + lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);
            }
        }

        /// <summary>
        /// Appends H Section shapes for middle stiffener configuration with extra.
        /// </summary>
        /// <param name="aShapeList">List of shapes to which the stiffener is appended.</param>
        /// <param name="aAnchorPlate">Anchor plate to which the stiffener belongs.</param>
        /// <param name="h">H-beam based half H.</param>
        /// <param name="b">H-beam based half B.</param>
        /// <param name="tf">H-beam based Tf.</param>
        /// <param name="tw">H-beam based Tw.</param>
        /// <param name="rw">Stiffener web thickness.</param>
        /// <param name="rf">Stiffener flange thickness.</param>
        /// <param name="ow">H-beam based ow. (H-beam Sectional Web Thickness - stiffener web thickness) / 2.0</param>
        /// <param name="of">H-beam based of. (H-beam Sectional Flange Thickness - stiffener flange thickness) / 2.0</param>
        /// <param name="oAdjX">Half the beam web thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="oAdjY">Half the beam flange thickness when the shapes are extended to the beam axis, otherwise 0.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing. Selects the side on which the shapes are placed.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendExtraStiffenerShapesForHSection(List<Shape> aShapeList, AnchorPlate aAnchorPlate, double h, double b, double tf, double tw, double rw, double rf, double ow, double of, double oAdjX, double oAdjY, bool aFor2DDrawing)
        {
            // All four adjustments switch on together when the extension is requested. lZAdjust is
            // half the stiffener flange thickness and centres the extra stiffener in X.
            double lExtraY = oAdjX == 0 && oAdjY == 0 ? 0 : rw;
            double lYAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : tw / 2;
            double lXAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : tf / 2;
            double lZAdjust = oAdjX == 0 && oAdjY == 0 ? 0 : rf / 2;

            if (aFor2DDrawing)
            {
                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + lXAdjust - lZAdjust, b + rw + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h + lXAdjust - lZAdjust + rf, b - lExtraY + rw, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + lXAdjust - lZAdjust, b - lExtraY + rw + aAnchorPlate.Stiffener.FlangePositiveYTopLength, -h + lXAdjust - lZAdjust + rf, b - lExtraY + rw, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - lXAdjust + lZAdjust - rf, b + rw + aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - lXAdjust + lZAdjust, b - lExtraY + rw, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h - lXAdjust + lZAdjust - rf, b - lExtraY + rw + aAnchorPlate.Stiffener.FlangePositiveYTopLength, h - lXAdjust + lZAdjust, b - lExtraY + rw, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + lXAdjust - lZAdjust, -b + lYAdjust, -h + lXAdjust - lZAdjust + rf, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + lXAdjust - lZAdjust, -b + lYAdjust, -h + lXAdjust - lZAdjust + rf, -b + lYAdjust - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - lXAdjust + lZAdjust - rf, -b + lYAdjust, h - lXAdjust + lZAdjust, -b - aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h - lXAdjust + lZAdjust - rf, -b + lYAdjust, h - lXAdjust + lZAdjust, -b + lYAdjust - aAnchorPlate.Stiffener.FlangeNegativeYTopLength, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);
            }
            else
            {
                // Flange Lower Left
                Shape lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + rf, b - lYAdjust, -h, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                Shape lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h, b - lYAdjust, h - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYBottomLength, 0.0, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightBottomShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Lower Left
                lRectFlaniteNegativeYLeft = Shape.CreateLocalRectangle(-h + rf, b - lYAdjust, -h, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength - lYAdjust, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYLeft.Name = DrawResources.DrawStiffenerFlangeNegativeYLeftTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYLeft);

                // Flange Lower Right
                lRectFlaniteNegativeYRight = Shape.CreateLocalRectangle(h, b - lYAdjust, h - rf, b + aAnchorPlate.Stiffener.FlangeNegativeYTopLength - lYAdjust, aAnchorPlate.Stiffener.Height, false);
                lRectFlaniteNegativeYRight.Name = DrawResources.DrawStiffenerFlangeNegativeYRightTopShapeName;
                aShapeList.Add(lRectFlaniteNegativeYRight);

                // Flange Upper Left
                Shape lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + rf, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, -h, -b - rw + lExtraY, 0.0, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                Shape lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYBottomLength, h - rf, -b - rw + lExtraY, 0.0, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightBottomShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);

                // Flange Upper Left
                lRectFlanitePositiveYLeft = Shape.CreateLocalRectangle(-h + rf, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYTopLength + lExtraY, -h, -b - rw + lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYLeft.Name = DrawResources.DrawStiffenerFlangePositiveYLeftTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYLeft);

                // Flange Upper Right
                lRectFlanitePositiveYRight = Shape.CreateLocalRectangle(h, -b - rw - aAnchorPlate.Stiffener.FlangePositiveYTopLength + lExtraY, h - rf, -b - rw + lExtraY, aAnchorPlate.Stiffener.Height, false);
                lRectFlanitePositiveYRight.Name = DrawResources.DrawStiffenerFlangePositiveYRightTopShapeName;
                aShapeList.Add(lRectFlanitePositiveYRight);
            }
        }

        /// <summary>
        /// Appends additional shape.
        /// </summary>
        /// <param name="aShapeList">Shape list to which the stiffener is appended.</param>
        /// <param name="aStiffenerPlate">Additional stiffener plate to draw.</param>
        /// <param name="aAnchorPlate">The anchor plate to which the stiffener-plate belongs.</param>
        /// <param name="aFor2DDrawing">Indicates that the shapes are required for a 2D drawing.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendStiffenerPlateShapes(List<Shape> aShapeList, StiffenerPlate aStiffenerPlate, AnchorPlate aAnchorPlate, bool aFor2DDrawing)
        {
            // dir is always 1 here, so the Y values pass through unchanged. The factor is still
            // applied to every Y below, so any other value would mirror the plate in Y.
            double dir = 1;
            Vector3D lStiffenerPlateVector = new Vector3D(aStiffenerPlate.X2 - aStiffenerPlate.X1, dir * (aStiffenerPlate.Y2 - aStiffenerPlate.Y1), 0);

            // A plate whose two end points coincide has no direction. It is skipped and produces
            // no shapes, because Normalize on a zero vector would give invalid coordinates.
            if (lStiffenerPlateVector.LengthSquared > 0)
            {
                // Crossing +Z with the in-plane plate direction gives a vector that is horizontal
                // and perpendicular to the plate line. Its length is then set to half the plate
                // thickness.
                Vector3D cross = Vector3D.CrossProduct(new Vector3D(0, 0, 1), lStiffenerPlateVector);
                cross.Normalize();
                // The outline is centred on the line from (X1,Y1) to (X2,Y2). For example, from
                // (0,0) to (100,0) with a thickness of 10, cross becomes (0,5,0). The bottom
                // corners are then (0,-5), (100,-5), (100,5) and (0,5).
                cross *= (aStiffenerPlate.Thickness) / 2;

                // The index in the stiffener plate list makes each plate's shape names distinct.
                // If the same plate object appears more than once, IndexOf returns its first
                // position, so those entries get the same name.
                var lSpecificIdxInList = aAnchorPlate.Stiffener.StiffenerPlates.IndexOf(aStiffenerPlate);

                Shape lShapeBottom = new Shape();
                lShapeBottom.Thickness = aStiffenerPlate.Thickness;
                lShapeBottom.Name = String.Format(DrawResources.DrawStiffenerPlateBottomShapeNamePrefix, lSpecificIdxInList);
                // The four corners run from the -cross side at the start, along to the end, then
                // back on the +cross side. The top shape uses the same order, so the bottom and
                // top outlines correspond corner by corner.
                lShapeBottom.Add(new Point3D(aStiffenerPlate.X1 - cross.X, dir * aStiffenerPlate.Y1 - cross.Y, 0));
                lShapeBottom.Add(new Point3D(aStiffenerPlate.X1 - cross.X + lStiffenerPlateVector.X, dir * aStiffenerPlate.Y1 - cross.Y + lStiffenerPlateVector.Y, 0));
                lShapeBottom.Add(new Point3D(aStiffenerPlate.X1 + cross.X + lStiffenerPlateVector.X, dir * aStiffenerPlate.Y1 + cross.Y + lStiffenerPlateVector.Y, 0));
                lShapeBottom.Add(new Point3D(aStiffenerPlate.X1 + cross.X, dir * aStiffenerPlate.Y1 + cross.Y, 0));
                // The bottom outline sits at Z 0 and uses the full length between the two end
                // points.
                aShapeList.Add(lShapeBottom);

                // The direction is kept, but the length is replaced by TopLength, so the top edge
                // can be shorter or longer than the bottom edge. For example, with the plate above
                // and a TopLength of 40, the top corners are (0,-5), (40,-5), (40,5) and (0,5).
                lStiffenerPlateVector.Normalize();
                lStiffenerPlateVector *= aStiffenerPlate.TopLength;

                Shape lShapeTop = new Shape();
                lShapeTop.Thickness = aStiffenerPlate.Thickness;
                lShapeTop.Name = String.Format(DrawResources.DrawStiffenerPlateTopShapeNamePrefix, lSpecificIdxInList);
                // The top outline starts at the same (X1,Y1) end as the bottom one, but at the
                // plate's Height. Any difference in length therefore shows at the X2 end only.
                lShapeTop.Add(new Point3D(aStiffenerPlate.X1 - cross.X, dir * aStiffenerPlate.Y1 - cross.Y, aStiffenerPlate.Height));
                lShapeTop.Add(new Point3D(aStiffenerPlate.X1 - cross.X + lStiffenerPlateVector.X, dir * aStiffenerPlate.Y1 - cross.Y + lStiffenerPlateVector.Y, aStiffenerPlate.Height));
                lShapeTop.Add(new Point3D(aStiffenerPlate.X1 + cross.X + lStiffenerPlateVector.X, dir * aStiffenerPlate.Y1 + cross.Y + lStiffenerPlateVector.Y, aStiffenerPlate.Height));
                lShapeTop.Add(new Point3D(aStiffenerPlate.X1 + cross.X, dir * aStiffenerPlate.Y1 + cross.Y, aStiffenerPlate.Height));
                aShapeList.Add(lShapeTop);
            }
        }


        /// <summary>
        /// Translates a stiffener list to the anchor plate line based stiffener list
        /// </summary>
        /// <param name="aShapeList">Anchor plate line based stiffener shape list</param>
        /// <param name="aWebBottomHeight">The stiffener height from the top surface of the flange(of the beam).</param>
        /// <param name="aFlangeBottomHeight">The stiffener height from the top surface of the web(of the beam).</param>
        /// <param name="aExtraBottomHeight">The stiffener height from the top surface of the flange(of the beam).</param>
        /// <param name="aOffsetX">The center of gravity offset(X-axis) to translate.</param>
        /// <param name="aOffsetY">The center of gravity offset(Y-axis) to translate.</param>
        /// <returns>Translated stiffener list beam based stiffener shape list.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Shape> TransformStiffenerShapesToExtrudableOnes(List<Shape> aShapeList, double aWebBottomHeight, double aFlangeBottomHeight, double aExtraBottomHeight, double aOffsetX, double aOffsetY)
        {
            // Pairing removes items from this working copy, never from the caller's list. The
            // input list keeps all its shapes, and the returned shapes are new objects.
            List<Shape> lCopy = new List<Shape>(aShapeList);
            double lCenterGravityTranslateX = aOffsetX;
            double lCenterGravityTranslateY = aOffsetY;

            List<Shape> lFinalShapes = new List<Shape>();

            // An empty input list skips the loop, so an empty list comes back. Without this guard,
            // lCopy[0] would throw on the first pass.
            bool lDone = aShapeList.Count == 0;

            // Each pass takes the first remaining shape and tries to pair it with its
            // complementary outline. Both shapes of a pair are removed together, so every matched
            // shape is consumed once.
            while (!lDone)
            {
                // This read requires lCopy to be non-empty. That holds because the loop ends as
                // soon as lCopy runs out, and an empty input never enters the loop.
                Shape lShape = lCopy[0];

                // The bottom height depends on what the name contains. The web descriptor is
                // tested first, then the extra descriptor, and anything else falls back to the
                // flange height. A name carrying both descriptors therefore gets the web height.
                double lStiffenerBottomHeight = lShape.Name.Contains(DrawResources.DrawStiffenerWebShapeNamePrefix) ? aWebBottomHeight : lShape.Name.Contains(DrawResources.DrawStiffenerExtraShapeNamePrefix) ? aExtraBottomHeight : aFlangeBottomHeight;
                // This flag decides on which side of the pair the intermediate bottom-height point
                // is inserted. The insertion is either before or after the complementary points,
                // which keeps the outline vertex order consistent for both Y directions.
                bool lIsNegativeY = lShape.Name.Contains(DrawResources.DrawStiffenerFlangeNegativeYDirectionPartNamePrefix) ? true : false;
                // The partner is found only by swapping one descriptor in the name for its
                // reverse. Shapes whose names lack the X-axis descriptor get no real partner name,
                // so they cannot be paired here.
                string lComplementaryName = lShape.Name.Contains(DrawResources.DrawDescriptorXAxisExtruder) ? lShape.Name.Replace(DrawResources.DrawDescriptorXAxisExtruder, DrawResources.DrawDescriptorReverseXAxisExtruder) : String.Empty;
                // This searches lCopy, which still contains lShape. A name that mapped onto itself
                // would therefore pair the shape with itself.
                Shape lComplementaryShape = FindShapeByName(lCopy, lComplementaryName);

                // An unmatched shape is neither removed nor added to the result. Because of the
                // loop condition below, it also ends the whole pairing loop.
                if (lComplementaryShape != null)
                {
                    // Both shapes leave the working list before the outline is built, so neither
                    // can be matched again on a later pass.
                    lCopy.Remove(lShape);
                    lCopy.Remove(lComplementaryShape);

                    // The merged outline keeps the name of the first shape of the pair. The name
                    // tests above and below therefore refer to that shape, not to its complement.
                    Shape lShapeXZ = new Shape(lShape.Name);
                    lShapeXZ.Thickness = lShape.Thickness;

                    // The outline takes points 3 and 2 of the first shape and points 2 and 3 of
                    // the complementary shape. Both shapes must therefore have at least four
                    // points; these indexes throw on anything shorter.
                    lShapeXZ.Add(lShape[3]);
                    lShapeXZ.Add(lShape[2]);

                    // For a shape not on the negative-Y side, a bottom height above zero adds a
                    // point at that height directly above point 2. This is done before the
                    // complementary points are appended.
                    if (!lIsNegativeY && lStiffenerBottomHeight > 0)
                    {
                        // The point is added only when it lies strictly below the complementary
                        // shape's point 2. A bottom height at or above that point would fold the
                        // outline back on itself, so it is skipped.
                        if (lStiffenerBottomHeight < lComplementaryShape[2].Z)
                            lShapeXZ.Add(new Point3D(lShape[2].X, lShape[2].Y, lStiffenerBottomHeight));
                    }

                    // The complementary shape's points 2 and 3 close the far side of the profile.
                    // Together with the first shape's points, the outline spans from one shape's
                    // level to the other's.
                    lShapeXZ.Add(lComplementaryShape[2]);

                    // Point 3 is skipped when it coincides with point 2 within 0.001. This avoids
                    // a zero-length edge in the outline. For example, the points (0,0,50) and
                    // (0,0,50.0005) are treated as equal.
                    if (!Geometry.Equal(lComplementaryShape[2], lComplementaryShape[3], 0.001))
                    {
                        lShapeXZ.Add(lComplementaryShape[3]);
                    }

                    // This mirrors the earlier insertion for the negative-Y side. Here the point
                    // sits above point 3 and comes after the complementary points, so the vertex
                    // order stays the same as on the other side.
                    if (lIsNegativeY && lStiffenerBottomHeight > 0)
                    {
                        if (lStiffenerBottomHeight < lComplementaryShape[2].Z)
                            lShapeXZ.Add(new Point3D(lShape[3].X, lShape[3].Y, lStiffenerBottomHeight));
                    }

                    // Only shapes named as extra stiffeners are shifted along their normal, by
                    // half their thickness. A zero thickness is excluded, because that shift would
                    // do nothing.
                    if (lShape.Name.Contains(DrawResources.DrawStiffenerExtraShapeNamePrefix) && lShapeXZ.Thickness != 0)
                    {
                        // Half the thickness moves the profile from lying on one face to being
                        // centred on it. For example, a thickness of 12 shifts it by 6.
                        lShapeXZ.NormalTranslate(lShapeXZ.Thickness / 2);
                    }

                    lFinalShapes.Add(lShapeXZ);
                }

                // The loop stops at the first shape without a partner, even if other shapes still
                // remain in lCopy. Any pairs queued after that shape are not produced. This
                // condition also prevents an endless loop, since the unmatched shape is never
                // removed.
                lDone = lCopy.Count == 0 || lComplementaryShape == null;
            }

            // The centre-of-gravity offset is applied once, after all pairing is done. The pairing
            // and the height comparisons therefore run in the local frame, where the bottom
            // heights are given.
            foreach (var lShape in lFinalShapes)
            {
                // Only X and Y are shifted. Z is left alone, so the heights compared above keep
                // their meaning.
                lShape.Translate(lCenterGravityTranslateX, lCenterGravityTranslateY, 0);
            }

            return lFinalShapes;
        }

        /// <summary>
        /// Finds shapes by name.
        /// </summary>
        /// <param name="aShapeList">Shape List.</param>
        /// <param name="aShapeName">Shape name to find.</param>
        /// <returns>The found shape.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Shape FindShapeByName(List<Shape> aShapeList, string aShapeName)
        {
            // This is a linear search that returns the first exact, case-sensitive name match. If
            // several shapes share a name, only the earliest is ever found.
            foreach (var lShape in aShapeList)
            {
                if (lShape.Name == aShapeName)
                    return lShape;
            }

            // When nothing matches, null is returned. The pairing loop relies on this null to
            // stop.
            return null;
        }
    }
}
