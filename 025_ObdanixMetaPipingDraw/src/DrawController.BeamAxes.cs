/*
 * Works out geometry for drawing beams: stretch factors for a beam's cross-section where it meets
 * a neighbour, the roll angle of a beam's local axes, and the end points of a beam's section axes
 * laid on an anchor plate. FindBeamAngle reads a beam's end-1 local axes and passes them to
 * FindLocalAxisAngle. Apart from that call, the methods are independent and return results only
 * through return values and out parameters.
 */
using System;
using System.Runtime.CompilerServices;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using devDept.Geometry;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Both scales start at 1. A tilt angle gamma is found for each section axis from the joint
        /// type at the chosen end, and a scale becomes 1/cos(gamma) only when gamma is neither near
        /// 0 nor near π/2. For example, a miter where a1 = π/2 (90°) gives gamma = π/4, so the
        /// scale is 1/cos(45°) ≈ 1.414.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FindBeamExtremityScales(Beam aBeam, int aExtremity, bool aZVertical,
            out double aScaleX, out double aScaleY)
        {
            double a1, gammax, gammay;
            double tanatmp, tanbtmp, cosatmp, cosbtmp;
            Vector3D vbx, vby, vbz, vx, vy, vz;
            Beam neighborBeam;
            Node node3;
            double angle1;
            BeamExtremity kind;
            int axesIndex;

            aScaleX = 1.0;
            aScaleY = 1.0;
            gammay = 0.0;
            gammax = 0.0;

            // An aExtremity of 1 selects end 1 and axes index 0, and any other value selects end 2
            // and index 1. Joint kinds other than Front, Back and Miter leave both scales at 1.
            kind = (aExtremity == 1) ? aBeam.Extremity1 : aBeam.Extremity2;
            axesIndex = (aExtremity == 1) ? 0 : 1;
            switch (kind)
            {
                case BeamExtremity.Front:
                case BeamExtremity.Back:
                    neighborBeam = (aExtremity == 1) ? aBeam.Extremity1Beam : aBeam.Extremity2Beam;
                    if (neighborBeam == null)
                    {
                        // Isolated beam
                        break;
                    }

                    aBeam.GetLocalAxes(axesIndex, out vbx, out vby, out vbz);
                    neighborBeam.GetLocalAxes(axesIndex, out vx, out vy, out vz);

                    if (aBeam.Section.Type == BeamSectionType.Plate || aBeam.Section.Type == BeamSectionType.Round)
                    {
                        // Plate and Round sections have their local X and Y turned 45° about
                        // the beam axis before they are compared with the neighbour's axes.
                        vbx = Geometry.RotateAroundAxis(vbx, vbz, 45.0);
                        vby = Geometry.RotateAroundAxis(vby, vbz, 45.0);
                    }

                    // These results are compared below with 0, π and π/2, so they are handled as
                    // angles in radians, not cosines.
                    cosatmp = Geometry.GetVectorsAngle(vbz.X, vbz.Y, vbz.Z, vz.X, vz.Y, vz.Z);
                    cosbtmp = Geometry.GetVectorsAngle(vby.X, vby.Y, vby.Z, vy.X, vy.Y, vy.Z);

                    // When the Y axes are parallel or opposite (angle near 0 or π), the Z-axis
                    // angle drives the Y scale. Otherwise it drives the X scale.
                    if (Compare.Equal(cosbtmp, 0.0, 0.001) || Compare.Equal(Math.Abs(cosbtmp), Math.PI, 0.001))
                    {
                        tanatmp = 0.0;
                        tanbtmp = cosatmp;
                    }
                    else
                    {
                        tanatmp = cosatmp;
                        tanbtmp = 0.0;
                    }

                    // An angle near π/2 means a square joint and leaves gamma at zero. Otherwise
                    // gamma is the deviation from π/2: 60° gives gamma = 30°, and later a scale of
                    // about 1.155.
                    if (Compare.Equal(tanatmp, Math.PI / 2.0, 0.001) == false)
                    {
                        gammax = Math.Abs(tanatmp - Math.PI / 2.0);
                    }

                    if (Compare.Equal(tanbtmp, Math.PI / 2.0, 0.001) == false)
                    {
                        gammay = Math.Abs(tanbtmp - Math.PI / 2.0);
                    }
                    break;

                case BeamExtremity.Miter:
                    neighborBeam = (aExtremity == 1) ? aBeam.Extremity1Beam : aBeam.Extremity2Beam;
                    if (neighborBeam == null)
                    {
                        // Isolated beam
                        break;
                    }

                    if (aExtremity == 1)
                    {
                        // node3 is the neighbour's node that is not the shared joint node, so a1
                        // is the angle at the joint between this beam's far node and node3.
                        node3 = (neighborBeam.Node1 == aBeam.Node1) ? neighborBeam.Node2 : neighborBeam.Node1;
                        a1 = ModelHelper.AngleInRadianBetweenConsecutiveNodes(aBeam.Node2, aBeam.Node1, node3, 0.001);
                    }
                    else
                    {
                        node3 = (neighborBeam.Node1 == aBeam.Node2) ? neighborBeam.Node2 : neighborBeam.Node1;
                        a1 = ModelHelper.AngleInRadianBetweenConsecutiveNodes(aBeam.Node1, aBeam.Node2, node3, 0.001);
                    }

                    // Vector3D.AngleBetween() always returns a value in the range 0-180
                    angle1 = Vector3D.AngleBetween(aBeam.XDir, neighborBeam.XDir);
                    // gamma = π/2 − a1/2 is the half-angle of the miter. It goes on X when the two
                    // X directions are parallel or opposite, and on Y otherwise.
                    if (Compare.Equal(angle1, 0.0, 1E-09) || Compare.Equal(angle1, 180.0, 1E-09))
                    {
                        // Two beams aligned on X axis because the angle is 0° or 180°
                        gammax = Math.PI / 2.0 - a1 / 2.0;
                    }
                    else
                    {
                        gammay = Math.PI / 2.0 - a1 / 2.0;
                    }
                    break;
            }

            // Near 0 the scale would be about 1 anyway. Near π/2 the cosine approaches zero and
            // the division would blow up, so both cases keep the default of 1.
            if (Compare.Equal(gammax, 0.0, 0.001) == false && Compare.Equal(gammax, Math.PI / 2.0, 0.001) == false)
            {
                aScaleX = 1.0 / Math.Cos(gammax);
            }

            if (Compare.Equal(gammay, 0.0, 0.001) == false && Compare.Equal(gammay, Math.PI / 2.0, 0.001) == false)
            {
                aScaleY = 1.0 / Math.Cos(gammay);
            }
        }


        /// <summary>
        /// Uses the local axes at end 1 (index 0) as the beam's orientation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double FindBeamAngle(Beam aBeam, bool aZVertical)
        {
            Vector3D localX, localY, localZ;

            aBeam.GetLocalAxes(0, out localX, out localY, out localZ);
            return FindLocalAxisAngle(localX, localY, localZ, aZVertical);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double FindLocalAxisAngle(Vector3D aX, Vector3D aY, Vector3D aZ, bool aZVertical)
        {
            double angle = 0.0, angle2, angle3;
            double cosar, cosbr, cosf;

            // Only the Z-vertical convention is computed; when aZVertical is false the result is
            // always 0.
            if (aZVertical)
            {
                // When the beam axis lies along global Z, the roll is simply the plan direction of
                // local X, in degrees.
                if (Compare.Equal(Math.Abs(aZ.Z), 1.0, 0.0001))
                {
                    angle = Geometry.GetTrigonometricAngle(aX.X, aX.Y);
                    angle = Geometry.RadianToDegree(angle);
                }
                else
                {
                    // Otherwise local Y is turned about Z by −angle2 and then about Y by angle3,
                    // both taken from aZ. The remaining in-plane angle of Y, less 90°, is returned
                    // in degrees.
                    Geometry.GetXDirToVectorAngles(aZ, aZVertical, out angle2, out angle3);
                    angle2 = Geometry.RadianToDegree(angle2);
                    angle3 = Geometry.RadianToDegree(Math.PI / 2.0 - angle3);
                    Geometry.RotateZ(aY.X, aY.Y, aY.Z, -angle2, out cosar, out cosbr, out cosf);
                    Geometry.RotateY(cosar, cosbr, cosf, angle3, out cosar, out cosbr, out cosf);
                    angle = Geometry.GetTrigonometricAngle(cosar, cosbr) - Math.PI / 2.0;
                    angle = Geometry.RadianToDegree(angle);
                }
            }

            return angle;
        }

        /// <summary>
        /// Builds two alignments. anchorAlign maps the plate's local plane at the restraint onto
        /// the XY plane, and userViewAlign maps XY onto the beam section plane at the plate node,
        /// taken from GetGlobalAxis. Each axis point goes through userViewAlign and then
        /// anchorAlign. The X axis runs from the origin to −H along X and the Y axis to +H along Y,
        /// where H is the section height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetBeamAxisProjectedOnAnchorPlate(Model aModel, AnchorPlate aAnchorPlate, Beam aBeam,
            out Point3D XaxisStart, out Point3D XaxisEnd, out Point3D YaxisStart, out Point3D YaxisEnd)
        {
            devDept.Geometry.Vector3D axisY, axisMinusY;
            Vector3D xDir, yDir, zDir;
            Vector3D vsx, vsy;
            Plane anchorPlane, UVPlane, userViewPlane;
            Transformation anchorAlign, userViewAlign;
            Scaling userViewScaling;

            // The up axis is global Z for a Z-vertical model, else global Y.
            axisY = (aModel.ZVertical ? devDept.Geometry.Vector3D.AxisZ : devDept.Geometry.Vector3D.AxisY);
            axisMinusY = (aModel.ZVertical ? devDept.Geometry.Vector3D.AxisMinusZ : devDept.Geometry.Vector3D.AxisMinusY);
            aModel.GetLocalAxesAtRestraint(aAnchorPlate, out xDir, out yDir, out zDir);
            // Normalizing keeps the plane's defining points one unit from the node.
            xDir.Normalize();
            yDir.Normalize();
            zDir.Normalize();

            GetGlobalAxis(aBeam, axisY, axisMinusY, out vsx, out vsy, true);

            var orig = new Point3D(0.0, 0.0, 0.0);
            var X = new Point3D(1.0, 0.0, 0.0);
            var Y = new Point3D(0.0, 1.0, 0.0);
            UVPlane = new Plane(orig, X, Y);

            var nodeCoor = aAnchorPlate.Node.Coor;
            var originBeam = new Point3D(nodeCoor.X, nodeCoor.Y, nodeCoor.Z);
            var newX = new Point3D(nodeCoor.X + vsx.X, nodeCoor.Y + vsx.Y, nodeCoor.Z + vsx.Z);
            var newY = new Point3D(nodeCoor.X + vsy.X, nodeCoor.Y + vsy.Y, nodeCoor.Z + vsy.Z);
            userViewPlane = new Plane(originBeam, newX, newY);

            var originAnchor = new Point3D(nodeCoor.X, nodeCoor.Y, nodeCoor.Z);
            var newX2 = new Point3D(nodeCoor.X + xDir.X, nodeCoor.Y + xDir.Y, nodeCoor.Z + xDir.Z);
            var newY2 = new Point3D(nodeCoor.X + yDir.X, nodeCoor.Y + yDir.Y, nodeCoor.Z + yDir.Z);
            anchorPlane = new Plane(originAnchor, newX2, newY2);

            anchorAlign = new Align3D(anchorPlane, UVPlane);
            userViewAlign = new Align3D(UVPlane, userViewPlane);
            // When the plate sits on the beam's second node and uses a local coordinate system,
            // the combined anchor transform also mirrors Z.
            userViewScaling = (aAnchorPlate.Node == aBeam.Node2 && aAnchorPlate.LCS == CoordinateSystem.Local
                ? new Scaling(1.0, 1.0, -1.0)
                : new Scaling(1.0, 1.0, 1.0));
            anchorAlign = userViewScaling * anchorAlign;

            // Both start points are the origin under the same transforms, so they land on the same
            // point.
            XaxisStart = new Point3D(0.0, 0.0, 0.0);
            XaxisStart.TransformBy(userViewAlign);
            XaxisStart.TransformBy(anchorAlign);

            XaxisEnd = new Point3D(-aBeam.Section.H, 0.0, 0.0);
            XaxisEnd.TransformBy(userViewAlign);
            XaxisEnd.TransformBy(anchorAlign);

            YaxisStart = new Point3D(0.0, 0.0, 0.0);
            YaxisStart.TransformBy(userViewAlign);
            YaxisStart.TransformBy(anchorAlign);

            YaxisEnd = new Point3D(0.0, aBeam.Section.H, 0.0);
            YaxisEnd.TransformBy(userViewAlign);
            YaxisEnd.TransformBy(anchorAlign);
        }
    }
}
