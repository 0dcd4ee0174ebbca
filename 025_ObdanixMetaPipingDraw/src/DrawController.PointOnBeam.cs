/*
 * Snaps the mouse cursor to a point on the first beam, in model element order, whose on-screen
 * line passes near the cursor. The point is returned as an OnBeam DataPoint that carries the beam.
 * Each beam's end nodes are projected to screen space, and the cursor's foot on that line is
 * tested for distance and containment. The screen ratio is then mapped back onto the 3D segment,
 * rounded, and snapped to an end node when close. Returns null when detection is off or no beam
 * qualifies.
 */
using System;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Core;
using devDept.Eyeshot;
using devDept.Geometry;
using Point3D = devDept.Geometry.Point3D;
using Beam = Obdanix.MetaPiping.Core.Beam;
using HelperGeometry = Obdanix.Helper.Geometry;
using Compare = Obdanix.Helper.Compare;

namespace Obdanix.MetaPiping.Draw;

public partial class DrawController
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DataPoint TryToFindPointOnExistingBeam()
    {
        if (EnableBeamIntersectionPointDetection == false) return null;

        // Y is measured from the bottom of the scene by subtracting it from the scene height.
        Point3D screenPoint = new Point3D(mouseLocation.X, (double)(m_MainScene.Size.Height - mouseLocation.Y), 0d);

        foreach (var element in model.Elements)
        {
            Beam beam = element as Beam;
            if (beam == null) continue;

            var start = beam.Node1.Coor;
            var end = beam.Node2.Coor;

            Point3D screenStart = m_MainScene.WorldToScreen(start.X, start.Y, start.Z);
            Point3D screenEnd = m_MainScene.WorldToScreen(end.X, end.Y, end.Z);

            double footX = 0d, footY = 0d, footZ = 0d;
            if (!HelperGeometry.Perpendicular(screenStart.X, screenStart.Y, 0d, screenEnd.X, screenEnd.Y, 0d, screenPoint.X, screenPoint.Y, 0d, 0.001, out footX, out footY, out footZ))
                continue;

            // The pixel tolerance grows with ScreenScale; at a scale of 1.5 the foot must lie
            // within 60.
            if (!(HelperGeometry.Distance(footX, footY, 0d, screenPoint.X, screenPoint.Y, 0d) < 40f * ScreenScale))
                continue;

            if (!HelperGeometry.PtInSegment(footX, footY, 0d, screenStart.X, screenStart.Y, 0d, screenEnd.X, screenEnd.Y, 0d, (double)(40f * ScreenScale)))
                continue;

            // Fraction of the screen length, e.g. a foot 30 px from start on a 120 px segment
            // gives 0.25.
            double ratio = HelperGeometry.Distance(footX, footY, 0d, screenStart.X, screenStart.Y, 0d) / HelperGeometry.Distance(screenStart.X, screenStart.Y, 0d, screenEnd.X, screenEnd.Y, 0d);

            double x = start.X + ratio * (end.X - start.X);
            double y = start.Y + ratio * (end.Y - start.Y);
            double z = start.Z + ratio * (end.Z - start.Z);

            double distanceFromStart = HelperGeometry.Distance(x, y, z, start.X, start.Y, start.Z);
            // Rounds the world distance to hundredths before dividing: 2.4567 on a 10-long beam
            // gives 246 / 1000 = 0.246.
            ratio = Math.Round(distanceFromStart * 100d) / (100d * HelperGeometry.Distance(start.X, start.Y, start.Z, end.X, end.Y, end.Z));

            // The negated test also skips NaN or infinite ratios from a zero-length beam.
            if (!(ratio <= 1d)) continue;

            if (Compare.Equal(distanceFromStart, 0d, nodeProximity))
            {
                x = start.X;
                y = start.Y;
                z = start.Z;
            }
            else if (Compare.Equal(distanceFromStart, beam.DL.Length, nodeProximity))
            {
                x = end.X;
                y = end.Y;
                z = end.Z;
            }
            else
            {
                x = start.X + ratio * (end.X - start.X);
                y = start.Y + ratio * (end.Y - start.Y);
                z = start.Z + ratio * (end.Z - start.Z);
            }

            // The collection initializer adds the beam to the point's Data.
            return new DataPoint(x, y, z, DataPointType.OnBeam) { Data = { element } };
        }

        return null;
    }
}
