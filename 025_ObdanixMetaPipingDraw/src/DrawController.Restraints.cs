/*
 * Draws one piping restraint into the main scene, choosing its symbol from the restraint's type,
 * its stiffness values and the current draw style. DrawRestraint first works out two lengths from
 * the element the restraint is attached to: a symbol size and a pipe diameter used to push the
 * symbol off to the pipe's side. It then takes one of three paths: axial restraints, anchors
 * (including fully rigid multi-restraints and anchor plates), or other multi-restraints. In mesh
 * style, solids go straight into the scene. In line style, line geometry is put into a new block
 * and a reference to that block is added. The local helpers share blockName, layer, size and the
 * restraint, so each block must be created before its reference is added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using MetaPipingEntities = Obdanix.MetaPiping.Core;
using Media3D = System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Draw.Descriptors;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Each branch sets restraint.DefaultColor before it adds anything, because AddMesh and
        /// AddRestraintBlockReference read that color when they add the entity. When layerName is
        /// not empty, each branch also runs ApplyTransparency. Every branch returns after drawing,
        /// so a restraint gets at most one symbol per call, or one merged symbol for per-axis
        /// multi-restraints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawRestraint(MetaPipingEntities.Model refModel, MetaPipingEntities.Restraint restraint, Vector3D axisAlignmentVector, Vector3D globalAxisRef, string layerName)
        {
            // The ValidateExporter check runs before any other test; when it fails, nothing is
            // drawn and the restraint is left untouched.
            if (!TokenizerProcessDescriptor.ValidateExporter(164))
                return;
            // Without an attached element there is no diameter, direction or node pairing to size
            // and orient the symbol, so nothing is drawn.
            if (restraint.AttachedElement == null)
                return;

            var attachedElement = restraint.AttachedElement;

            // size sets how large the symbol is, and pipeDiameter sets how far it is pushed aside.
            // Both start at the element's diameter and are adjusted per element kind below.
            double size = attachedElement.Diameter;
            double pipeDiameter = attachedElement.Diameter;
            if (attachedElement is MetaPipingEntities.Piping)
            {
                MetaPipingEntities.Reducer reducer = attachedElement as MetaPipingEntities.Reducer;
                if (reducer != null)
                {
                    // A reducer has a different section at each end. When the restraint sits on
                    // Node2, the second section's diameter is used, so the symbol matches the pipe
                    // at that end.
                    if (attachedElement.Node2 == restraint.Node)
                    {
                        size = reducer.Section2.Diameter;
                        pipeDiameter = reducer.Section2.Diameter;
                    }
                }
                else
                {
                    MetaPipingEntities.Valve valve = attachedElement as MetaPipingEntities.Valve;
                    // At a valve's PB or PC node, pipeDiameter becomes 0, so the side offset is
                    // computed with a zero diameter. The symbol size keeps the valve's diameter.
                    if (valve != null && (valve.PB == restraint.Node || valve.PC == restraint.Node))
                        pipeDiameter = 0;
                }
            }
            else
            {
                // For non-piping elements, a non-beam gets a fixed offset diameter of 0.02. A beam
                // whose section is not a plate gets 0. A plate-section beam keeps its own
                // diameter.
                MetaPipingEntities.Beam beam = attachedElement as MetaPipingEntities.Beam;
                if (beam == null)
                    pipeDiameter = 0.02;
                else if (beam.Section.Type != MetaPipingEntities.BeamSectionType.Plate)
                    pipeDiameter = 0;
            }

            MetaPipingEntities.Beam attachedBeam = attachedElement as MetaPipingEntities.Beam;
            // Rigid, spring and matrix elements, and beams with zero diameter, have no usable
            // diameter of their own, so the size is borrowed from the elements beyond each of
            // their ends.
            bool useNeighbourSize = attachedElement is MetaPipingEntities.Rigid
                || attachedElement is MetaPipingEntities.Spring
                || attachedElement is MetaPipingEntities.Matrix
                || (attachedBeam != null && ((MetaPipingEntities.Element)attachedBeam).Diameter == 0);
            if (useNeighbourSize)
            {
                // 0.2 is the fallback when neither neighbour has a positive diameter. The end
                // neighbour is checked last, so it wins: a start neighbour of 0.3 and an end
                // neighbour of 0.5 give 0.5, while 0.3 and none give 0.3.
                size = 0.2;
                MetaPipingEntities.Element startNeighbour = MetaPipingEntities.ModelHelper.FindOppositeElementForSize(attachedElement.Node1, attachedElement);
                MetaPipingEntities.Element endNeighbour = MetaPipingEntities.ModelHelper.FindOppositeElementForSize(attachedElement.Node2, attachedElement);
                if (startNeighbour != null && startNeighbour.Diameter > 0)
                    size = startNeighbour.Diameter;
                if (endNeighbour != null && endNeighbour.Diameter > 0)
                    size = endNeighbour.Diameter;
            }

            // pipeDiameter is scaled here and divided back by the same factor where it is passed
            // to GetSideOffset, so the offset uses the real diameter. The line-style loop below
            // passes it scaled.
            pipeDiameter *= restraintSizeFactor;
            // The size is scaled once here. The anchor and multi-restraint paths enlarge it again
            // further down (×1.2 and ×1.6).
            size *= restraintSizeFactor;

            // A bend has a different tangent at each end: DL1 is used when the restraint is on
            // Node1, and DL2 otherwise. Other elements have a single direction, DL. The direction
            // is normalized, so the later cross products and offsets are unit-scaled.
            MetaPipingEntities.Bend attachedBend = attachedElement as MetaPipingEntities.Bend;
            Media3D.Vector3D elementDirection;
            if (attachedBend != null)
                elementDirection = attachedElement.Node1 == restraint.Node ? attachedBend.DL1 : attachedBend.DL2;
            else
                elementDirection = attachedElement.DL;
            elementDirection.Normalize();

            // referenceAxis is the alignment vector converted to the WPF vector type.
            // GetPerpendicular and the anchor normal computation both use it.
            Media3D.Vector3D referenceAxis = new Media3D.Vector3D(axisAlignmentVector.X, axisAlignmentVector.Y, axisAlignmentVector.Z);
            // An empty layerName selects the restraint's own layer. A non-empty layerName is used
            // as given and also makes the branches below apply transparency.
            string layer = layerName == "" ? restraint.Layer.Name : layerName;

            Media3D.Vector3D localX = new Media3D.Vector3D();
            Media3D.Vector3D localY = new Media3D.Vector3D();
            Media3D.Vector3D localZ = new Media3D.Vector3D();
            // The restraint's local frame is needed by axial restraints (to turn Direction into
            // world space), by anchor plates and beam anchors (for orientation), and by
            // multi-restraints (one axis per stiffness).
            refModel.GetLocalAxesAtRestraint(restraint, out localX, out localY, out localZ);

            // blockName is shared with the local helpers. AddRestraintBlock writes it and
            // AddRestraintBlockReference reads it, so each reference points at the block created
            // just before it.
            string blockName = null;

            MetaPipingEntities.AxialRestraint axialRestraint = restraint as MetaPipingEntities.AxialRestraint;
            if (axialRestraint != null)
            {
                Media3D.Vector3D direction = axialRestraint.Direction;
                // Direction is given in local components, so the world axis is their combination
                // with the local axes. For example, Direction (0,0,1) yields localZ.
                Media3D.Vector3D axis = direction.X * localX + direction.Y * localY + direction.Z * localZ;
                Media3D.Vector3D decoratorOffset = GetSideOffset(axis, elementDirection, pipeDiameter / restraintSizeFactor);
                Vector3D blockAxis = new Vector3D(axis.X, axis.Y, axis.Z);
                // decoratorStart is the node shifted by the side offset. The snubber and spring
                // hanger meshes grow from this point along the axis.
                Media3D.Point3D decoratorStart = restraint.Node.Coor + decoratorOffset;

                MetaPipingEntities.NonLinearRestraint nonLinearRestraint = restraint as MetaPipingEntities.NonLinearRestraint;
                if (nonLinearRestraint != null)
                {
                    restraint.DefaultColor = System.Drawing.Color.DodgerBlue;
                    if (layerName != "")
                        ApplyTransparency();
                    // Only the ColoredMesh and ColoredLine styles draw anything; any other draw
                    // style leaves the color set but adds no entity.
                    if (drawStyle == DrawStyle.ColoredMesh)
                    {
                        // CreateGapRestraintMesh may return null, and then nothing is drawn for this
                        // restraint.
                        Mesh decorator = CreateGapRestraintMesh(m_MainScene, nonLinearRestraint, restraint.Node.Coor, axis, decoratorOffset, size);
                        if (decorator != null)
                            AddMesh(decorator);
                    }
                    else if (drawStyle == DrawStyle.ColoredLine)
                    {
                        // The line symbol is built in a fresh block and then placed through a
                        // RestraintBlock that carries blockAxis, so the helper lines stay in
                        // axis-relative coordinates.
                        Block block = AddRestraintBlock();
                        AddGapRestraintLines(block, nonLinearRestraint, axis, GetPerpendicular(axis, 0.1), size);
                        AddRestraintBlockReference(blockAxis);
                    }
                    return;
                }

                MetaPipingEntities.LinearRestraint linearRestraint = restraint as MetaPipingEntities.LinearRestraint;
                if (linearRestraint != null)
                {
                    // The linear restraint type picks the symbol: a translation symbol, a rotation
                    // symbol or a snubber. Any other type draws nothing.
                    switch (linearRestraint.Type)
                    {
                        case MetaPipingEntities.LinearRestraintType.Translational:
                            {
                                restraint.DefaultColor = System.Drawing.Color.Aquamarine;
                                if (layerName != "")
                                    ApplyTransparency();
                                if (drawStyle == DrawStyle.ColoredMesh)
                                {
                                    AddMesh(CreateTranslationRestraintMesh(m_MainScene, restraint, restraint.Node.Coor, axis, decoratorOffset, size));
                                }
                                else if (drawStyle == DrawStyle.ColoredLine)
                                {
                                    Block block = AddRestraintBlock();
                                    AddTranslationRestraintLines(block, restraint, axis, GetPerpendicular(axis, 0.1), size);
                                    AddRestraintBlockReference(blockAxis);
                                }
                                return;
                            }
                        case MetaPipingEntities.LinearRestraintType.Rotational:
                            {
                                restraint.DefaultColor = System.Drawing.Color.Red;
                                if (layerName != "")
                                    ApplyTransparency();
                                if (drawStyle == DrawStyle.ColoredMesh)
                                {
                                    AddMesh(CreateRotationRestraintMesh(m_MainScene, restraint, restraint.Node.Coor, axis, decoratorOffset, size));
                                }
                                else if (drawStyle == DrawStyle.ColoredLine)
                                {
                                    Block block = AddRestraintBlock();
                                    AddRotationRestraintLines(block, restraint, axis, GetPerpendicular(axis, 0.1), size);
                                    AddRestraintBlockReference(blockAxis);
                                }
                                return;
                            }
                        case MetaPipingEntities.LinearRestraintType.Snubber:
                            {
                                restraint.DefaultColor = System.Drawing.Color.BurlyWood;
                                if (layerName != "")
                                    ApplyTransparency();
                                if (drawStyle == DrawStyle.ColoredMesh)
                                {
                                    // The snubber is four coaxial pieces, each one third of size
                                    // long, starting at decoratorStart. For size 0.3 the
                                    // breakpoints are 0.1, 0.2, 0.3 and 0.4 along the axis. The
                                    // radii are a thin rod (0.0025), a sleeve of size/8 (0.0375),
                                    // a body of size/4 (0.075) and a thin tip rod.
                                    Media3D.Point3D rodEnd = decoratorStart + axis * (size / 3);
                                    Media3D.Point3D bodyStart = decoratorStart + axis * (2 * size / 3);
                                    Media3D.Point3D bodyEnd = decoratorStart + axis * size;
                                    Media3D.Point3D tipEnd = decoratorStart + axis * (4 * size / 3);
                                    // The pieces are merged into one mesh, so the snubber is a
                                    // single selectable entity mapped to the restraint.
                                    Mesh decorator = CreateConeMesh(0.0025, 0.0025, decoratorStart, rodEnd);
                                    decorator.MergeWith(CreateConeMesh(size / 8, size / 8, rodEnd, bodyStart), true, true);
                                    decorator.MergeWith(CreateConeMesh(size / 4, size / 4, bodyStart, bodyEnd), true, true);
                                    decorator.MergeWith(CreateConeMesh(0.0025, 0.0025, bodyEnd, tipEnd), true, true);
                                    AddMesh(decorator);
                                }
                                else if (drawStyle == DrawStyle.ColoredLine)
                                {
                                    Block block = AddRestraintBlock();
                                    Media3D.Vector3D perpendicular = GetPerpendicular(axis, 0.1);
                                    // These lines are relative to the block origin: step is one
                                    // third of size along the axis, and side is size/8 across it.
                                    // The drawing is a rod from 0 to step, a narrow open box from
                                    // step to 2·step, a wider box (±2·side) from 2·step to 3·step,
                                    // and a tip rod from 3·step to 4·step.
                                    Media3D.Vector3D step = axis * size / 3;
                                    Media3D.Vector3D side = perpendicular * size / 8;
                                    AddToBlock(block, CreateLine(new Media3D.Vector3D(), step));
                                    AddToBlock(block, CreateLine(step - side, 2 * step - side));
                                    AddToBlock(block, CreateLine(step + side, 2 * step + side));
                                    AddToBlock(block, CreateLine(step + side, step - side));
                                    AddToBlock(block, CreateLine(2 * step + 2 * side, 3 * step + 2 * side));
                                    AddToBlock(block, CreateLine(2 * step - 2 * side, 3 * step - 2 * side));
                                    AddToBlock(block, CreateLine(2 * step + 2 * side, 2 * step - 2 * side));
                                    AddToBlock(block, CreateLine(3 * step + 2 * side, 3 * step - 2 * side));
                                    AddToBlock(block, CreateLine(3 * step, 4 * step));
                                    AddRestraintBlockReference(blockAxis);
                                }
                                return;
                            }
                        default:
                            // Linear restraint types without a case here get no symbol and keep
                            // their existing DefaultColor.
                            return;
                    }
                }

                MetaPipingEntities.SpringHanger springHanger = restraint as MetaPipingEntities.SpringHanger;
                // An axial restraint that is neither non-linear, linear nor a spring hanger draws
                // nothing.
                if (springHanger == null)
                    return;

                // A spring hanger with non-zero stiffness is drawn as a rod–cylinder–rod stack
                // (khaki). A zero-stiffness hanger takes the else branch and gets the double-cone
                // symbol (hot pink).
                if (((MetaPipingEntities.AxialRestraint)springHanger).Stiffness != 0)
                {
                    restraint.DefaultColor = System.Drawing.Color.Khaki;
                    if (layerName != "")
                        ApplyTransparency();
                    if (drawStyle == DrawStyle.ColoredMesh)
                    {
                        // There are three pieces along the axis: a thin rod over the first third
                        // of size, a body of radius size/4 from one third to the full size, and a
                        // thin tip rod out to four thirds.
                        Media3D.Point3D rodEnd = decoratorStart + axis * (size / 3);
                        Media3D.Point3D bodyEnd = decoratorStart + axis * size;
                        Media3D.Point3D tipEnd = decoratorStart + axis * (4 * size / 3);
                        Mesh decorator = CreateConeMesh(0.0025, 0.0025, decoratorStart, rodEnd);
                        decorator.MergeWith(CreateConeMesh(size / 4, size / 4, rodEnd, bodyEnd), true, true);
                        decorator.MergeWith(CreateConeMesh(0.0025, 0.0025, bodyEnd, tipEnd), true, true);
                        AddMesh(decorator);
                    }
                    else if (drawStyle == DrawStyle.ColoredLine)
                    {
                        Block block = AddRestraintBlock();
                        Media3D.Vector3D perpendicular = GetPerpendicular(axis, 0.1);
                        // step is size/12. A straight rod runs to 2·step, and a zigzag alternating
                        // ±side runs from 2·step to 10·step (peaks at 3, 5, 7 and 9 steps). A
                        // straight rod follows to 12·step, and the symbol ends in a crossbar
                        // 4·side wide.
                        Media3D.Vector3D step = axis * size / 12;
                        Media3D.Vector3D side = perpendicular * size / 8;
                        AddToBlock(block, CreateLine(new Media3D.Vector3D(), 2 * step));
                        AddToBlock(block, CreateLine(2 * step, 3 * step - side));
                        AddToBlock(block, CreateLine(3 * step - side, 5 * step + side));
                        AddToBlock(block, CreateLine(5 * step + side, 7 * step - side));
                        AddToBlock(block, CreateLine(7 * step - side, 9 * step + side));
                        AddToBlock(block, CreateLine(9 * step + side, 10 * step));
                        AddToBlock(block, CreateLine(10 * step, 12 * step));
                        AddToBlock(block, CreateLine(12 * step - 2 * side, 12 * step + 2 * side));
                        AddRestraintBlockReference(blockAxis);
                    }
                }
                else
                {
                    restraint.DefaultColor = System.Drawing.Color.HotPink;
                    if (layerName != "")
                        ApplyTransparency();
                    if (drawStyle == DrawStyle.ColoredMesh)
                    {
                        Media3D.Point3D rodEnd = decoratorStart + axis * (size / 3);
                        // Two cones meet at bodyMiddle, with their widest radius (size/4) at two
                        // thirds of size. The second cone narrows only to 0.005 at bodyEnd, before
                        // the thin tip rod.
                        Media3D.Point3D bodyMiddle = decoratorStart + axis * (2 * size / 3);
                        Media3D.Point3D bodyEnd = decoratorStart + axis * size;
                        Media3D.Point3D tipEnd = decoratorStart + axis * (4 * size / 3);
                        Mesh decorator = CreateConeMesh(0.0025, 0.0025, decoratorStart, rodEnd);
                        decorator.MergeWith(CreateConeMesh(0.0025, size / 4, rodEnd, bodyMiddle), true, true);
                        decorator.MergeWith(CreateConeMesh(size / 4, 0.005, bodyMiddle, bodyEnd), true, true);
                        decorator.MergeWith(CreateConeMesh(0.0025, 0.0025, bodyEnd, tipEnd), true, true);
                        AddMesh(decorator);
                    }
                    else if (drawStyle == DrawStyle.ColoredLine)
                    {
                        Block block = AddRestraintBlock();
                        Media3D.Vector3D perpendicular = GetPerpendicular(axis, 0.1);
                        // The line version draws a rod from the origin to center = 2·size/3. A
                        // closed lens shape follows from center to center + 2·along, where along
                        // is size/8. Its upper half is offset by +side and its lower half by
                        // −side, with both halves meeting at the lens ends.
                        Media3D.Vector3D step = axis * size / 3;
                        Media3D.Vector3D side = perpendicular * size / 8;
                        Media3D.Vector3D along = axis * size / 8;
                        Media3D.Vector3D center = 2 * step;
                        AddToBlock(block, CreateLine(new Media3D.Vector3D(), center));
                        AddToBlock(block, CreateLine(center, center + 0.1 * along + 0.5 * side));
                        AddToBlock(block, CreateLine(center + 0.1 * along + 0.5 * side, center + 0.5 * along + 0.9 * side));
                        AddToBlock(block, CreateLine(center + 0.5 * along + 0.9 * side, center + along + side));
                        AddToBlock(block, CreateLine(center + along + side, center + 1.5 * along + 0.9 * side));
                        AddToBlock(block, CreateLine(center + 1.5 * along + 0.9 * side, center + 1.9 * along + 0.5 * side));
                        AddToBlock(block, CreateLine(center + 1.9 * along + 0.5 * side, center + 2 * along));
                        AddToBlock(block, CreateLine(center + 1.9 * along - 0.5 * side, center + 2 * along));
                        AddToBlock(block, CreateLine(center + 1.5 * along - 0.9 * side, center + 1.9 * along - 0.5 * side));
                        AddToBlock(block, CreateLine(center + along - side, center + 1.5 * along - 0.9 * side));
                        AddToBlock(block, CreateLine(center + 0.5 * along - 0.9 * side, center + along - side));
                        AddToBlock(block, CreateLine(center + 0.1 * along - 0.5 * side, center + 0.5 * along - 0.9 * side));
                        AddToBlock(block, CreateLine(center, center + 0.1 * along - 0.5 * side));
                        AddRestraintBlockReference(blockAxis);
                    }
                }
                return;
            }

            MetaPipingEntities.MultiRestraint multiRestraint = restraint as MetaPipingEntities.MultiRestraint;
            // A multi-restraint with all six stiffnesses non-zero fixes every direction, so it is
            // drawn with the anchor symbol instead of per-axis symbols.
            bool isRigidMultiRestraint = multiRestraint != null
                && multiRestraint.Kx != 0 && multiRestraint.Ky != 0 && multiRestraint.Kz != 0
                && multiRestraint.Krx != 0 && multiRestraint.Kry != 0 && multiRestraint.Krz != 0;

            if (restraint is MetaPipingEntities.Anchor || isRigidMultiRestraint)
            {
                Media3D.Vector3D normalAxis;
                // The default normal is the horizontal axis that is not the up axis: Y when Z is
                // up, Z otherwise. It is kept only when the element runs almost along the up axis,
                // within 0.001 on both other components, where the cross product would vanish.
                // With Z up and an element along (1,0,0), the cross product gives (0,−1,0).
                if (axisAlignmentVector == Vector3D.AxisZ)
                {
                    normalAxis = new Media3D.Vector3D(0, 1, 0);
                    if (Math.Abs(elementDirection.X) > 0.001 || Math.Abs(elementDirection.Y) > 0.001)
                        normalAxis = Media3D.Vector3D.CrossProduct(elementDirection, referenceAxis);
                }
                else
                {
                    normalAxis = new Media3D.Vector3D(0, 0, 1);
                    if (Math.Abs(elementDirection.X) > 0.001 || Math.Abs(elementDirection.Z) > 0.001)
                        normalAxis = Media3D.Vector3D.CrossProduct(elementDirection, referenceAxis);
                }
                normalAxis.Normalize();

                MetaPipingEntities.AnchorPlate anchorPlate = restraint as MetaPipingEntities.AnchorPlate;
                if (anchorPlate != null)
                {
                    System.Drawing.Color plateColor = System.Drawing.Color.Orange;
                    System.Drawing.Color groutColor = System.Drawing.Color.Gray;
                    System.Drawing.Color concreteColor = System.Drawing.Color.Silver;
                    // The dashed line type is registered once per main scene. Its pattern is 0.025
                    // drawn and 0.025 gap, repeated.
                    if (!((System.Collections.ObjectModel.KeyedCollection<string, LineType>)m_MainScene.LineTypes).Contains(TokenizerProcessDescriptor.HiddenString(188)))
                        m_MainScene.LineTypes.Add(TokenizerProcessDescriptor.HiddenString(188), new float[] { 0.025f, -0.025f, 0.025f, -0.025f });

                    Media3D.Vector3D plateXAxis = localX;
                    normalAxis = localY;

                    if (drawStyle == DrawStyle.ColoredMesh)
                    {
                        // The block name is the block count before adding, so blocks added one
                        // after another are named "0", "1" and so on.
                        blockName = m_MainScene.Blocks.Count.ToString();
                        Block block = new Block(blockName, 0, 0, 0);
                        ((EyeshotKeyedCollection<Block>)m_MainScene.Blocks).Add(block);

                        Media3D.Point3D coordinates = restraint.Node.Coor;
                        // Align3D maps the origin to the node, unit X to the node + plateXAxis and
                        // unit Y to the node + normalAxis. Every plate part below is therefore
                        // modelled in plate-local coordinates, with the plate's top face at z = 0.
                        Transformation transformation = new Align3D(
                            new Point3D(0, 0, 0), new Point3D(coordinates.X, coordinates.Y, coordinates.Z),
                            new Point3D(1, 0, 0), new Point3D(coordinates.X + plateXAxis.X, coordinates.Y + plateXAxis.Y, coordinates.Z + plateXAxis.Z),
                            new Point3D(0, 1, 0), new Point3D(coordinates.X + normalAxis.X, coordinates.Y + normalAxis.Y, coordinates.Z + normalAxis.Z));
                        // When the restraint is on an element's second node and uses a local
                        // coordinate system, the plate-local Z is mirrored. The plate then extends
                        // on the side opposite to the one used at Node1.
                        Transformation flip = restraint.Node != attachedElement.Node1 && restraint.LCS == MetaPipingEntities.CoordinateSystem.Local
                            ? new Scaling(1, 1, -1)
                            : new Scaling(1, 1, 1);
                        transformation *= flip;

                        // Absolute values are taken so that negative dimensions still give a box
                        // of positive size.
                        double plateHeight = Math.Abs(anchorPlate.hp);
                        double plateWidth = Math.Abs(anchorPlate.bp);
                        double plateThickness = Math.Abs(anchorPlate.tp);

                        Mesh plate = Mesh.CreateBox(plateWidth, plateHeight, plateThickness, Mesh.natureType.Smooth);
                        // The box is centred on the plate-local origin and shifted by the
                        // attachment centre of gravity. It occupies z from −thickness to 0.
                        plate.Translate(-plateWidth / 2 - anchorPlate.AttachCG.X, -plateHeight / 2 - anchorPlate.AttachCG.Y, -plateThickness);
                        plate.TransformBy(transformation);
                        plate.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(Transparency != 255 ? 172 : 152), textureMappingType.Cubic, 1, 1);
                        block.Entities.Add(plate, layer, plateColor);

                        foreach (System.Windows.Point boltPosition in anchorPlate.Positions)
                        {
                            // Each bolt is a six-sided cylinder 0.01 taller than the plate, placed
                            // at its bolt position relative to AttachCG. Starting at −thickness,
                            // it stands 0.01 above the plate's top face.
                            Mesh bolt = Mesh.CreateCylinder(anchorPlate.Dh / 2, plateThickness + 0.01, 6, Mesh.natureType.Smooth);
                            bolt.Translate(boltPosition.X - anchorPlate.AttachCG.X, boltPosition.Y - anchorPlate.AttachCG.Y, -plateThickness);
                            bolt.TransformBy(transformation);
                            bolt.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(Transparency != 255 ? 172 : 152), textureMappingType.Cubic, 1, 1);
                            block.Entities.Add(bolt, layer, plateColor);
                        }

                        // Grout is optional. When present, it is a box of the same footprint
                        // directly under the plate, from −thickness − tgrout to −thickness.
                        if (anchorPlate.tgrout > 0)
                        {
                            Mesh grout = Mesh.CreateBox(plateWidth, plateHeight, anchorPlate.tgrout, Mesh.natureType.Smooth);
                            grout.Translate(-plateWidth / 2 - anchorPlate.AttachCG.X, -plateHeight / 2 - anchorPlate.AttachCG.Y, -plateThickness - anchorPlate.tgrout);
                            grout.TransformBy(transformation);
                            block.Entities.Add(grout, layer, groutColor);
                        }

                        if (showConcrete && anchorPlate.Concrete != null && anchorPlate.Concrete.Thickness > 0)
                        {
                            // An infinite padding means the concrete continues beyond what is
                            // drawn. The box gets no extra width on that side, and a cut edge is
                            // drawn there instead. For example, with bp = 0.4, p1l = 0.1 and p1r
                            // infinite, the box is 0.5 wide and its right side is marked as cut.
                            double leftPadding = anchorPlate.p1l == double.PositiveInfinity ? 0 : anchorPlate.p1l;
                            double rightPadding = anchorPlate.p1r == double.PositiveInfinity ? 0 : anchorPlate.p1r;
                            double topPadding = anchorPlate.p2t == double.PositiveInfinity ? 0 : anchorPlate.p2t;
                            double bottomPadding = anchorPlate.p2b == double.PositiveInfinity ? 0 : anchorPlate.p2b;
                            double concreteThickness = anchorPlate.Concrete.Thickness;

                            Mesh concrete = Mesh.CreateBox(plateWidth + leftPadding + rightPadding, plateHeight + topPadding + bottomPadding, concreteThickness, Mesh.natureType.Smooth);
                            // The concrete sits directly below the grout, or below the plate when
                            // tgrout is 0. Its left and bottom paddings move its corner away from
                            // the plate-centred origin.
                            concrete.Translate(-plateWidth / 2 - leftPadding - anchorPlate.AttachCG.X, -plateHeight / 2 - bottomPadding - anchorPlate.AttachCG.Y, -plateThickness - anchorPlate.tgrout - concreteThickness);
                            concrete.TransformBy(transformation);
                            concrete.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(Transparency != 255 ? 168 : 144), textureMappingType.Cubic, 1, 1);
                            block.Entities.Add(concrete, layer, concreteColor);

                            // These are the concrete footprint's edges in plate-local coordinates.
                            // upperLevel and lowerLevel are its top and bottom faces, and they
                            // bound the cut-edge lines and outlines below.
                            double left = -anchorPlate.bp / 2 - leftPadding - anchorPlate.AttachCG.X;
                            double right = anchorPlate.bp / 2 + rightPadding - anchorPlate.AttachCG.X;
                            double top = anchorPlate.hp / 2 + topPadding - anchorPlate.AttachCG.Y;
                            double bottom = -anchorPlate.hp / 2 - bottomPadding - anchorPlate.AttachCG.Y;
                            double upperLevel = -plateThickness - anchorPlate.tgrout;
                            double lowerLevel = upperLevel - concreteThickness;

                            if (anchorPlate.p1l == double.PositiveInfinity)
                                AddCutEdge(left, top, left, bottom);
                            if (anchorPlate.p1r == double.PositiveInfinity)
                                AddCutEdge(right, top, right, bottom);
                            if (anchorPlate.p2t == double.PositiveInfinity)
                                AddCutEdge(left, top, right, top);
                            if (anchorPlate.p2b == double.PositiveInfinity)
                                AddCutEdge(left, bottom, right, bottom);

                            // Each top edge of the concrete is outlined with a thick line. The
                            // v1l, v1r, v2t and v2b flags choose dashed lines for the
                            // corresponding sides.
                            AddOutline(left, top, left, bottom, anchorPlate.v1l);
                            AddOutline(right, top, right, bottom, anchorPlate.v1r);
                            AddOutline(left, top, right, top, anchorPlate.v2t);
                            AddOutline(left, bottom, right, bottom, anchorPlate.v2b);

                            // A cut edge is marked with two diagonals across the side face, from
                            // top-start to bottom-end and from bottom-start to top-end, so that
                            // face shows an X.
                            void AddCutEdge(double startX, double startY, double endX, double endY)
                            {
                                Line downward = new Line(startX, startY, upperLevel, endX, endY, lowerLevel);
                                downward.LineTypeMethod = colorMethodType.byEntity;
                                downward.TransformBy(transformation);
                                block.Entities.Add(downward, layer, System.Drawing.Color.Black);

                                Line upward = new Line(startX, startY, lowerLevel, endX, endY, upperLevel);
                                upward.LineTypeMethod = colorMethodType.byEntity;
                                upward.TransformBy(transformation);
                                block.Entities.Add(upward, layer, System.Drawing.Color.Black);
                            }

                            void AddOutline(double startX, double startY, double endX, double endY, bool dashed)
                            {
                                // The outline lies on the concrete's top face. It is given an
                                // entity-level line type and weight, and black as its color.
                                Line edge = new Line(startX, startY, upperLevel, endX, endY, upperLevel);
                                if (dashed)
                                {
                                    edge.LineTypeName = TokenizerProcessDescriptor.HiddenString(188);
                                    edge.LineTypeMethod = colorMethodType.byEntity;
                                }
                                edge.LineWeight = 5f;
                                edge.LineTypeMethod = colorMethodType.byEntity;
                                edge.LineWeightMethod = colorMethodType.byEntity;
                                edge.TransformBy(transformation);
                                block.Entities.Add(edge, layer, System.Drawing.Color.Black);
                            }
                        }

                        if (anchorPlate.Stiffener != null)
                        {
                            MetaPipingEntities.Beam stiffenedBeam = attachedElement as MetaPipingEntities.Beam;
                            if (stiffenedBeam != null)
                            {
                                // Stiffener shapes are first built local to the beam and then
                                // converted to extrudable shapes, using the web, flange and
                                // common-plate bottom heights.
                                List<MetaPipingEntities.Shape> stiffenerShapes = StiffenerHelper.TransformStiffenerShapesToExtrudableOnes(
                                    StiffenerHelper.CreateStiffenerShapesLocalToBeam(anchorPlate, stiffenedBeam, true, false),
                                    anchorPlate.Stiffener.WebBottomHeight,
                                    anchorPlate.Stiffener.FlangeBottomHeight,
                                    anchorPlate.Stiffener.GetCommonPlatesBottomHeight(),
                                    0,
                                    0);
                                if (stiffenerShapes.Count > 0)
                                {
                                    Media3D.Vector3D beamXAxis;
                                    Media3D.Vector3D beamYAxis;
                                    // Stiffeners are placed in the beam's own frame, not the
                                    // plate's. The plane through the node spanned by the beam's X
                                    // and Y axes is the target for the alignment below.
                                    GetGlobalAxis(stiffenedBeam, axisAlignmentVector, globalAxisRef, out beamXAxis, out beamYAxis, false);

                                    Plane stiffenerPlane = new Plane(
                                        new Point3D(coordinates.X, coordinates.Y, coordinates.Z),
                                        new Point3D(coordinates.X + beamXAxis.X, coordinates.Y + beamXAxis.Y, coordinates.Z + beamXAxis.Z),
                                        new Point3D(coordinates.X + beamYAxis.X, coordinates.Y + beamYAxis.Y, coordinates.Z + beamYAxis.Z));
                                    Transformation toStiffenerPlane = new Align3D(new Plane(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0)), stiffenerPlane);

                                    foreach (MetaPipingEntities.Shape stiffenerShape in stiffenerShapes)
                                    {
                                        Media3D.Vector3D extrusion = stiffenerShape.CalculateNormal();
                                        double shapeThickness = stiffenerShape.Thickness;
                                        // A shape whose normal has zero length cannot be extruded,
                                        // so it is skipped. A non-positive thickness is skipped
                                        // the same way.
                                        if (!(extrusion.LengthSquared > 0))
                                            continue;

                                        double extrusionThickness;
                                        // The shape name picks the extrusion thickness: web
                                        // thickness, the shape's own thickness, or flange
                                        // thickness otherwise.
                                        if (stiffenerShape.Name.Contains(TokenizerProcessDescriptor.HiddenString(192)))
                                            extrusionThickness = anchorPlate.Stiffener.WebThickness;
                                        else if (stiffenerShape.Name.Contains(TokenizerProcessDescriptor.HiddenString(196)))
                                            extrusionThickness = shapeThickness;
                                        else
                                            extrusionThickness = anchorPlate.Stiffener.FlangeThickness;

                                        if (!(extrusionThickness > 0))
                                            continue;

                                        extrusion *= extrusionThickness;
                                        // For shapes matching the second name, the shape is moved
                                        // back by half its thickness along its normal. The
                                        // extrusion of that thickness is then centred on the
                                        // shape's original plane.
                                        if (stiffenerShape.Name.Contains(TokenizerProcessDescriptor.HiddenString(196)))
                                            stiffenerShape.NormalTranslate(-shapeThickness / 2);

                                        Mesh stiffenerMesh = MeshGenerator.ExtrudeShape(stiffenerShape, extrusion, true, true);
                                        // At an element's second node, the stiffener is mirrored
                                        // in Z before alignment, like the plate's own flip.
                                        if (restraint.Node == attachedElement.Node2)
                                            stiffenerMesh.Scale(1, 1, -1);
                                        stiffenerMesh.TransformBy(toStiffenerPlane);
                                        stiffenerMesh.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(Transparency != 255 ? 172 : 152), textureMappingType.Cubic, 1, 1);
                                        block.Entities.Add(stiffenerMesh, layer, plateColor);
                                    }
                                }
                            }
                        }

                        // One block reference stands for the whole plate assembly and maps back to
                        // the restraint. It is added without a layer or color argument, since each
                        // entity in the block already carries its own.
                        BlockReference plateReference = new BlockReference(blockName);
                        plateReference.EntityData = restraint;
                        MetaPipingEntities.ModelHelper.AddObjectsToEntityMap(restraint, plateReference);
                        ((EyeshotCollection<Entity>)m_MainScene.Entities).Add(plateReference);
                    }
                    else if (drawStyle == DrawStyle.ColoredLine)
                    {
                        blockName = m_MainScene.Blocks.Count.ToString();
                        Block block = new Block(blockName, 0, 0, 0);
                        ((EyeshotKeyedCollection<Block>)m_MainScene.Blocks).Add(block);
                        // In line style, an anchor plate is shown only as the cross drawn in its
                        // local Y plane, in plate orange.
                        AddCrossLines(block, normalAxis);

                        BlockReference plateReference = new BlockReference(blockName);
                        plateReference.EntityData = restraint;
                        MetaPipingEntities.ModelHelper.AddObjectsToEntityMap(restraint, plateReference);
                        m_MainScene.Entities.Add(plateReference, layer, plateColor);
                    }
                    return;
                }

                restraint.DefaultColor = System.Drawing.Color.LightGreen;
                if (layerName != "")
                    ApplyTransparency();
                // Anchors are drawn 20% larger than the base size.
                size *= 1.2;

                if (drawStyle == DrawStyle.ColoredMesh)
                {
                    bool isCylinder = false;
                    Mesh anchorMesh;
                    MetaPipingEntities.Anchor anchor = restraint as MetaPipingEntities.Anchor;
                    // A plain box marks a rigid multi-restraint or an anchor whose six stiffnesses
                    // all equal the model's default anchor values. Any other anchor stiffness is
                    // shown as a round disc instead.
                    if (anchor == null
                        || (anchor.Kx == MetaPipingEntities.Model.ANCH_TSTIFF
                            && anchor.Ky == MetaPipingEntities.Model.ANCH_TSTIFF
                            && anchor.Kz == MetaPipingEntities.Model.ANCH_TSTIFF
                            && anchor.Krx == MetaPipingEntities.Model.ANCH_RSTIFF
                            && anchor.Kry == MetaPipingEntities.Model.ANCH_RSTIFF
                            && anchor.Krz == MetaPipingEntities.Model.ANCH_RSTIFF))
                    {
                        anchorMesh = Mesh.CreateBox(size / 6, size, size, Mesh.natureType.RichSmooth);
                    }
                    else
                    {
                        // The disc has radius size/2 and is size/6 thick along X. After the shift
                        // it fills the same 0..size/6 × 0..size × 0..size region as the box.
                        anchorMesh = Mesh.CreateCylinder(size / 2, new Point3D(0, 0, 0), new Point3D(size / 6, 0, 0), 16, Mesh.natureType.RichSmooth);
                        anchorMesh.Translate(0, size / 2, size / 2);
                        isCylinder = true;
                    }

                    // At Node1, the symbol is shifted one thickness (size/6) along its own X,
                    // which puts it on the other side of the node than at Node2. For size 0.36
                    // this is 0.06.
                    double xOffset = restraint.Node == attachedElement.Node1 ? size / 6 : 0;
                    MetaPipingEntities.Beam anchorBeam = attachedElement as MetaPipingEntities.Beam;
                    Media3D.Point3D nodeCoordinates = restraint.Node.Coor;
                    Point3D nodePoint = new Point3D(nodeCoordinates.X, nodeCoordinates.Y, nodeCoordinates.Z);
                    Point3D sourceOrigin;
                    Point3D sourceXPoint;
                    Point3D sourceYPoint;
                    Point3D targetXPoint;
                    Point3D targetYPoint;
                    if (anchorBeam != null)
                    {
                        // On beams, the beam's end offsets are taken into account. At Node1,
                        // Offset1 is added to the shift. At Node2, −Offset2 replaces it, so the
                        // size/6 shift is dropped there.
                        xOffset = restraint.Node == attachedElement.Node1 ? xOffset + anchorBeam.Offset1 : -anchorBeam.Offset2;
                        sourceOrigin = new Point3D(xOffset, size / 2, size / 2);
                        sourceXPoint = new Point3D(size / 6 + xOffset, size / 2, size / 2);
                        sourceYPoint = new Point3D(size / 6 + xOffset, size, size / 2);
                        // On a beam, the symbol's X follows the local Z axis and its Y follows the
                        // local Y axis, rather than the element direction and the computed normal
                        // used for other elements.
                        targetXPoint = new Point3D(nodeCoordinates.X + localZ.X, nodeCoordinates.Y + localZ.Y, nodeCoordinates.Z + localZ.Z);
                        targetYPoint = new Point3D(nodeCoordinates.X + localY.X, nodeCoordinates.Y + localY.Y, nodeCoordinates.Z + localY.Z);
                    }
                    else
                    {
                        if (isCylinder)
                        {
                            sourceOrigin = new Point3D(xOffset, size / 2, size / 2);
                            sourceXPoint = new Point3D(size / 6 + xOffset, size / 2, size / 2);
                            sourceYPoint = new Point3D(size / 6 + xOffset, size, size / 2);
                        }
                        else
                        {
                            // A non-beam box takes its alignment source points from the box's
                            // first three vertices, shifted by the same offsets used for the
                            // cylinder.
                            sourceOrigin = new Point3D(anchorMesh.Vertices[0].X + xOffset, anchorMesh.Vertices[0].Y + size / 2, anchorMesh.Vertices[0].Z + size / 2);
                            sourceXPoint = new Point3D(anchorMesh.Vertices[1].X + xOffset, anchorMesh.Vertices[1].Y + size / 2, anchorMesh.Vertices[1].Z + size / 2);
                            sourceYPoint = new Point3D(anchorMesh.Vertices[2].X + xOffset, anchorMesh.Vertices[2].Y + size / 2, anchorMesh.Vertices[2].Z + size / 2);
                        }
                        targetXPoint = new Point3D(nodeCoordinates.X + elementDirection.X, nodeCoordinates.Y + elementDirection.Y, nodeCoordinates.Z + elementDirection.Z);
                        targetYPoint = new Point3D(nodeCoordinates.X + normalAxis.X, nodeCoordinates.Y + normalAxis.Y, nodeCoordinates.Z + normalAxis.Z);
                    }

                    // The mesh is moved so its source origin lands on the node, its X point on the
                    // target X and its Y point on the target Y.
                    anchorMesh.TransformBy(new Align3D(sourceOrigin, nodePoint, sourceXPoint, targetXPoint, sourceYPoint, targetYPoint));
                    AddMesh(anchorMesh);
                }
                else if (drawStyle == DrawStyle.ColoredLine)
                {
                    blockName = m_MainScene.Blocks.Count.ToString();
                    Block block = new Block(blockName, 0, 0, 0);
                    ((EyeshotKeyedCollection<Block>)m_MainScene.Blocks).Add(block);
                    // In line style, anchors get the same cross as anchor plates, but their block
                    // reference uses the anchor's own DefaultColor, which may carry transparency.
                    AddCrossLines(block, normalAxis);

                    BlockReference anchorReference = new BlockReference(blockName);
                    anchorReference.EntityData = restraint;
                    MetaPipingEntities.ModelHelper.AddObjectsToEntityMap(restraint, anchorReference);
                    m_MainScene.Entities.Add(anchorReference, layer, restraint.DefaultColor);
                }
                return;
            }

            if (multiRestraint == null)
                return;

            // A multi-restraint with all three translational stiffnesses non-zero, but not all
            // rotational ones, is drawn as a disc along the element direction. Its size is 1.6×
            // the base size. In line style nothing is added for this case.
            if (multiRestraint.Kx != 0 && multiRestraint.Ky != 0 && multiRestraint.Kz != 0)
            {
                restraint.DefaultColor = System.Drawing.Color.Orchid;
                if (layerName != "")
                    ApplyTransparency();
                size *= 1.6;
                if (drawStyle == DrawStyle.ColoredMesh)
                {
                    Media3D.Point3D cylinderStart = restraint.Node.Coor;
                    Media3D.Point3D cylinderEnd = cylinderStart + elementDirection * (size / 6);
                    // The disc has radius size/2, runs from the node along the element for size/6,
                    // and has 12 segments.
                    Mesh decorator = Mesh.CreateCylinder(size / 2, new Point3D(cylinderStart.X, cylinderStart.Y, cylinderStart.Z), new Point3D(cylinderEnd.X, cylinderEnd.Y, cylinderEnd.Z), 12, Mesh.natureType.RichSmooth);
                    AddMesh(decorator);
                }
                return;
            }

            restraint.DefaultColor = System.Drawing.Color.Aquamarine;
            if (layerName != "")
                ApplyTransparency();

            // Index i pairs each stiffness with its local axis: 0–2 are translations along X, Y
            // and Z, and 3–5 are rotations about the same axes.
            Media3D.Vector3D[] restraintAxes = { localX, localY, localZ, localX, localY, localZ };
            double[] stiffnesses = { multiRestraint.Kx, multiRestraint.Ky, multiRestraint.Kz, multiRestraint.Krx, multiRestraint.Kry, multiRestraint.Krz };

            if (drawStyle == DrawStyle.ColoredMesh)
            {
                Mesh decorator = null;
                // Each non-zero stiffness adds one symbol, and the mesh parts are merged into a
                // single mesh. For example, Kx and Krz non-zero give one translation symbol along
                // localX merged with one rotation symbol about localZ.
                for (int i = 0; i < 6; i++)
                {
                    if (stiffnesses[i] == 0)
                        continue;
                    Media3D.Vector3D restraintAxis = restraintAxes[i];
                    Media3D.Vector3D offset = GetSideOffset(restraintAxis, elementDirection, pipeDiameter / restraintSizeFactor);
                    Mesh part = i < 3
                        ? CreateTranslationRestraintMesh(m_MainScene, restraint, restraint.Node.Coor, restraintAxis, offset, size)
                        : CreateRotationRestraintMesh(m_MainScene, restraint, restraint.Node.Coor, restraintAxis, offset, size);
                    if (decorator == null)
                        decorator = part;
                    else
                        decorator.MergeWith(part, true, true);
                }
                // When all six stiffnesses are zero, no part was created and nothing is added.
                if (decorator == null)
                    return;
                AddMesh(decorator);
            }
            else if (drawStyle == DrawStyle.ColoredLine)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (stiffnesses[i] == 0)
                        continue;
                    Media3D.Vector3D restraintAxis = restraintAxes[i];
                    // The 1e-09 tolerance only replaces the perpendicular when the axis is almost
                    // exactly parallel to the reference axis, much tighter than the 0.1 used for
                    // axial restraints.
                    Media3D.Vector3D perpendicular = GetPerpendicular(restraintAxis, 1e-09);
                    // Each axis gets its own block and its own RestraintBlock reference, so line
                    // style adds up to six separate entities for one restraint.
                    Block block = AddRestraintBlock();
                    GetSideOffset(restraintAxis, perpendicular, pipeDiameter);
                    if (i < 3)
                        AddTranslationRestraintLines(block, restraint, restraintAxis, perpendicular, size);
                    else
                        AddRotationRestraintLines(block, restraint, restraintAxis, perpendicular, size);
                    AddRestraintBlockReference(new Vector3D(restraintAxis.X, restraintAxis.Y, restraintAxis.Z));
                }
            }
            return;

            // Only the alpha of the current DefaultColor is replaced by Transparency; the red,
            // green and blue values are kept. It must run after the branch sets its color, or the
            // branch would overwrite the alpha.
            void ApplyTransparency()
            {
                System.Drawing.Color currentColor = restraint.DefaultColor;
                restraint.DefaultColor = System.Drawing.Color.FromArgb(Transparency, currentColor.R, currentColor.G, currentColor.B);
            }

            // This creates the next numbered block, with the negated node coordinates passed as
            // its base values, and records its name in blockName. The reference added afterwards
            // reads that name.
            Block AddRestraintBlock()
            {
                blockName = m_MainScene.Blocks.Count.ToString();
                Media3D.Point3D nodeCoor = restraint.Node.Coor;
                Block newBlock = new Block(blockName, -nodeCoor.X, -nodeCoor.Y, -nodeCoor.Z);
                ((EyeshotKeyedCollection<Block>)m_MainScene.Blocks).Add(newBlock);
                return newBlock;
            }

            // The cross product of the reference axis and the given axis is perpendicular to both.
            // When it is shorter than the tolerance, meaning the axis is nearly parallel to the
            // reference, world X is used instead. With Z up and an axis along Z, the result is
            // (1,0,0).
            Media3D.Vector3D GetPerpendicular(Media3D.Vector3D fromAxis, double tolerance)
            {
                Media3D.Vector3D perpendicularAxis = Media3D.Vector3D.CrossProduct(referenceAxis, fromAxis);
                if (perpendicularAxis.Length < tolerance)
                    perpendicularAxis = new Media3D.Vector3D(1, 0, 0);
                perpendicularAxis.Normalize();
                return perpendicularAxis;
            }

            // RestraintBlock is given the block name, the restraint, the symbol axis and the
            // alignment vector. Like the meshes, it is linked to the restraint through EntityData
            // and the entity map, and then added with the current layer and DefaultColor.
            void AddRestraintBlockReference(Vector3D referenceBlockAxis)
            {
                RestraintBlock restraintBlock = new RestraintBlock(blockName, restraint, referenceBlockAxis, axisAlignmentVector);
                restraintBlock.EntityData = restraint;
                MetaPipingEntities.ModelHelper.AddObjectsToEntityMap(restraint, restraintBlock);
                m_MainScene.Entities.Add(restraintBlock, layer, restraint.DefaultColor);
            }

            // Every mesh goes through here, so each one is linked back to its restraint for lookup
            // and drawn with the color set by its branch.
            void AddMesh(Mesh restraintMesh)
            {
                restraintMesh.EntityData = restraint;
                MetaPipingEntities.ModelHelper.AddObjectsToEntityMap(restraint, restraintMesh);
                m_MainScene.Entities.Add(restraintMesh, layer, restraint.DefaultColor);
            }

            void AddToBlock(Block targetBlock, Entity entity)
            {
                ((EyeshotCollection<Entity>)targetBlock.Entities).Add(entity);
            }

            Line CreateLine(Media3D.Vector3D start, Media3D.Vector3D end)
            {
                return new Line(start.X, start.Y, start.Z, end.X, end.Y, end.Z);
            }

            // All cone and rod pieces use 12 segments. Equal start and end radii give a cylinder.
            Mesh CreateConeMesh(double startRadius, double endRadius, Media3D.Point3D start, Media3D.Point3D end)
            {
                return Mesh.CreateCone(startRadius, endRadius, new Point3D(start.X, start.Y, start.Z), new Point3D(end.X, end.Y, end.Z), 12, Mesh.natureType.RichSmooth);
            }

            // The cross spans size in both directions: one diagonal per line, in the plane of the
            // normal and its cross product with the element direction, centred on the node. Unlike
            // the restraint-block helpers, these lines use absolute node coordinates, and the
            // blocks they go into have a zero base.
            void AddCrossLines(Block targetBlock, Media3D.Vector3D normal)
            {
                Media3D.Vector3D crossAxis = Media3D.Vector3D.CrossProduct(normal, elementDirection);
                crossAxis.Normalize();
                Media3D.Vector3D normalHalf = normal * size / 2;
                Media3D.Vector3D crossHalf = crossAxis * size / 2;
                Media3D.Vector3D nodeVector = (Media3D.Vector3D)restraint.Node.Coor;
                AddToBlock(targetBlock, CreateLine(nodeVector + normalHalf + crossHalf, nodeVector - normalHalf - crossHalf));
                AddToBlock(targetBlock, CreateLine(nodeVector - normalHalf + crossHalf, nodeVector + normalHalf - crossHalf));
            }
        }
    }
}
