/*
 * Builds Eyeshot meshes for piping geometry: straight and cut cylinders, cones, segmented bends,
 * extruded beam sections and fillet-weld prisms. Most solids start as a ring of points, an
 * `mpCore.Shape`, from a circle or beam-section helper. That ring is then joined to a second ring
 * by `ExtrudeShape`, `ExtrudeShapeToPlanes` or `LoftShapes`, which fan-triangulate the caps and
 * stitch the sides with two triangles per edge. The oriented cylinder and cone are modelled along
 * local -Z from the origin, with their end planes moved into that frame. They are then rotated
 * back by the inverse rotations and translated to the start point. The class keeps no state, so
 * the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Media3D = System.Windows.Media.Media3D;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Translators;
using mpCore = Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Draw
{
    public static class MeshGenerator
    {
        #region Methods

        /// <summary>
        /// Builds a capped cylinder whose base circle lies at aStart, perpendicular to aDir, and
        /// whose far circle is offset by the whole aDir vector.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateCylinderMesh(Media3D.Point3D aStart, Media3D.Vector3D aDir, double aRay, int aNbSegments = 16)
        {
            Point3D lStart;
            Vector3D lDir;

            lStart = new Point3D(aStart.X, aStart.Y, aStart.Z);
            lDir = new Vector3D(aDir.X, aDir.Y, aDir.Z);
            // Only the circle orientation uses the unit vector. The extrusion below still gets the
            // raw aDir, so the cylinder length equals the length of aDir. For example, aDir =
            // (0,0,3) gives a ring in the XY plane at aStart, extruded 3 units up.
            lDir.Normalize();


            return ExtrudeShape(CreateGlobalCircleShape(aRay, lStart, lDir, aNbSegments), aDir);
        }

        /// <summary>
        /// Builds a capped cylinder from start to end whose ends may be cut by planes with the
        /// given global normals, for mitred or slanted ends. The solid is made along local -Z from
        /// the origin and moved into place afterwards, so each cutting plane must be carried into
        /// that same local frame first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateCylinderMesh(Media3D.Point3D start, Media3D.Point3D end, Media3D.Vector3D dir, double raystart, bool ZVertical, Vector3D upVector, Vector3D downVector, Vector3D startGlobalPlaneNormal = null, Vector3D endGlobalPlaneNormal = null, int aNbSegments = 16)
        {
            ///*********************************************************
            // Calcul des angles entre la direction globale de la boite
            // pour transformer le cylindre en boite inclinée
            ///*********************************************************
            double zAngle = 0, yAngle = 0;
            // The two angles returned here drive both the rotations that move the cutting planes
            // into the local frame and the inverse rotations applied to the finished mesh, so both
            // sets must come from the same call.
            Obdanix.Helper.Geometry.GetXDirToVectorAngles(dir, ZVertical, out zAngle, out yAngle);

            Plane startPlane = null;
            if (startGlobalPlaneNormal != null)
            {
                startPlane = new Plane(new Point3D(start.X, start.Y, start.Z), startGlobalPlaneNormal);
                // The plane is moved so that start becomes the origin, because the local cylinder
                // begins at the origin.
                startPlane.Translate(-start.X, -start.Y, -start.Z);
                if (ZVertical)
                {
                    // The rotation about upVector comes before the rotation about Y, so that the
                    // mesh rotations further down, applied in reverse order about the opposite
                    // axes, undo these two exactly.
                    startPlane.Rotate(-zAngle, upVector);
                    startPlane.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisY);
                }
                else
                {
                    startPlane.Rotate(Math.PI / 2 - zAngle, upVector);
                    startPlane.Rotate(-yAngle, Vector3D.AxisX);
                }
            }


            Plane endPlane = null;
            if (endGlobalPlaneNormal != null)
            {
                endPlane = new Plane(new Point3D(end.X, end.Y, end.Z), endGlobalPlaneNormal);
                // The end plane is also translated by -start, not -end, because the whole local
                // solid is measured from start. Its origin therefore ends up a distance of the
                // pipe length from the local origin.
                endPlane.Translate(-start.X, -start.Y, -start.Z);
                if (ZVertical)
                {
                    endPlane.Rotate(-zAngle, upVector);
                    endPlane.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisY);
                }
                else
                {
                    endPlane.Rotate(Math.PI / 2 - zAngle, upVector);
                    endPlane.Rotate(-yAngle, Vector3D.AxisX);
                }
            }



            double lRayStart = raystart;

            // Despite its name, this value is the pipe length. It is passed below as the z level
            // of the bottom ring, which places the far end at local z = -length.
            double lRayEnd = Obdanix.Helper.Geometry.Distance(start, end);
            mpCore.Shape lsurface = mpCore.Shape.CreateLocalCircleShape(lRayStart, 0, aNbSegments);
            // With no end plane, the far ring sits flat at z = -length. With a plane, each ring
            // point keeps its x and y and takes its z from that plane, which slants the cap.
            var lcylinder = ExtrudeShapeToPlanes(lsurface, -lRayEnd, startPlane, endPlane, true, true);
            // Rotating by θ about -Y equals rotating by -θ about Y. Hence these two calls are the
            // exact inverse of the plane rotations above only when downVector is the negation of
            // upVector.
            if (ZVertical)
            {
                lcylinder.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisMinusY);
                lcylinder.Rotate(-zAngle, downVector);
            }
            else
            {
                lcylinder.Rotate(-yAngle, Vector3D.AxisMinusX);
                lcylinder.Rotate(Math.PI / 2 - zAngle, downVector);
            }
            // The last step moves the local origin back to start. It must come after the
            // rotations, which are applied about axes through the origin.
            lcylinder.Translate(start.X, start.Y, start.Z);


            return lcylinder;


        }

        /// <summary>
        /// Builds a capped truncated cone from start to end, radius raystart at start and rayend at
        /// end, with optional slanted end planes. It uses the same local -Z frame and inverse
        /// rotations as the plane-cut cylinder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateConeMesh(Media3D.Point3D start, Media3D.Point3D end, Media3D.Vector3D dir, double raystart, double rayend, bool ZVertical, Vector3D upVector, Vector3D downVector, Vector3D startGlobalPlaneNormal = null, Vector3D endGlobalPlaneNormal = null, int aNbSegments = 16)
        {

            ///*********************************************************
            // Calcul des angles entre la direction globale de la boite
            // pour transformer le cylindre en boite inclinée
            ///*********************************************************
            double zAngle = 0, yAngle = 0;
            Obdanix.Helper.Geometry.GetXDirToVectorAngles(dir, ZVertical, out zAngle, out yAngle);

            Plane startPlane = null;
            // A zero-length normal is treated like a missing one, so that end is left flat instead
            // of being given a degenerate plane.
            if (startGlobalPlaneNormal != null && startGlobalPlaneNormal.LengthSquared != 0)
            {
                startPlane = new Plane(new Point3D(start.X, start.Y, start.Z), startGlobalPlaneNormal);
                startPlane.Translate(-start.X, -start.Y, -start.Z);
                if (ZVertical)
                {
                    startPlane.Rotate(-zAngle, upVector);
                    startPlane.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisY);
                }
                else
                {
                    startPlane.Rotate(Math.PI / 2 - zAngle, upVector);
                    startPlane.Rotate(-yAngle, Vector3D.AxisX);
                }
            }


            Plane endPlane = null;
            if (endGlobalPlaneNormal != null && endGlobalPlaneNormal.LengthSquared != 0)
            {
                endPlane = new Plane(new Point3D(end.X, end.Y, end.Z), endGlobalPlaneNormal);
                endPlane.Translate(-start.X, -start.Y, -start.Z);
                if (ZVertical)
                {
                    endPlane.Rotate(-zAngle, upVector);
                    endPlane.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisY);
                }
                else
                {
                    endPlane.Rotate(Math.PI / 2 - zAngle, upVector);
                    endPlane.Rotate(-yAngle, Vector3D.AxisX);
                }
            }


            double lRayStart = raystart;
            double lRayEnd = Obdanix.Helper.Geometry.Distance(start, end);
            mpCore.Shape lsurface = mpCore.Shape.CreateLocalCircleShape(lRayStart, 0, aNbSegments);
            // The end circle is built with its own radius and the second argument set to -length,
            // while the start circle uses 0. The loft then joins two separate rings, whereas the
            // cylinder extrudes a single one.
            mpCore.Shape lendsurface = mpCore.Shape.CreateLocalCircleShape(rayend, -lRayEnd, aNbSegments);
            // The two radii are also passed as the loft scaling factors. They only take effect on
            // an end that has a cutting plane, where the ring points are rescaled after projection
            // onto that plane.
            var lcylinder = LoftShapes(lsurface, lendsurface, startPlane, endPlane, true, true, raystart, rayend);
            if (ZVertical)
            {
                lcylinder.Rotate(Math.PI / 2 - yAngle, Vector3D.AxisMinusY);
                lcylinder.Rotate(-zAngle, downVector);
            }
            else
            {
                lcylinder.Rotate(-yAngle, Vector3D.AxisMinusX);
                lcylinder.Rotate(Math.PI / 2 - zAngle, downVector);
            }
            lcylinder.Translate(start.X, start.Y, start.Z);


            return lcylinder;


        }

        /// <summary>
        /// Builds a pipe bend by sweeping a circular section of radius aRay around a centre point.
        /// Only the first path point is used. The end normal serves to find the bend plane, while
        /// the sweep angle is aAngle in radians. Bends wider than aAngleDecomposition degrees are
        /// split into equal lofted slices, so the curved surface is approximated by several
        /// straight segments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateBendMesh(List<Point3D> aPath, double aAngle, double aRadius, Vector3D aStartGlobalPlaneNormal, Vector3D aEndGlobalPlaneNormal, double aRay, int aNbSegments = 16, int aAngleDecomposition = 15)
        {


            double lDegAngle = aAngle * 180 / Math.PI;

            // The rotation axis is perpendicular to both end normals, so the two normals must not
            // be parallel.
            Vector3D lRotationAxis = Vector3D.Cross(aStartGlobalPlaneNormal, aEndGlobalPlaneNormal);
            lRotationAxis.Normalize();

            // This unit vector lies in the bend plane and points from the start point toward the
            // bend centre, because it is perpendicular to both the axis and the start normal.
            Vector3D lRay = Vector3D.Cross(lRotationAxis, aStartGlobalPlaneNormal);
            lRay.Normalize();

            // The centre lies aRadius along that vector from the first path point. Every section
            // is rotated about this point.
            Point3D lCenterPoint = new Point3D(aPath[0].X + aRadius * lRay.X, aPath[0].Y + aRadius * lRay.Y, aPath[0].Z + aRadius * lRay.Z);

            Mesh lBendMesh = null;
            // A bend no wider than the step angle, 15 degrees by default, becomes a single loft
            // from the start section to the fully rotated copy, with both end caps.
            if (lDegAngle <= aAngleDecomposition)
            {
                mpCore.Shape lSectionShape = CreateGlobalCircleShape(aRay, aPath[0], aStartGlobalPlaneNormal, aNbSegments);

                mpCore.Shape lRotatedSectionShape = CreateRotatedCopyShape(lSectionShape, lCenterPoint, lRotationAxis, lDegAngle);

                lBendMesh = LoftShapes(lSectionShape, lRotatedSectionShape, null, null, true, true);

            }
            else
            {
                // The slice count is rounded up and the angle is then shared equally between
                // slices. For example, 90 degrees with a 15-degree step gives 6 slices of 15
                // degrees, while 40 degrees gives ceil(2.67) = 3 slices of 13.33 degrees. Since
                // this branch only runs when the angle exceeds the step, it always yields at least
                // 2 slices.
                int lNbSections = (int)Math.Ceiling(lDegAngle / aAngleDecomposition);

                lDegAngle = lDegAngle / lNbSections;
                mpCore.Shape lSectionShape = CreateGlobalCircleShape(aRay, aPath[0], aStartGlobalPlaneNormal, aNbSegments);


                for (int i = 0; i < lNbSections; i++)
                {
                    // Both rings of each slice are rotated copies of the same start section, so
                    // slice i's far ring has exactly the points of slice i+1's near ring and the
                    // merged surfaces meet without gaps.
                    mpCore.Shape lcurrentSection = CreateRotatedCopyShape(lSectionShape, lCenterPoint, lRotationAxis, i * lDegAngle);
                    mpCore.Shape lnextSection = CreateRotatedCopyShape(lSectionShape, lCenterPoint, lRotationAxis, (i + 1) * lDegAngle);
                    // Only the first slice gets the start cap and only the last slice gets the end
                    // cap. This keeps internal disks out of the merged tube.
                    if (i == 0)
                    {
                        lBendMesh = LoftShapes(lcurrentSection, lnextSection, null, null, true, false);
                    }
                    else if (i == lNbSections - 1)
                    {
                        Mesh lNewMesh = LoftShapes(lcurrentSection, lnextSection, null, null, false, true);
                        lBendMesh.MergeWith(lNewMesh, true, true);
                    }
                    else
                    {
                        Mesh lNewMesh = LoftShapes(lcurrentSection, lnextSection, null, null, false, false);
                        lBendMesh.MergeWith(lNewMesh, true, true);
                    }

                }

            }

            return lBendMesh;


        }

        /// <summary>
        /// Builds a beam-section prism along local -Z from z = 0 to z = -length, cut by optional
        /// local end planes. The sides come from the extrusion helper, while the two end caps are
        /// made separately from the section outline.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateLocalBeamMesh(Media3D.Point3D start, Media3D.Point3D end, mpCore.BeamSection aSection, Plane startLocalPlane, Plane endLocalPlane, int aNbSegments = 16)
        {
            double pipelength = Obdanix.Helper.Geometry.Distance(start, end);
            mpCore.Shape lsurface = mpCore.Shape.CreateLocalBeamSection(aSection, 0, aNbSegments);
            lsurface.MirrorY(); //pour contre balancter le mirroir des triangles
            // The extrusion is asked for no caps, because its vertex-fan caps only cover outlines
            // such as convex ones. The caps here come from region detection instead.
            var lpipemesh = ExtrudeShapeToPlanes(lsurface, -pipelength, startLocalPlane, endLocalPlane, false, false);
            // The start cap sits on startLocalPlane when one is given, otherwise at z = 0. The end
            // cap sits on endLocalPlane, otherwise at z = -length, so both caps match the rings of
            // the extruded sides.
            var lstartface = CreatePlanarFace(lsurface, 0, startLocalPlane);
            var lendface = CreatePlanarFace(lsurface, -pipelength, endLocalPlane);
            // A cap is merged only if its mesh came back with RichSmooth nature, the same nature
            // as the side mesh.
            if (lstartface.MeshNature == devDept.Geometry.Entities.GMesh.natureType.RichSmooth) lpipemesh.MergeWith(lstartface, true, true);
            if (lendface.MeshNature == devDept.Geometry.Entities.GMesh.natureType.RichSmooth) lpipemesh.MergeWith(lendface, true, true);
            return lpipemesh;
        }

        /// <summary>
        /// Builds a fillet-weld prism lying on the XY plane along aLine, as a right triangle in
        /// cross-section swept from one line endpoint to the other. Both legs measure throat /
        /// sin(45°), so the height from the right-angle corner to the sloped face equals
        /// aThroatDistance. For example, a throat of 5 gives legs of about 7.071, and 7.071 · sin
        /// 45° = 5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh CreateLocalWeld(Obdanix.Helper.Line2D aLine, double aThroatDistance)
        {

            double lthroat = aThroatDistance / Math.Sin(Math.PI / 4);
            // This is the unit vector from the second endpoint toward the first, i.e. along the
            // line. It must not be zero, so the two endpoints have to differ.
            Vector3D lNormaltoLine = new Vector3D(aLine.X1 - aLine.X2, aLine.Y1 - aLine.Y2, 0);
            lNormaltoLine.Normalize();
            Vector3D lzAxis = new Vector3D(0, 0, 1);
            // Crossing a horizontal vector (ux, uy, 0) with +Z gives (uy, -ux, 0). That is the
            // in-plane perpendicular, which sets the side of the line the weld is laid on.
            Vector3D ldirectVector = Vector3D.Cross(lNormaltoLine, lzAxis);
            var p0 = new Point3D(aLine.X1, aLine.Y1, 0);
            var p1 = new Point3D(aLine.X2, aLine.Y2, 0);
            // p0 and p1 are the line endpoints. p2 and p4 are those endpoints pushed one leg along
            // the perpendicular, and p3 and p5 are the endpoints raised one leg in Z, giving 6
            // prism corners in all.
            var p2 = new Point3D(aLine.X2 + ldirectVector.X * lthroat, aLine.Y2 + ldirectVector.Y * lthroat, 0);
            var p3 = new Point3D(aLine.X2, aLine.Y2, lthroat);
            var p4 = new Point3D(aLine.X1 + ldirectVector.X * lthroat, aLine.Y1 + ldirectVector.Y * lthroat, 0);
            var p5 = new Point3D(aLine.X1, aLine.Y1, lthroat);
            Mesh lweldline = new Mesh(devDept.Geometry.Entities.GMesh.natureType.Smooth);

            var lweldmeshpoints = new List<Point3D>();
            lweldmeshpoints.Add(p0);
            lweldmeshpoints.Add(p1);
            lweldmeshpoints.Add(p2);
            lweldmeshpoints.Add(p3);
            lweldmeshpoints.Add(p4);
            lweldmeshpoints.Add(p5);

            var lweldmeshfaces = new List<SmoothTriangle>();
            // There are eight triangles: one end triangle at each endpoint, (1,2,3) and (4,0,5),
            // then two each for the sloped face, the floor and the upright face.
            lweldmeshfaces.Add(new SmoothTriangle(1, 2, 3));
            lweldmeshfaces.Add(new SmoothTriangle(2, 5, 3));
            lweldmeshfaces.Add(new SmoothTriangle(2, 4, 5));
            lweldmeshfaces.Add(new SmoothTriangle(4, 0, 5));
            lweldmeshfaces.Add(new SmoothTriangle(1, 4, 2));
            lweldmeshfaces.Add(new SmoothTriangle(1, 0, 4));
            lweldmeshfaces.Add(new SmoothTriangle(3, 5, 0));
            lweldmeshfaces.Add(new SmoothTriangle(3, 0, 1));

            lweldline.Vertices = lweldmeshpoints.ToArray();
            var ltriangles = lweldmeshfaces.ToArray();
            lweldline.Triangles = ltriangles;

            return lweldline;
        }

        /// <summary>
        /// Returns aNbSegments points evenly spaced on a circle of radius aRay around aCenter, in
        /// the plane perpendicular to aDirection. The first point lies along a reference radius,
        /// and each following point turns it by a further 360/n degrees about aDirection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public mpCore.Shape CreateGlobalCircleShape(double aRay, Point3D aCenter, Vector3D aDirection, int aNbSegments = 16)
        {
            Vector3D ltriYaxis;
            // The reference radius is normally aDirection × Z. When aDirection compares equal to
            // -Z or +Z, Y is used instead, because crossing a vector with a parallel one gives
            // zero and the radius could not be normalised. A direction parallel to Z that does not
            // compare equal, for example one of length other than 1, does not take these branches.
            if (aDirection == Vector3D.AxisMinusZ)
            {
                Point3D lgCenterX = new Point3D(aCenter.X, aCenter.Y + 1, aCenter.Z);
                ltriYaxis = Vector3D.Cross(aDirection, new Vector3D(aCenter, lgCenterX));

            }
            else if (aDirection == Vector3D.AxisZ)
            {
                Point3D lgCenterY = new Point3D(aCenter.X, aCenter.Y + 1, aCenter.Z);
                ltriYaxis = Vector3D.Cross(aDirection, new Vector3D(aCenter, lgCenterY));

            }
            else
            {
                Point3D lgCenterY = new Point3D(aCenter.X, aCenter.Y, aCenter.Z + 1);
                ltriYaxis = Vector3D.Cross(aDirection, new Vector3D(aCenter, lgCenterY));

            }
            ltriYaxis.Normalize();

            mpCore.Shape lsurface = new mpCore.Shape();
            int lcounter = 0;
            // The step is in degrees: 16 segments give 22.5-degree steps. The points run from 0 to
            // 337.5 degrees, so the ring is not closed by a repeated point, and the triangulation
            // helpers wrap the last point back to index 0 instead.
            double lNewAngle = 360.0 / aNbSegments;
            while (lcounter < aNbSegments)
            {
                Point3D lriPoint = new Point3D(aCenter.X + ltriYaxis.X * aRay, aCenter.Y + ltriYaxis.Y * aRay, aCenter.Z + ltriYaxis.Z * aRay);
                Double lgxPoint = 0, lgyPoint = 0, lgzPoint = 0;
                // The same unrotated radius point is rotated each time by the cumulative angle
                // counter · step, so rounding errors do not build up from one point to the next.
                Obdanix.Helper.Geometry.RotateAroundAxis(lriPoint.X, lriPoint.Y, lriPoint.Z, aCenter.X, aCenter.Y, aCenter.Z, aDirection.X, aDirection.Y, aDirection.Z, lcounter * lNewAngle, out lgxPoint, out lgyPoint, out lgzPoint);
                lsurface.Add(new Media3D.Point3D(lgxPoint, lgyPoint, lgzPoint));
                lcounter = lcounter + 1;
            }

            return lsurface;
        }

        /// <summary>
        /// Returns a new shape with every point of aShape rotated by aAngle degrees about the axis
        /// through aCenter. The input is not changed and point order is kept, which the lofts rely
        /// on to pair point i of one ring with point i of the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public mpCore.Shape CreateRotatedCopyShape(mpCore.Shape aShape, Point3D aCenter, Vector3D aRotationAxis, double aAngle)
        {
            mpCore.Shape lRotatedShape = new mpCore.Shape();
            foreach (Media3D.Point3D lPoint in aShape)
            {
                Double lxPoint = 0, lyPoint = 0, lzPoint = 0;
                Obdanix.Helper.Geometry.RotateAroundAxis(lPoint.X, lPoint.Y, lPoint.Z, aCenter.X, aCenter.Y, aCenter.Z, aRotationAxis.X, aRotationAxis.Y, aRotationAxis.Z, aAngle, out lxPoint, out lyPoint, out lzPoint);
                lRotatedShape.Add(new Media3D.Point3D(lxPoint, lyPoint, lzPoint));
            }
            return lRotatedShape;
        }

        #region --Privates--



        /// <summary>
        /// Solves a·x + b·y + c·z + d = 0 for z, i.e. finds the height of the plane directly above
        /// (x, y). For example, a = b = 0, c = 1, d = -5 gives z = 5. A c of zero, a plane parallel
        /// to Z, produces an infinite or NaN result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static private double GetZOnPlane(double aX, double aY, double equationa, double equationb, double equationc, double equationd)
        {
            double rz = -(equationd + aX * equationa + aY * equationb) / equationc;
            return rz;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public double ProjectPointOnPlane(double aX, double aY, Plane aPlane)
        {

            // The four equation values are read in order as a, b, c, d.
            double[] lNormEquation = aPlane.Equation.ToArray();

            double rz = GetZOnPlane(aX, aY, lNormEquation[0], lNormEquation[1], lNormEquation[2], lNormEquation[3]);
            return rz;
        }

        /// <summary>
        /// Builds a mesh from aTopShape and a copy shifted by the aDir vector. Vertices 0..n-1 are
        /// the original ring and n..2n-1 the shifted ring, and the triangle indices below depend on
        /// that layout. The shape is assumed closed, with no repeated closing point.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static public Mesh ExtrudeShape(mpCore.Shape aTopShape, Media3D.Vector3D aDir, bool aCreateTopFace = true, bool aCreateBottomFace = true)
        {
            var pipemesh = new Mesh(devDept.Geometry.Entities.GMesh.natureType.RichSmooth);
            pipemesh.NormalAveragingMode = devDept.Geometry.Entities.GMesh.normalAveragingType.AveragedByAngle;
            List<Point3D> pipemeshpoints = new List<Point3D>();

            foreach (Media3D.Point3D lPoint in aTopShape)
            {
                pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lPoint.Z));
            }
            foreach (Media3D.Point3D lPoint in aTopShape)
            {
                pipemeshpoints.Add(new Point3D(lPoint.X + aDir.X, lPoint.Y + aDir.Y, lPoint.Z + aDir.Z));
            }
            int lNbShapePoints = aTopShape.Count;
            var pipemeshfaces = new List<SmoothTriangle>();

            if (aCreateTopFace)
            {
                int ltopcounter = 0;
                // The top cap is a fan from vertex 0 with n-2 triangles, for example 14 triangles
                // for 16 points. It only covers the outline correctly when every fan triangle lies
                // inside it, as with convex rings. Fewer than 3 points give no cap.
                while (ltopcounter < lNbShapePoints - 2)
                {
                    pipemeshfaces.Add(new SmoothTriangle(0, ltopcounter + 1, ltopcounter + 2));
                    ltopcounter += 1;
                }
            }
            if (aCreateBottomFace)
            {
                int lbottomcounter = 0;
                while (lbottomcounter < lNbShapePoints - 2)
                {
                    // The bottom fan starts at vertex n and swaps the last two indices, reversing
                    // the winding so that this cap faces the opposite way to the top.
                    pipemeshfaces.Add(new SmoothTriangle(lNbShapePoints, lbottomcounter + lNbShapePoints + 2, lbottomcounter + lNbShapePoints + 1));

                    lbottomcounter += 1;

                }
            }

            // Each ring edge i to i+1 becomes a quad split into two triangles. The last edge wraps
            // to point 0, so n points give 2n side triangles, for example 32 for 16 points.
            for (int i = 0; i < lNbShapePoints; i++)
            {
                int lnextPoint;
                if (i == lNbShapePoints - 1)
                {
                    lnextPoint = 0;
                }
                else
                {
                    lnextPoint = i + 1;
                }
                pipemeshfaces.Add(new SmoothTriangle(i, i + lNbShapePoints, lnextPoint));
                pipemeshfaces.Add(new SmoothTriangle(i + lNbShapePoints, lnextPoint + lNbShapePoints, lnextPoint));
            }

            pipemesh.Vertices = pipemeshpoints.ToArray();

            var triangles2 = pipemeshfaces.ToArray();

            pipemesh.Triangles = triangles2;

            return pipemesh;
        }


        /// <summary>
        /// Works like ExtrudeShape, but the extrusion runs along Z only. Here aDir is the z level
        /// given to the bottom ring when there is no bottom plane, not a vector. When a plane is
        /// given, each ring keeps its x and y and takes z from that plane, which gives a slanted
        /// cut end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static private Mesh ExtrudeShapeToPlanes(mpCore.Shape aTopShape, double aDir, Plane aTopPlane = null, Plane aBottomPlane = null, bool aCreateTopFace = true, bool aCreateBottomFace = true)
        {
            var pipemesh = new Mesh(devDept.Geometry.Entities.GMesh.natureType.RichSmooth);
            pipemesh.NormalAveragingMode = devDept.Geometry.Entities.GMesh.normalAveragingType.AveragedByAngle;

            //********************************************************
            //Calcul des normales des plans pour déterminer l'équation
            //********************************************************
            double[] equaTop = new double[4];
            // The equation arrays stay all zero when a plane is absent, but in that case they are
            // never read, because the flat-z branches are used instead.
            if (aTopPlane != null) equaTop = aTopPlane.Equation.ToArray();
            double[] equaBottom = new double[4];
            if (aBottomPlane != null) equaBottom = aBottomPlane.Equation.ToArray();
            var pipemeshpoints = new List<Point3D>();

            if (aTopPlane == null)
            {
                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lPoint.Z));
                }
            }
            else
            {
                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    Double lztopPoint;
                    // The shape's own z is discarded here: the point is moved straight along Z
                    // onto the top plane.
                    lztopPoint = GetZOnPlane(lPoint.X, lPoint.Y, equaTop[0], equaTop[1], equaTop[2], equaTop[3]);
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lztopPoint));
                }
            }


            if (aBottomPlane == null)
            {
                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    // Without a bottom plane, every bottom point is set to the same z = aDir,
                    // whatever the shape's own z.
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, aDir));
                }
            }
            else
            {
                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    Double lzbottomPoint;
                    lzbottomPoint = GetZOnPlane(lPoint.X, lPoint.Y, equaBottom[0], equaBottom[1], equaBottom[2], equaBottom[3]);
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lzbottomPoint));
                }
            }

            int lnbSurfacepoints = aTopShape.Count;

            var pipemeshfaces = new List<SmoothTriangle>();

            if (aCreateTopFace)
            {
                int lcounter = 0;
                while (lcounter < lnbSurfacepoints - 2)
                {
                    pipemeshfaces.Add(new SmoothTriangle(0, lcounter + 1, lcounter + 2));
                    lcounter = lcounter + 1;
                }
            }

            if (aCreateBottomFace)
            {
                int newcounter = 0;
                while (newcounter < lnbSurfacepoints - 2)
                {
                    pipemeshfaces.Add(new SmoothTriangle(lnbSurfacepoints, newcounter + lnbSurfacepoints + 2, newcounter + lnbSurfacepoints + 1));
                    newcounter = newcounter + 1;
                }
            }
            int i = 0;
            while (i < lnbSurfacepoints)
            {

                int inext; // index pour le point suivant
                if (i == lnbSurfacepoints - 1) { inext = 0; } else { inext = i + 1; }
                pipemeshfaces.Add(new SmoothTriangle(i, i + lnbSurfacepoints, inext));
                pipemeshfaces.Add(new SmoothTriangle(i + lnbSurfacepoints, inext + lnbSurfacepoints, inext));
                i += 1;
            }

            pipemesh.Vertices = pipemeshpoints.ToArray();

            var triangles2 = pipemeshfaces.ToArray();

            pipemesh.Triangles = triangles2;


            return pipemesh;
        }

        /// <summary>
        /// Joins two separate rings, aTopShape and aBottomShape, into one mesh, so rings of
        /// different radius or orientation can be connected. Triangulation uses the top ring's
        /// count, so the bottom ring must have at least as many points in matching order. Without
        /// planes the ring points are used as given. With a plane, each point is offset by the
        /// plane origin in x and y and projected along Z onto it, then optionally rescaled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static private Mesh LoftShapes(mpCore.Shape aTopShape, mpCore.Shape aBottomShape, Plane aTopPlane = null, Plane aBottomPlane = null, bool aCreateTopFace = true, bool aCreateBottomFace = true, double aXscaling = 0, double aZscaling = 0)
        {

            Mesh pipemesh = new Mesh(devDept.Geometry.Entities.GMesh.natureType.RichSmooth);
            pipemesh.NormalAveragingMode = devDept.Geometry.Entities.GMesh.normalAveragingType.AveragedByAngle;


            //********************************************************
            //Calcul des normales des plans pour déterminer l'équation
            //********************************************************
            double[] equaTop, equaBottom;
            if (aTopPlane == null) { equaTop = new double[4]; } else { equaTop = aTopPlane.Equation.ToArray(); }
            if (aBottomPlane == null) { equaBottom = new double[4]; } else { equaBottom = aBottomPlane.Equation.ToArray(); }

            List<Point3D> pipemeshpoints = new List<Point3D>();

            if (aTopPlane == null)
            {
                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lPoint.Z));
                }
            }
            else
            {
                Double lzTopOrigin = 0;
                // The origin's height on the plane is only needed by the rescaling step, so it is
                // computed only when a scaling factor is given.
                if (aXscaling != 0) lzTopOrigin = GetZOnPlane(aTopPlane.Origin.X, aTopPlane.Origin.Y, equaTop[0], equaTop[1], equaTop[2], equaTop[3]);

                foreach (Media3D.Point3D lPoint in aTopShape)
                {
                    Double lxTopPoint, lyTopPoint, lzTopPoint;

                    // With a plane, each shape point is treated as an x,y offset from the plane
                    // origin rather than as an absolute position.
                    lxTopPoint = aTopPlane.Origin.X + lPoint.X;
                    lyTopPoint = aTopPlane.Origin.Y + lPoint.Y;
                    lzTopPoint = GetZOnPlane(lxTopPoint, lyTopPoint, equaTop[0], equaTop[1], equaTop[2], equaTop[3]);

                    // Rescaling multiplies x and y by the factor divided by a distance measured
                    // from the plane origin's projected point, then projects again onto the plane.
                    // For example, a factor of 10 and a distance of 12.5 multiply x and y by 0.8.
                    if (aXscaling != 0)
                    {
                        Double lDistance = Obdanix.Helper.Geometry.Distance(aTopPlane.Origin.X, aTopPlane.Origin.X, lzTopOrigin, lxTopPoint, lyTopPoint, lzTopPoint);
                        lxTopPoint = lxTopPoint * aXscaling / lDistance;
                        lyTopPoint = lyTopPoint * aXscaling / lDistance;
                        lzTopPoint = GetZOnPlane(lxTopPoint, lyTopPoint, equaTop[0], equaTop[1], equaTop[2], equaTop[3]);
                    }

                    pipemeshpoints.Add(new Point3D(lxTopPoint, lyTopPoint, lzTopPoint));
                }
            }

            if (aBottomPlane == null)
            {
                foreach (Media3D.Point3D lPoint in aBottomShape)
                {
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lPoint.Z));
                }
            }
            else
            {
                Double lzBottomOrigin = 0;
                if (aZscaling != 0) lzBottomOrigin = GetZOnPlane(aBottomPlane.Origin.X, aBottomPlane.Origin.Y, equaBottom[0], equaBottom[1], equaBottom[2], equaBottom[3]);

                foreach (Media3D.Point3D lPoint in aBottomShape)
                {
                    Double lxBottomPoint, lyBottomPoint, lzBottomPoint;
                    lxBottomPoint = aBottomPlane.Origin.X + lPoint.X;
                    lyBottomPoint = aBottomPlane.Origin.Y + lPoint.Y;
                    lzBottomPoint = GetZOnPlane(lxBottomPoint, lyBottomPoint, equaBottom[0], equaBottom[1], equaBottom[2], equaBottom[3]);

                    if (aZscaling != 0)
                    {
                        Double lDistance = Obdanix.Helper.Geometry.Distance(aBottomPlane.Origin.X, aBottomPlane.Origin.Y, lzBottomOrigin, lxBottomPoint, lyBottomPoint, lzBottomPoint);
                        lxBottomPoint = lxBottomPoint * aZscaling / lDistance;
                        lyBottomPoint = lyBottomPoint * aZscaling / lDistance;
                        lzBottomPoint = GetZOnPlane(lxBottomPoint, lyBottomPoint, equaBottom[0], equaBottom[1], equaBottom[2], equaBottom[3]);
                    }

                    pipemeshpoints.Add(new Point3D(lxBottomPoint, lyBottomPoint, lzBottomPoint));
                }
            }


            // Only the top ring's count drives the indices. With n = 16, the bottom ring must
            // supply vertices 16 to 31.
            int lnbSurfacepoints = aTopShape.Count;
            var pipemeshfaces = new List<SmoothTriangle>();


            if (aCreateTopFace)
            {
                int lcounter = 0;
                while (lcounter < lnbSurfacepoints - 2)
                {
                    pipemeshfaces.Add(new SmoothTriangle(0, lcounter + 1, lcounter + 2));
                    lcounter = lcounter + 1;
                }
            }

            if (aCreateBottomFace)
            {
                int newcounter = 0;
                while (newcounter < lnbSurfacepoints - 2)
                {
                    pipemeshfaces.Add(new SmoothTriangle(lnbSurfacepoints, newcounter + lnbSurfacepoints + 2, newcounter + lnbSurfacepoints + 1));
                    newcounter = newcounter + 1;
                }
            }
            int i = 0;
            while (i < lnbSurfacepoints)
            {

                int inext; // index du point suivant
                if (i == lnbSurfacepoints - 1) { inext = 0; } else { inext = i + 1; }
                pipemeshfaces.Add(new SmoothTriangle(i, i + lnbSurfacepoints, inext));
                pipemeshfaces.Add(new SmoothTriangle(i + lnbSurfacepoints, inext + lnbSurfacepoints, inext));
                i += 1;
            }

            pipemesh.Vertices = pipemeshpoints.ToArray();
            var triangles2 = pipemeshfaces.ToArray();
            pipemesh.Triangles = triangles2;



            return pipemesh;
        }

        /// <summary>
        /// Builds a flat cap mesh from a ring outline. The ring is placed at z = aDir, or projected
        /// along Z onto aBottomPlane, then closed into line segments. Eyeshot region detection then
        /// fills it, which also handles outlines a vertex fan cannot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static private Mesh CreatePlanarFace(mpCore.Shape aSurface, double aDir, Plane aBottomPlane = null)
        {

            //********************************************************
            //Calcul des normales des plans pour déterminer l'équation
            //********************************************************
            double[] lequaBottom;
            if (aBottomPlane == null) { lequaBottom = new double[4]; } else { lequaBottom = aBottomPlane.Equation.ToArray(); }

            var pipemeshpoints = new List<Point3D>();

            if (aBottomPlane == null)
            {
                foreach (Media3D.Point3D lPoint in aSurface)
                {
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, aDir));
                }
            }
            else
            {
                foreach (Media3D.Point3D lPoint in aSurface)
                {
                    Double lzBottomPoint;
                    lzBottomPoint = GetZOnPlane(lPoint.X, lPoint.Y, lequaBottom[0], lequaBottom[1], lequaBottom[2], lequaBottom[3]);
                    pipemeshpoints.Add(new Point3D(lPoint.X, lPoint.Y, lzBottomPoint));
                }
            }

            var pipemeshfaces = new List<ICurve>();
            int i = 0;
            int inext = 0;
            Line line;
            // Each point is joined to the next, and the last point back to the first, so the
            // contour is closed without a repeated point.
            while (i < pipemeshpoints.Count)
            {

                if (i == pipemeshpoints.Count - 1) { inext = 0; } else { inext = i + 1; }

                line = new Line(pipemeshpoints[i], pipemeshpoints[inext]);
                pipemeshfaces.Add(line);
                i += 1;
            }

            // The segments are chained into connected contours with a tolerance of 1, and regions
            // are detected with a tolerance of 0.001.
            var lconnectedCurves = UtilityEx.GetConnectedCurves(pipemeshfaces, 1);

            var regions = UtilityEx.DetectRegionsFromContours(lconnectedCurves, 0.001, null);
            // Only the first detected region becomes the cap, so the outline must yield at least
            // one region. Any further regions are ignored.
            var pipemesh = regions[0].ConvertToMesh(0, devDept.Geometry.Entities.GMesh.natureType.RichSmooth);

            return pipemesh;
        }

        #endregion

        #endregion

    }
}
