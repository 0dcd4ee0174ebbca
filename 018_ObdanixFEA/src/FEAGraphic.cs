/*
 * Builds Eyeshot drawing entities and curve sets for the FEA view. The small factory methods each
 * wrap one constructor and store the caller's integer id in EntityData. GetLocalBeamCurves turns a
 * BeamSection into mid-thickness outline curves in the section's local XY plane. It then moves
 * those curves through up to two optional transformations and an XY offset. RegularizeBrep edits a
 * Brep in place, discarding faces that have a loop with fewer than three segments.
 */
namespace Obdanix.FEA
{
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry.Entities;
    using devDept.Geometry;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Wrappers;

    public static class FEAGraphic
    {
        /// <summary>
        /// Creates an Eyeshot Line entity between the two points and stores aId in EntityData as a
        /// boxed int, so readers must unbox it as int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Line CreateLine(int aId, double aX1, double aY1, double aZ1, double aX2, double aY2, double aZ2)
        {
            var line = new Line(aX1, aY1, aZ1, aX2, aY2, aZ2);
            line.EntityData = aId;

            return line;
        }

        /// <summary>
        /// Same as CreateLine, but yields a GLine from devDept.Geometry instead of a display
        /// entity, tagged with aId the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GLine CreateGLine(int aId, double aX1, double aY1, double aZ1, double aX2, double aY2, double aZ2)
        {
            var line = new GLine(aX1, aY1, aZ1, aX2, aY2, aZ2);
            line.EntityData = aId;

            return line;
        }

        /// <summary>
        /// The circle lies in aPlane around the center built from the three coordinates; the radius
        /// is passed on unchanged and aId goes into EntityData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GCircle CreateGCircle(int aId, Plane aPlane, double aCenterX, double aCenterY, double aCenterZ, double aRadius)
        {
            var circle = new GCircle(aPlane, new Point3D(aCenterX, aCenterY, aCenterZ), aRadius);
            circle.EntityData = aId;

            return circle;
        }

        /// <summary>
        /// Builds a GArc from its center, start and end points, each assembled from three
        /// coordinates, and tags it with aId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GArc CreateGArc(int aId, double aCenterX, double aCenterY, double aCenterZ, double aStartX, double aStartY, double aStartZ, double aEndX, double aEndY, double aEndZ)
        {
            var arc = new GArc(new Point3D(aCenterX, aCenterY, aCenterZ), new Point3D(aStartX, aStartY, aStartZ), new Point3D(aEndX, aEndY, aEndZ));
            arc.EntityData = aId;

            return arc;
        }

        /// <summary>
        /// aCurveList goes to the Region constructor as given, so the order and closure of the
        /// curves are whatever the caller supplies; because it is params, callers may list the
        /// curves or pass an array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Region CreateRegion(int aId, params IGCurve[] aCurveList)
        {

            var region = new Region(aCurveList);
            region.EntityData = aId;

            return region;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ICurve> GetLocalBeamCurves(BeamSection aSection, double aOffsetX, double aOffsetY, Transformation aTransformation1, Transformation aTransformation2)
        {
            double height = aSection.H/ 2.0;
            double width = aSection.B / 2.0;
            double tf = aSection.Tf / 2.0;
            double tw = aSection.Tw / 2.0;
            // The offsets are applied last, after both transformations, so they move curves along
            // the final X and Y axes and are not themselves rotated.
            double offsetX = aOffsetX;
            double offsetY = aOffsetY;

            // A new list is built on every call, so the caller owns it and every curve in it.
            var curveList = new List<ICurve>();
            switch (aSection.Type)
            {
                // Six lines: each flange is split at the web into two halves, and the web is split
                // at the origin. The segments therefore meet at the shared points (-height+tf, 0),
                // (0, 0) and (height-tf, 0).
                case BeamSectionType.I:
                    Line line = new Line(-height + tf, -width, 0, -height + tf, 0, 0);
                    // Lines along the flanges get HiddenString(88) as EntityData and lines along
                    // the web get HiddenString(92); the Channel and Tee cases use the same
                    // pairing.
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    // Each curve follows the same sequence: the first transformation, then the
                    // second, then the offset, with a null transformation skipped. Swapping the
                    // two transformations generally changes the result, because transformations do
                    // not commute.
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, 0, 0, -height + tf, width, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, 0, 0, 0, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(0, 0, 0, height - tf, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, -width, 0, height - tf, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, 0, 0, height - tf, width, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;

                // The web sits at y = -width + tw, the mid-thickness of a web on the -Y edge, and
                // both flanges run from the web to the free edge at y = width. Example: B=100,
                // Tw=6 puts the web at y = -47.
                case BeamSectionType.Channel:
                    line = new Line(-height + tf, -width + tw, 0, -height + tf, width, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, -width + tw, 0, height - tf, -width + tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, width, 0, height - tf, -width + tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;

                // One closed loop of four lines at mid-thickness, traced corner to corner: (-h+tf,
                // -w+tw), (h-tf, -w+tw), (h-tf, w-tw), (-h+tf, w-tw) and back. Tf sets the inset
                // along X and Tw sets it along Y.
                case BeamSectionType.Rect:
                    line = new Line(-height + tf, -width + tw, 0, height - tf, -width + tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, -width + tw, 0, height - tf, width - tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, width - tw, 0, -height + tf, width - tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, width - tw, 0, -height + tf, -width + tw, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;

                // The flange lies at x = -height + tf and is split at the stem; the stem runs from
                // the flange mid-line to the full half-depth x = height, with no inset at its free
                // end.
                case BeamSectionType.Tee:
                    line = new Line(-height + tf, -width, 0, -height + tf, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, 0, 0, -height + tf, width, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(88);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(-height + tf, 0, 0, height, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;

                // Equal and unequal angles share one outline of two legs. Each line is rotated by 45 degrees about
                // Z before the transformations. The legs are inset by tf in both directions, so Tf
                // sets the inset on the width side as well.
                case BeamSectionType.EqualAngle:
                case BeamSectionType.UnequalAngle:
                    // This leg runs along Y at x = height - tf; the next leg runs along X at y =
                    // -width + tf back to x = -height, so the two meet at the corner (height - tf,
                    // -width + tf).
                    line = new Line(height - tf, width, 0, height - tf, -width + tf, 0);
                    line.Rotate(Math.PI / 4, new Vector3D(0, 0, 1));
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    line = new Line(height - tf, -width + tf, 0, -height, -width + tf, 0);
                    line.Rotate(Math.PI / 4, new Vector3D(0, 0, 1));
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;

                // Four quarter arcs about the origin with radius height - tf cover 0 to 2π in
                // order; for example, H=100 and Tf=4 give a radius of 48. Only H and Tf are read
                // here.
                case BeamSectionType.Round:
                    Arc arc = new Arc(new Point3D(0, 0, 0), height - tf, 0, Math.PI / 2);
                    arc.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) arc.TransformBy(aTransformation1);
                    if (aTransformation2 != null) arc.TransformBy(aTransformation2);
                    arc.Translate(offsetX, offsetY, 0);

                    curveList.Add(arc);

                    arc = new Arc(new Point3D(0, 0, 0), height - tf, Math.PI / 2, Math.PI);
                    arc.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) arc.TransformBy(aTransformation1);
                    if (aTransformation2 != null) arc.TransformBy(aTransformation2);
                    arc.Translate(offsetX, offsetY, 0);

                    curveList.Add(arc);

                    arc = new Arc(new Point3D(0, 0, 0), height - tf, Math.PI, Math.PI * 1.5);
                    arc.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) arc.TransformBy(aTransformation1);
                    if (aTransformation2 != null) arc.TransformBy(aTransformation2);
                    arc.Translate(offsetX, offsetY, 0);

                    curveList.Add(arc);

                    arc = new Arc(new Point3D(0, 0, 0), height - tf, Math.PI * 1.5, Math.PI * 2);
                    arc.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) arc.TransformBy(aTransformation1);
                    if (aTransformation2 != null) arc.TransformBy(aTransformation2);
                    arc.Translate(offsetX, offsetY, 0);

                    curveList.Add(arc);

                    break;

                // A single line along X through the origin spans the full depth from -height to
                // height; no thickness is read.
                case BeamSectionType.Bar:
                    line = new Line(-height, 0, 0, height, 0, 0);
                    line.EntityData = StrategyVisitorWrapper.HiddenString(92);
                    if (aTransformation1 != null) line.TransformBy(aTransformation1);
                    if (aTransformation2 != null) line.TransformBy(aTransformation2);
                    line.Translate(offsetX, offsetY, 0);

                    curveList.Add(line);

                    break;
            }

            return curveList;

        }

        /// <summary>
        /// Keeps only faces whose every loop has at least three segments and writes the survivors
        /// back to aBrep.Faces, replacing the original array. Face order is preserved, and a face
        /// with no loops leaves isValid true and is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegularizeBrep(Brep aBrep)
        {
            List<GBrep.Face> faceList = new List<GBrep.Face>();
            GBrep.Face[] faces = aBrep.Faces;
            for (int faceIndex = 0; faceIndex < faces.Length; faceIndex++)
            {
                var face = faces[faceIndex];

                bool isValid = true;

                GBrep.Loop[] loops = face.Loops;
                for (int loopIndex = 0; loopIndex < loops.Length; loopIndex++)
                {
                    // One short loop rejects the whole face, whatever its other loops hold; the
                    // scan continues, but nothing sets isValid back to true.
                    if (loops[loopIndex].Segments.Length < 3)
                    {
                        isValid = false;
                    }
                }

                if (isValid)
                {
                    faceList.Add(face);
                }
            }

            aBrep.Faces = faceList.ToArray();
        }
    }
}
