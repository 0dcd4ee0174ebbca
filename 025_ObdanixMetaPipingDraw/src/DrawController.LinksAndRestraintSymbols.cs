/*
 * Builds the Eyeshot geometry for link clamps and restraint symbols in the piping model. A clamp
 * is drawn only in the sticks style, as a block of two straight legs and two quarter bends wrapped
 * around the external node, added to the main scene through a block reference. Translation
 * restraints become paired cones, or pairs of line arrowheads. Gap restraints become cones with an
 * optional gap cylinder, or arrowheads with a mid-length mark. GetSideOffset gives a vector
 * perpendicular to a direction. The mesh builders return meshes in world positions worked out from
 * an origin, while the line builders write into a caller's block with the arrow apex at the block
 * origin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Obdanix.MetaPiping.Core;
using Point3 = System.Windows.Media.Media3D.Point3D;
using Vector3 = System.Windows.Media.Media3D.Vector3D;


namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Draws a U-shaped clamp around the external node's centre. It does nothing unless the
        /// link has a clamp, an external node and at least one node, and the draw style is sticks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawClampLink(NodeLink link, Vector3D axis, Vector3D normal, string layerName)
        {
            if (link.Clamp != null)
            {
                if (link.ExternalNode != null && link.NodeList.Count > 0)
                {
                    if ((drawStyle == DrawStyle.Sticks))
                    {
                        Node firstNode = link.NodeList[0];
                        string layer;
                        // An empty layer name means the clamp inherits the layer of the first
                        // node's first element; any other value is used as given.
                        if ((layerName == ""))
                        {
                            layer = firstNode.Elements[0].Layer.Name;
                        }
                        else
                        {
                            layer = layerName;
                        }

                        // Sizes come from the external node's first element. For example, a
                        // diameter of 100 gives radius 50 and tube thickness 5.
                        double radius = (link.ExternalNode.Elements[0].Diameter / 2);
                        double thickness = (radius / 10);
                        Point3 center = link.ExternalNode.Coor;
                        Point3 nodeCoor = firstNode.Coor;
                        Vector3D toExternal = new Vector3D((center.X - nodeCoor.X), (center.Y - nodeCoor.Y), (center.Z - nodeCoor.Z));
                        Vector3 elementDirection = link.ExternalNode.Elements[0].DL;
                        Vector3D direction = new Vector3D(elementDirection.X, elementDirection.Y, elementDirection.Z);
                        // side is perpendicular to both the first-node-to-external vector and the
                        // element direction. The cross product is taken before normalizing, which
                        // only changes its length, not its direction.
                        Vector3D side = Vector3D.Cross(toExternal, direction);
                        toExternal.Normalize();
                        side.Normalize();

                        // First leg start: offset by radius+thickness along side and pulled back
                        // by radius against toExternal. With radius 50 this is 55 to one side and
                        // 50 back from the centre.
                        Point3 firstStart = new Point3((center.X
                                        + (side.X * (radius + thickness))
                                        - (toExternal.X * radius)),
                                    (center.Y
                                        + (side.Y * (radius + thickness))
                                        - (toExternal.Y * radius)),
                                    (center.Z
                                        + (side.Z * (radius + thickness))
                                        - (toExternal.Z * radius)));
                        // The first leg ends here, since the leg vector is radius*toExternal. The
                        // first bend starts from this point.
                        Point3D firstBendStart = new Point3D((center.X
                                        + (side.X * (radius + thickness))),
                                    (center.Y
                                        + (side.Y * (radius + thickness))),
                                    (center.Z
                                        + (side.Z * (radius + thickness))));
                        // Apex of the clamp, radius+thickness beyond the centre along toExternal,
                        // where the second bend starts.
                        Point3D secondBendStart = new Point3D((center.X
                                        + (toExternal.X * (radius + thickness))),
                                    (center.Y
                                        + (toExternal.Y * (radius + thickness))),
                                    (center.Z
                                        + (toExternal.Z * (radius + thickness))));
                        // Mirror of firstStart on the opposite side. The second leg also ends at
                        // radius+thickness from the centre.
                        Point3 secondStart = new Point3((center.X
                                        - (side.X * (radius + thickness))
                                        - (toExternal.X * radius)),
                                    (center.Y
                                        - (side.Y * (radius + thickness))
                                        - (toExternal.Y * radius)),
                                    (center.Z
                                        - (side.Z * (radius + thickness))
                                        - (toExternal.Z * radius)));

                        // The block is named after the current block count, so each clamp drawn
                        // this way gets the next numeric name.
                        int blockCount = this.m_MainScene.Blocks.Count;
                        string blockName = blockCount.ToString();

                        Block block = new Block(blockName, 0, 0, 0);

                        m_MainScene.Blocks.Add(block);

                        BlockReference reference = new BlockReference(blockName);

                        // Records the link against the new reference in the model helper's entity
                        // map.
                        ModelHelper.AddObjectsToEntityMap(link, reference);

                        // Both legs share this vector: length radius along toExternal, so each
                        // runs from its start point up to the centre's level.
                        Vector3 cylinderLength = new Vector3((radius * toExternal.X), (radius * toExternal.Y), (radius * toExternal.Z));
                        Mesh firstCylinder = MeshGenerator.CreateCylinderMesh(firstStart, cylinderLength, thickness, 16);

                        block.Entities.Add(firstCylinder, Color.Violet);
                        // A quarter turn (pi/2) of bend radius radius+thickness, using 16 and 15
                        // as the bend mesh's last two counts. It is given toExternal and -side as
                        // its two directions.
                        Mesh firstBend = MeshGenerator.CreateBendMesh(new List<Point3D>
                        {
                            firstBendStart
                        },
                        1.5707963267948966, (radius + thickness), toExternal, new Vector3D(-side.X, -side.Y, -side.Z), thickness, 16, 15);

                        block.Entities.Add(firstBend, Color.Violet);
                        // The second quarter bend gets -side and -toExternal, the directions
                        // turned one step on from the first bend.
                        Mesh secondBend = MeshGenerator.CreateBendMesh(new List<Point3D>
                        {
                            secondBendStart
                        },
                        1.5707963267948966, (radius + thickness), new Vector3D(-side.X, -side.Y, -side.Z), new Vector3D(-toExternal.X, -toExternal.Y, -toExternal.Z), thickness, 16, 15);

                        block.Entities.Add(secondBend, Color.Violet);

                        Mesh secondCylinder = MeshGenerator.CreateCylinderMesh(secondStart, cylinderLength, thickness, 16);

                        block.Entities.Add(secondCylinder, Color.Violet);

                        // The reference goes into the main scene's entities with the chosen layer.
                        // Block contents are placed relative to the block origin (0,0,0), and the
                        // legs use absolute coordinates, so no reference transform is applied.
                        m_MainScene.Entities.Add(reference, layer, Color.Violet);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a vector perpendicular to direction, of length length/2. The removal of the
        /// along-direction part is exact only when direction is unit length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 GetSideOffset(Vector3 preferred, Vector3 direction, double length)
        {

            Vector3 reference = preferred;
            double projection = Vector3.DotProduct(reference, direction);
            // If preferred is almost parallel to direction, removing the projection would leave a
            // near-zero vector, so a coordinate axis is used instead.
            if (Math.Abs(projection) > 0.999)
            {
                // The Y axis is chosen only when direction has almost no Y and no Z component,
                // that is, when it lies near X. Otherwise the X axis is used. For example,
                // direction (0,0,1) gives reference (1,0,0) and a result of (length/2,0,0).
                if (Math.Abs(direction.Y) < 0.001)
                {
                    if (Math.Abs(direction.Z) < 0.001)
                    {

                        reference = new Vector3(0, 1, 0);
                    }
                    else
                    {

                        reference = new Vector3(1, 0, 0);
                    }
                }
                else
                {

                    reference = new Vector3(1, 0, 0);
                }

                projection = Vector3.DotProduct(reference, direction);
            }

            // Removes the component along direction, then scales the unit result to half the
            // length.
            Vector3 result = (reference - (projection * direction));
            result.Normalize();
            result = (result * (length / 2));
            return result;
        }

        /// <summary>
        /// Two cones on opposite sides of origin, shifted by +offset and -offset. Each has its
        /// point (radius 0) at the shifted origin and widens to length/3 at length along +direction
        /// or -direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mesh CreateTranslationRestraintMesh(Design design, Restraint restraint, Point3 origin, Vector3 direction, Vector3 offset, double length)
        {

            Point3 start = (origin + offset);
            Point3 end = (start + (direction * length));

            Mesh firstCone = Mesh.CreateCone(0, (length / 3), new Point3D(start.X, start.Y, start.Z), new Point3D(end.X, end.Y, end.Z), 12, Mesh.natureType.RichSmooth);

            // The mirrored cone starts at origin-offset and grows against direction. It is merged
            // into the first cone, which is returned.
            start = (origin - offset);
            end = (start - (direction * length));

            Mesh secondCone = Mesh.CreateCone(0, (length / 3), new Point3D(start.X, start.Y, start.Z), new Point3D(end.X, end.Y, end.Z), 12, Mesh.natureType.RichSmooth);
            firstCone.MergeWith(secondCone, true, true);
            return firstCone;
        }

        /// <summary>
        /// Draws two wire arrowheads in block-local coordinates, each with its apex at (0,0,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddTranslationRestraintLines(Block block, Restraint restraint, Vector3 direction, Vector3 side, double length)
        {

            double x;
            double y;
            double z;
            Vector3 tip = (direction * length);
            x = tip.X;
            y = tip.Y;
            z = tip.Z;
            // Half-width of each arrowhead base: side scaled by a third of the length.
            double sideX = (side.X * length / 3);
            double sideY = (side.Y * length / 3);
            double sideZ = (side.Z * length / 3);
            // For example, direction (1,0,0), side (0,1,0) and length 30 give arms to (30,10,0)
            // and (30,-10,0), joined by the base line.
            Line firstArm = new Line(0, 0, 0, (x + sideX), (y + sideY), (z + sideZ));
            Line secondArm = new Line(0, 0, 0, (x - sideX), (y - sideY), (z - sideZ));
            Line arrowBase = new Line((x + sideX), (y + sideY), (z + sideZ), (x - sideX), (y - sideY), (z - sideZ));
            block.Entities.Add(firstArm);
            block.Entities.Add(secondArm);
            block.Entities.Add(arrowBase);
            // The same triangle mirrored through the origin, with its base at -tip.
            Line oppositeFirstArm = new Line(0, 0, 0, (-x + sideX), (-y + sideY), (-z + sideZ));
            Line oppositeSecondArm = new Line(0, 0, 0, (-x - sideX), (-y - sideY), (-z - sideZ));
            Line oppositeBase = new Line((-x + sideX), (-y + sideY), (-z + sideZ), (-x - sideX), (-y - sideY), (-z - sideZ));
            block.Entities.Add(oppositeFirstArm);
            block.Entities.Add(oppositeSecondArm);
            block.Entities.Add(oppositeBase);

        }

        /// <summary>
        /// Builds each side only when its stiffness (K1p or K1m) is non-zero. Returns null when
        /// both are zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mesh CreateGapRestraintMesh(Design design, NonLinearRestraint restraint, Point3 origin, Vector3 direction, Vector3 offset, double length)
        {

            Mesh plusMesh = null;
            if (Math.Abs(restraint.K1p) > 0)
            {

                Point3 plusStart = (origin + offset);

                // The cone is pushed out past the gap. For example, Gapp 2 and length 30 give a
                // cylinder over the first 2 units and the cone from 2 to 32 along direction.
                Point3 plusGapEnd = (plusStart + (direction * restraint.Gapp));

                Point3 plusTip = (plusGapEnd + (direction * length));

                plusMesh = Mesh.CreateCone(0, (length / 3), new Point3D(plusGapEnd.X, plusGapEnd.Y, plusGapEnd.Z), new Point3D(plusTip.X, plusTip.Y, plusTip.Z), 12, Mesh.natureType.RichSmooth);

                // The gap is filled by a cylinder whose radius matches the cone's wide end, so it
                // is drawn only for a non-zero gap.
                if (Math.Abs(restraint.Gapp) > 0)
                {

                    Mesh plusGap = Mesh.CreateCylinder((length / 3), new Point3D(plusStart.X, plusStart.Y, plusStart.Z), new Point3D(plusGapEnd.X, plusGapEnd.Y, plusGapEnd.Z), 12, Mesh.natureType.RichSmooth);
                    plusMesh.MergeWith(plusGap, true, true);
                }

            }

            Mesh minusMesh = null;
            if (Math.Abs(restraint.K1m) > 0)
            {

                Point3 minusStart = (origin - offset);

                // Subtracting direction times -Gapm moves by direction*Gapm. The minus gap
                // therefore extends away from origin along -direction only when Gapm is negative.
                Point3 minusGapEnd = (minusStart - (direction * -restraint.Gapm));

                Point3 minusTip = (minusGapEnd - (direction * length));

                minusMesh = Mesh.CreateCone(0, (length / 3), new Point3D(minusGapEnd.X, minusGapEnd.Y, minusGapEnd.Z), new Point3D(minusTip.X, minusTip.Y, minusTip.Z), 12, Mesh.natureType.RichSmooth);

                if (Math.Abs(restraint.Gapm) > 0)
                {

                    Mesh minusGap = Mesh.CreateCylinder((length / 3), new Point3D(minusStart.X, minusStart.Y, minusStart.Z), new Point3D(minusGapEnd.X, minusGapEnd.Y, minusGapEnd.Z), 12, Mesh.natureType.RichSmooth);
                    minusMesh.MergeWith(minusGap, true, true);
                }

            }

            // Whichever side exists is returned. When both exist, the minus mesh is merged into
            // the plus mesh.
            Mesh result;
            if (plusMesh == null)
            {

                result = minusMesh;
            }
            else
            {
                if (minusMesh != null)
                {
                    plusMesh.MergeWith(minusMesh, true, true);
                }

                result = plusMesh;
            }

            return result;
        }

        /// <summary>
        /// Wire version of the gap symbol in block-local coordinates. Unlike the mesh builder, it
        /// chooses which sides to draw from the gap values, not the stiffnesses, so a zero gap
        /// draws nothing on that side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGapRestraintLines(Block block, NonLinearRestraint restraint, Vector3 direction, Vector3 side, double length)
        {

            double x;
            double y;
            double z;
            Vector3 tip = (direction * length);
            x = tip.X;
            y = tip.Y;
            z = tip.Z;

            double sideX = (side.X * length / 3);

            double sideY = (side.Y * length / 3);

            double sideZ = (side.Z * length / 3);

            if (Math.Abs(restraint.Gapp) > 0)
            {

                Line firstArm = new Line(0, 0, 0, (x + sideX), (y + sideY), (z + sideZ));

                Line secondArm = new Line(0, 0, 0, (x - sideX), (y - sideY), (z - sideZ));

                Line arrowBase = new Line((x + sideX), (y + sideY), (z + sideZ), (x - sideX), (y - sideY), (z - sideZ));

                // Extra crossbar at half the tip distance that marks the arrow as a gap. For tip
                // (30,0,0) it sits at x=15.
                Line gapMark = new Line((x / 2 + sideX), (y / 2 + sideY), (z / 2 + sideZ), (x / 2 - sideX), (y / 2 - sideY),
                                (z / 2 - sideZ));
                block.Entities.Add(firstArm);
                block.Entities.Add(secondArm);
                block.Entities.Add(arrowBase);
                block.Entities.Add(gapMark);
            }

            // Mirror of the plus arrowhead and its crossbar through the origin, along -direction.
            if (Math.Abs(restraint.Gapm) > 0)
            {

                Line firstArm = new Line(0, 0, 0, (-x + sideX), (-y + sideY), (-z + sideZ));

                Line secondArm = new Line(0, 0, 0, (-x - sideX), (-y - sideY), (-z - sideZ));

                Line arrowBase = new Line((-x + sideX), (-y + sideY), (-z + sideZ), (-x - sideX), (-y - sideY),
                                (-z - sideZ));

                Line gapMark = new Line((-x / 2 + sideX), (-y / 2 + sideY), (-z / 2 + sideZ), (-x / 2 - sideX), (-y / 2 - sideY),
                                (-z / 2 - sideZ));
                block.Entities.Add(firstArm);
                block.Entities.Add(secondArm);
                block.Entities.Add(arrowBase);
                block.Entities.Add(gapMark);
            }

        }

    }

}
