/*
 * Builds rotation-restraint glyphs for a drawing: a two-part cone mesh, and a line arrow with two
 * chevrons added to a block. It derives an element's orthogonal local axes from its direction
 * vector DL and a reference axis, for orienting such glyphs. It also marks the beam neighbours at
 * both ends of a selected beam with numbered overlays. Two small geometry helpers give a beam
 * section's half extents and pick the nearest or farthest of four candidate points to a target.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK.Core;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Geometry = Obdanix.Helper.Geometry;
using Obdanix.SDK.Descriptors;
using Obdanix.Helper;
using devDept.Eyeshot.Labels;

namespace Obdanix.MetaPiping.Draw
{ 
    public partial class DrawController
    {
        #region Decorator

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Mesh CreateRotationRestraintMesh(Design aDrawing, Restraint aRestraint, Point3D aOriginPoint, Vector3D
            aNormalVector, Vector3D aExtrusion, double length)
        {
            var tipPoint = aOriginPoint + aExtrusion;
            var circlePosPoint = tipPoint + aNormalVector * (2 * length / 3);
            var coneBtmPoint = tipPoint + aNormalVector * length;
            
            var normal = Mesh.CreateCone(0,length/3, 
                new devDept.Geometry.Point3D(tipPoint.X,tipPoint.Y, tipPoint.Z), 
                new devDept.Geometry.Point3D(circlePosPoint.X, circlePosPoint.Y, circlePosPoint.Z),12);
            var second = Mesh.CreateCone(length/6, length/3, 
                new devDept.Geometry.Point3D(circlePosPoint.X, circlePosPoint.Y, circlePosPoint.Z),
                new devDept.Geometry.Point3D(coneBtmPoint.X, coneBtmPoint.Y, coneBtmPoint.Z),12);
            normal.MergeWith(second, true, true);
            return normal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddRotationRestraintLines(Block aBlock, Restraint aRestraint, Vector3D aXDir, Vector3D aYDir,
            double length)
        {
            var normal = aXDir*length/3;
            var xPos = normal.X;
            var yPos = normal.Y;
            var zPos = normal.Z;
            // The three offsets are simply aYDir scaled by length/4, component by component (Z, X,
            // Y), so each wing point is a multiple of the step along aXDir plus or minus that
            // offset.
            var rectangleVertical = aYDir.Z * length / 4;
            var rectangleLateral = aYDir.X * length / 4;
            var rectangleTransverse = aYDir.Y * length / 4;
            var overlayLineS = new Line(3*xPos , 3*yPos , 3*zPos , 2*xPos + rectangleLateral, 2*yPos + rectangleTransverse, 2*zPos + rectangleVertical);
            var overlayLineF = new Line(2*xPos , 2*yPos , 2*zPos , xPos + rectangleLateral, yPos + rectangleTransverse, zPos + rectangleVertical);
            var overlayDecoratorLineS = new Line(3*xPos , 3*yPos , 3*zPos , 2*xPos - rectangleLateral, 2*yPos - rectangleTransverse, 2*zPos - rectangleVertical);
            var overlayDecoratorLineF = new Line(2*xPos , 2*yPos , 2*zPos , xPos - rectangleLateral, yPos - rectangleTransverse, zPos - rectangleVertical);
            var overlayThirdLine = new Line(0, 0, 0, 3 * xPos ,3 * yPos ,3 * zPos );

            aBlock.Entities.Add(overlayThirdLine);
            aBlock.Entities.Add(overlayDecoratorLineS);
            aBlock.Entities.Add(overlayLineS);
            aBlock.Entities.Add(overlayDecoratorLineF);
            aBlock.Entities.Add(overlayLineF);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetGlobalAxis(Element aElement, devDept.Geometry.Vector3D aUpVector, devDept.Geometry.Vector3D aDownVector,
            out Vector3D XDir, out Vector3D YDir, bool forExtrusion = true)
        {
            var direction = new devDept.Geometry.Vector3D(aElement.DL.X, aElement.DL.Y, aElement.DL.Z);
            direction.Normalize();

            XDir = aElement.XDir;

            // A zero-length or NaN XDir falls back to the up vector as reference. If the element
            // itself points up or down, that reference would be parallel and its cross product
            // zero, so global X is used instead.
            if (XDir.Length < 0.001 || double.IsNaN(XDir.Length))
            {
                if (direction.Equals(aUpVector) || direction.Equals(aDownVector))
                {
                    XDir = new Vector3D(1, 0, 0);
                }
                else
                {
                    XDir = new Vector3D(aUpVector.X, aUpVector.Y, aUpVector.Z);
                }
            }

            YDir = Vector3D.CrossProduct(aElement.DL, XDir);

            if (forExtrusion == true)
            {
                XDir = Vector3D.CrossProduct(aElement.DL, YDir);
            }
            else
            {
                XDir = Vector3D.CrossProduct(YDir, aElement.DL);
            }

            XDir.Normalize();
            YDir.Normalize();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawBeamNeighbors(Beam seletedBeam)
        {
            var count = 1;
            DrawArrowOverlay(seletedBeam.Node2.Coor.X, seletedBeam.Node2.Coor.Y, seletedBeam.Node2.Coor.Z, seletedBeam.Node1.Coor.X, seletedBeam.Node1.Coor.Y, seletedBeam.Node1.Coor.Z, System.Drawing.Color.White, 1, 0.25);

            foreach (var element in seletedBeam.Node1.Elements)
            {
                if (element == seletedBeam)
                {
                    continue;
                }

                var oppositeBeam = element as Beam;
                if (oppositeBeam == null || ModelHelper.AreElementsColinear(seletedBeam, oppositeBeam))
                    continue;

                var xPos = (element.Node1.Coor.X + element.Node2.Coor.X) / 2;
                var ypos = (element.Node1.Coor.Y + element.Node2.Coor.Y) / 2;
                var zpos = (element.Node1.Coor.Z + element.Node2.Coor.Z) / 2;

                DrawSquareOverlay(xPos, ypos, zpos, 14, System.Drawing.Color.Black,1);
                DrawTextOverlay(xPos, ypos, zpos, count.ToString(), 14, System.Drawing.Color.White,0,0);
                count++;
            }
            count = 1;

            foreach (var element in seletedBeam.Node2.Elements)
            {
                if (element == seletedBeam)
                {
                    continue;
                }

                var opposite = element as Beam;
                if (opposite == null || ModelHelper.AreElementsColinear(seletedBeam, opposite))
                    continue;

                var xPos = (element.Node1.Coor.X + element.Node2.Coor.X) / 2;
                var ypos = (element.Node1.Coor.Y + element.Node2.Coor.Y) / 2;
                var zpos = (element.Node1.Coor.Z + element.Node2.Coor.Z) / 2;

                DrawSquareOverlay(xPos, ypos, zpos, 14, System.Drawing.Color.White,1);
                DrawTextOverlay(xPos, ypos, zpos, count.ToString(), 14, System.Drawing.Color.Black,0,0);
                count++;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetSectionHalfExtents(Beam aBeam, out double yMax, out double yMin, out double zMax, out double zMin)
        {
            yMax = aBeam.Section.H / 2;
            yMin = -aBeam.Section.H / 2;
            zMax = aBeam.Section.B / 2;
            zMin = -aBeam.Section.B / 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Point3D PickExtremePoint(Point3D targetPoint, Point3D startPoint, Point3D endPoint, Point3D yMaxPoint,Point3D yMinPoint, bool isZ)
        {
            Point3D selectedPoint = startPoint;

            var selectedDistance = Geometry.Distance(targetPoint.X, targetPoint.Y, targetPoint.Z, startPoint.X,startPoint.Y, startPoint.Z);

            var maxPointDistance = Geometry.Distance(targetPoint.X, targetPoint.Y, targetPoint.Z, endPoint.X,endPoint.Y, endPoint.Z);

            if (isZ)
            {
                if (selectedDistance >= maxPointDistance)
                {
                    selectedDistance = maxPointDistance;
                    selectedPoint = endPoint;
                }
            }
            else
            {
                if (selectedDistance <= maxPointDistance)
                {
                    selectedDistance = maxPointDistance;
                    selectedPoint = endPoint;
                }
            }

            // Each later comparison is made against the best distance so far, not the start
            // distance, so the result is the extreme over all four points.
            var minYMaxDistance = Geometry.Distance(targetPoint.X, targetPoint.Y, targetPoint.Z, yMaxPoint.X,yMaxPoint.Y, yMaxPoint.Z);

            if (isZ)
            {
                if (selectedDistance >= minYMaxDistance)
                {
                    selectedDistance = minYMaxDistance;
                    selectedPoint = yMaxPoint;
                }
            }
            else
            {
                if (selectedDistance <= minYMaxDistance)
                {
                    selectedDistance = minYMaxDistance;
                    selectedPoint = yMaxPoint;
                }
            }

            var minYMinDistance = Geometry.Distance(targetPoint.X, targetPoint.Y, targetPoint.Z, yMinPoint.X, yMinPoint.Y, yMinPoint.Z);

            if (isZ)
            {
                if (selectedDistance >= minYMinDistance)
                {
                    selectedDistance = minYMinDistance;
                    selectedPoint = yMinPoint;
                }
            }
            else
            {
                if (selectedDistance <= minYMinDistance)
                {
                    selectedDistance = minYMinDistance;
                    selectedPoint = yMinPoint;
                }
            }

            return selectedPoint;
        }
        #endregion
    }
}
