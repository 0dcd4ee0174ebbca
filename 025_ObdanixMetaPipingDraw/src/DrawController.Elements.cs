/*
 * Turns one element of the piping model into Eyeshot entities in m_MainScene. The element's
 * runtime type name picks the shape, and the controller's drawStyle picks between a shaded mesh
 * and a line symbol. DrawElement first drops degenerate or filtered elements and works out the
 * fill colour, line colour, alpha and scene layer. Each type branch then builds merged meshes, a
 * block of lines written relative to node1 and placed through a block reference, or a single line
 * or polyline. Each entity added to the scene gets the element, or for beam plates and welds the
 * joint, as EntityData and is registered through ModelHelper.AddObjectsToEntityMap, so a picked
 * entity can be traced back to the model object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Block = devDept.Eyeshot.Block;
using Color = System.Drawing.Color;
using Layer = Obdanix.MetaPiping.Core.Layer;
using Line = devDept.Eyeshot.Entities.Line;
using MediaPoint3D = System.Windows.Media.Media3D.Point3D;
using MediaVector3D = System.Windows.Media.Media3D.Vector3D;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Model = Obdanix.MetaPiping.Core.Model;
using Plane = devDept.Geometry.Plane;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        #region Decorator
        /// <summary>
        /// Builds the viewport geometry for one element and adds it to m_MainScene. There are two
        /// output forms: a shaded mesh for DrawStyle.ColoredMesh and a line symbol for
        /// DrawStyle.ColoredLine. Each element type handled below returns from its own branch. Only
        /// types matching none of them reach the generic line or thin cylinder at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawElement(Model refModel, Element elem, Vector3D upwards, Vector3D direction, string layerName)
        {
            // minLength is the length below which nothing is drawn, and the fallback mesh check at
            // the end reuses it. An element whose DL vector is 0.0001 or shorter returns here
            // silently, before any colour, layer or scene work is done.
            float minLength = 0.0001f;
            MediaVector3D elemDL = elem.DL;
            // DL is the element's vector from node1 to node2 as the model reports it. This test
            // uses only its length, so the direction of a very short element does not matter.
            if (elemDL.Length <= minLength)
                return;

            // An element whose two ends are the same node draws nothing, even when its DL vector
            // is not zero.
            if (elem.Node1 == elem.Node2)
                return;

            // A Piping element without a Section returns before the layer check below. Such an
            // element keeps its Layer even when that layer is not in the model.
            Piping piping = elem as Piping;
            if (piping != null && piping.Section == null)
                return;

            // typeName is the full runtime type name, namespace included, and it selects the
            // branch below. A subclass of a listed type has its own name, so it matches no branch
            // and gets the generic line or thin cylinder at the end.
            string typeName = elem.GetType().ToString();
            // defaultDiameter is used only by the fallback cylinder. It is a float literal widened
            // to double, so it is about 0.001 and gives a radius of about 0.0005.
            double defaultDiameter = 0.001f;

            // colorKey selects the fill colour. Elements of the type compared with
            // HiddenString(68) borrow the fill colour registered for HiddenString(4). The line
            // colour lookup further down still uses the unmapped type name.
            string colorKey = elem.GetType().ToString();
            if (colorKey == TokenizerProcessDescriptor.HiddenString(68))
                colorKey = TokenizerProcessDescriptor.HiddenString(4);

            Color color;
            // A type with no entry in modelObjectColors starts as Silver, and ModifyElementColor
            // can then still change it.
            if (!modelObjectColors.TryGetValue(colorKey, out color))
                color = Color.Silver;
            // ModifyElementColor runs before any alpha is applied. Its alpha survives only while
            // layerName is empty and the superposition override below does not apply.
            ModifyElementColor(elem, layerName, ref color);

            // alpha starts at the controller-wide Transparency. Color.FromArgb accepts only 0 to
            // 255, so any other value throws at the first recolouring below.
            int alpha = Transparency;
            // The superposition mode can change the colour or skip the element.
            // Out_Transp_In_Solid forces alpha 100 on elements in superposedElements. Out_Only
            // drops elements in innerElements, and In_Only drops elements in superposedElements.
            // Any other mode draws every element unchanged.
            if (checkSuperposition == SuperpositionMode.Out_Transp_In_Solid)
            {
                if (superposedElements.Contains(elem))
                {
                    // This recolouring happens whatever layerName is. With a named layerName, the
                    // alpha step further down applies the same 100 again, so the result is the
                    // same.
                    alpha = 100;
                    color = Color.FromArgb(alpha, color.R, color.G, color.B);
                }
            }
            else if (checkSuperposition == SuperpositionMode.Out_Only)
            {
                // A dropped element returns before the Layer check. An element outside
                // refModel.Layers therefore keeps its Layer when it is filtered out.
                if (innerElements.Contains(elem))
                    return;
            }
            else if (checkSuperposition == SuperpositionMode.In_Only)
            {
                if (superposedElements.Contains(elem))
                    return;
            }

            // Only a non-empty layerName applies alpha to the fill colour. With an empty layerName
            // the colour keeps the alpha it had from the table or from ModifyElementColor, except
            // for the superposed case above.
            if (layerName != "")
                color = Color.FromArgb(alpha, color.R, color.G, color.B);

            Color lineColor;
            // The line colour is looked up by the raw type name and defaults to Black. It gets the
            // same alpha under the same non-empty layerName rule as the fill colour.
            if (!modelObjectLineColors.TryGetValue(elem.GetType().ToString(), out lineColor))
                lineColor = Color.Black;
            if (layerName != "")
                lineColor = Color.FromArgb(alpha, lineColor.R, lineColor.G, lineColor.B);

            // The first layer of the model is the fallback for elements whose layer is unknown, so
            // the model is expected to hold at least one layer when any element is drawn.
            Layer defaultLayer = refModel.Layers[0];
            // This changes the model, not just the drawing. An element whose Layer is not in
            // refModel.Layers is reassigned to the first layer, and the change stays after
            // drawing.
            if (!refModel.Layers.Contains(elem.Layer))
                elem.Layer = defaultLayer;

            // A non-empty layerName replaces the element's own layer name as the scene layer for
            // every entity added below.
            string layer = layerName == "" ? elem.Layer.Name : layerName;

            // Node coordinates come as WPF Media3D points and are copied into Eyeshot points for
            // the mesh calls. The raw coor1 and coor2 stay in use for the block-relative line
            // arithmetic.
            MediaPoint3D coor1 = elem.Node1.Coor;
            MediaPoint3D coor2 = elem.Node2.Coor;
            Point3D start = new Point3D(coor1.X, coor1.Y, coor1.Z);
            Point3D end = new Point3D(coor2.X, coor2.Y, coor2.Z);

            // This branch handles valves. When PB is set, the valve is drawn as a double cone with
            // an optional stem. Otherwise valve.Type chooses the shape. Both paths return, so a
            // valve never reaches the generic drawing, and a ValveType not listed below draws
            // nothing.
            if (typeName == TokenizerProcessDescriptor.HiddenString(16))
            {
                Valve valve = (Valve)elem;

                if (valve.PB != null)
                {
                    // middle is the midpoint of the two nodes. The two cones meet there, and the
                    // stem starts there.
                    Point3D middle = new Point3D((coor1.X + coor2.X) / 2, (coor1.Y + coor2.Y) / 2, (coor1.Z + coor2.Z) / 2);
                    switch (drawStyle)
                    {
                        case DrawStyle.ColoredMesh:
                            {
                                // The first cone narrows from radius Diameter / 2 at node1 to 0 at
                                // middle, and the second widens back to Diameter / 2 at node2,
                                // giving a bow-tie body with 32 slices. Merging the second into
                                // the first means one mesh carries the whole valve.
                                Mesh meshValve = Mesh.CreateCone(valve.Diameter / 2, 0, start, middle, 32, Mesh.natureType.ColorSmooth);
                                Mesh meshValve2 = Mesh.CreateCone(0, valve.Diameter / 2, middle, end, 32, Mesh.natureType.ColorSmooth);
                                meshValve.MergeWith(meshValve2, true, true);

                                // PC adds a stem along BL from the middle, with its radius tied to
                                // the smaller of the stem length and the diameter. Example:
                                // Diameter 0.2 and a BL of length 0.3 give a minimum of 0.2, so
                                // the stem cone grows from radius 0 at middle to 0.2 / 6, about
                                // 0.033, at stemEnd.
                                if (valve.PC != null)
                                {
                                    MediaVector3D stem = valve.BL;
                                    Point3D stemEnd = new Point3D(middle.X + stem.X, middle.Y + stem.Y, middle.Z + stem.Z);
                                    Mesh meshStem = Mesh.CreateCone(0, Math.Min(stem.Length, valve.Diameter) / 6, middle, stemEnd, 32, Mesh.natureType.ColorSmooth);
                                    meshValve.MergeWith(meshStem, true, true);

                                    // wheel is BL rescaled to length Diameter / 20. The handwheel
                                    // cylinder spans stemEnd minus wheel to stemEnd plus wheel, so
                                    // it is Diameter / 10 thick. With Diameter 0.2 and a BL length
                                    // of 0.3, it is 0.02 thick with radius 0.05 and 7 slices. A
                                    // zero-length BL gives NaN components here.
                                    Vector3D wheel = new Vector3D(stem.X * valve.Diameter / stem.Length / 20,
                                        stem.Y * valve.Diameter / stem.Length / 20,
                                        stem.Z * valve.Diameter / stem.Length / 20);
                                    Mesh meshWheel = Mesh.CreateCylinder(Math.Min(stem.Length, valve.Diameter) / 4,
                                        new Point3D(stemEnd.X - wheel.X, stemEnd.Y - wheel.Y, stemEnd.Z - wheel.Z),
                                        new Point3D(stemEnd.X + wheel.X, stemEnd.Y + wheel.Y, stemEnd.Z + wheel.Z), 7, Mesh.natureType.ColorSmooth);
                                    meshValve.MergeWith(meshWheel, true, true);
                                }

                                // EntityData and the entity-map entry go on the merged mesh, so
                                // picking the body, the stem or the wheel resolves to the same
                                // valve element.
                                meshValve.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, meshValve);
                                // ApplyColorTextureToMesh runs before the entity is added and receives the
                                // same colour, so any adjustment it makes is part of the added
                                // mesh.
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshValve, color);
                                m_MainScene.Entities.Add(meshValve, layer, color);
                            }
                            break;

                        case DrawStyle.ColoredLine:
                            {
                                // Line symbols live in blocks named by the current block count, so
                                // names run "0", "1" and so on in insertion order. Lines are
                                // written with node1 at the origin, and the block carries -coor1
                                // as its base point. The block is added to the scene before the
                                // reference that uses its name is built.
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                m_MainScene.Blocks.Add(block);

                                // vPerpendic is the unit sideways direction for the end ticks,
                                // perpendicular to both upwards and the element axis. This branch
                                // normalises the axis first, so with a unit upwards the 0.001 test
                                // is a test on the sine of the angle between them. For a vertical
                                // element with upwards along Z, the fallback gives Z × X = Y.
                                double radius = valve.Diameter / 2;
                                Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                vUnitaire.Normalize();
                                Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                if (vPerpendic.Length < 0.001)
                                    vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                vPerpendic.Normalize();

                                // x, y, z is node2 minus node1, which is where node2 sits in
                                // block-local coordinates.
                                double x = coor2.X - coor1.X;
                                double y = coor2.Y - coor1.Y;
                                double z = coor2.Z - coor1.Z;
                                // Ticks l1 and l2 cross node1 and l3 and l4 cross node2, each
                                // radius long. l5 and l6 run from each side at node1 to the
                                // opposite side at node2, making a bow tie that matches the double
                                // cone. Example: node2 - node1 = (1,0,0), upwards Z, radius 0.1
                                // gives vPerpendic (0,1,0), so l5 runs from (0,0.1,0) to
                                // (1,-0.1,0).
                                Line l1 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                Line l2 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                                Line l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                Line l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                Line l5 = new Line(radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                Line l6 = new Line(-radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);

                                block.Entities.Add(l1);
                                block.Entities.Add(l2);
                                block.Entities.Add(l3);
                                block.Entities.Add(l4);
                                block.Entities.Add(l5);
                                block.Entities.Add(l6);

                                // The stem line starts at the block-local midpoint and runs along
                                // BL. It carries HiddenString(180) as its EntityData, while the
                                // other lines in this block set none.
                                if (valve.PC != null)
                                {
                                    MediaVector3D stem = valve.BL;
                                    Line l7 = new Line(x / 2, y / 2, z / 2, (x / 2) + stem.X, (y / 2) + stem.Y, (z / 2) + stem.Z);
                                    l7.EntityData = TokenizerProcessDescriptor.HiddenString(180);
                                    block.Entities.Add(l7);
                                }

                                // ElementBlock is built from the block name, the element and
                                // upwards. Its EntityData and entity-map entry tie the whole
                                // symbol to the valve, and it is drawn in lineColor rather than
                                // the fill colour.
                                BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                m_MainScene.Entities.Add(BBRef, layer, lineColor);
                            }
                            break;
                    }
                    // Returning here means valve.Type is never consulted when PB is set.
                    return;
                }

                // Without PB, the shape depends on valve.Type. As in every branch here, a
                // drawStyle other than the two listed adds nothing.
                switch (valve.Type)
                {
                    case ValveType.Valve:
                        switch (drawStyle)
                        {
                            case DrawStyle.ColoredMesh:
                                {
                                    // A plain valve is a 32-slice cylinder with the valve's
                                    // diameter, the same body as a straight pipe.
                                    Mesh mesh = Mesh.CreateCylinder(valve.Diameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                                    mesh.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, mesh);
                                    ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                                    m_MainScene.Entities.Add(mesh, layer, color);
                                }
                                break;

                            case DrawStyle.ColoredLine:
                                {
                                    string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                    Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                    m_MainScene.Blocks.Add(block);

                                    // From here on, every block symbol passes the raw DL, not a
                                    // unit vector, to the cross product. The 0.001 parallel test
                                    // then scales with the element length. Example: a 2-unit
                                    // element with a unit upwards uses the fallback only when the
                                    // sine of the angle is below 0.0005.
                                    double radius = valve.Diameter / 2;
                                    Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                    Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                    if (vPerpendic.Length < 0.001)
                                        vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                    vPerpendic.Normalize();

                                    double x = coor2.X - coor1.X;
                                    double y = coor2.Y - coor1.Y;
                                    double z = coor2.Z - coor1.Z;
                                    // The ends match the bow tie, but l5 and l6 join points on the
                                    // same side, so this symbol is a closed rectangle one Diameter
                                    // wide along the element.
                                    Line l1 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                    Line l2 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                                    Line l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    Line l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                    Line l5 = new Line(radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    Line l6 = new Line(-radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);

                                    block.Entities.Add(l1);
                                    block.Entities.Add(l2);
                                    block.Entities.Add(l3);
                                    block.Entities.Add(l4);
                                    block.Entities.Add(l5);
                                    block.Entities.Add(l6);

                                    BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                    BBRef.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                    m_MainScene.Entities.Add(BBRef, layer, lineColor);
                                }
                                break;
                        }
                        break;

                    case ValveType.ToCenter:
                        switch (drawStyle)
                        {
                            case DrawStyle.ColoredMesh:
                                {
                                    // ToCenter is a cone from full radius at node1 down to a point
                                    // at node2.
                                    Mesh mesh = Mesh.CreateCone(valve.Diameter / 2, 0, start, end, 32, Mesh.natureType.ColorSmooth);
                                    mesh.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, mesh);
                                    ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                                    m_MainScene.Entities.Add(mesh, layer, color);
                                }
                                break;

                            case DrawStyle.ColoredLine:
                                {
                                    string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                    Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                    m_MainScene.Blocks.Add(block);

                                    double radius = valve.Diameter / 2;
                                    Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                    Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                    if (vPerpendic.Length < 0.001)
                                        vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                    vPerpendic.Normalize();

                                    double x = coor2.X - coor1.X;
                                    double y = coor2.Y - coor1.Y;
                                    double z = coor2.Z - coor1.Z;
                                    // The ToCenter symbol is a triangle: a full-width tick at
                                    // node1 and two sides that meet at node2's block-local point.
                                    Line l1 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                    Line l2 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                                    Line l3 = new Line(radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z, x, y, z);
                                    Line l4 = new Line(-radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z, x, y, z);

                                    block.Entities.Add(l1);
                                    block.Entities.Add(l2);
                                    block.Entities.Add(l3);
                                    block.Entities.Add(l4);

                                    BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                    BBRef.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                    m_MainScene.Entities.Add(BBRef, layer, lineColor);
                                }
                                break;
                        }
                        break;

                    case ValveType.FromCenter:
                        switch (drawStyle)
                        {
                            case DrawStyle.ColoredMesh:
                                {
                                    // FromCenter is the reverse cone, with its apex at node1 and
                                    // full radius at node2.
                                    Mesh meshCheckValve = Mesh.CreateCone(0, valve.Diameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                                    meshCheckValve.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, meshCheckValve);
                                    ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshCheckValve, color);
                                    m_MainScene.Entities.Add(meshCheckValve, layer, color);
                                }
                                break;

                            case DrawStyle.ColoredLine:
                                {
                                    string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                    Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                    m_MainScene.Blocks.Add(block);

                                    double radius = valve.Diameter / 2;
                                    Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                    Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                    if (vPerpendic.Length < 0.001)
                                        vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                    vPerpendic.Normalize();

                                    double x = coor2.X - coor1.X;
                                    double y = coor2.Y - coor1.Y;
                                    double z = coor2.Z - coor1.Z;
                                    // The FromCenter symbol is the mirrored triangle: a full-width
                                    // tick at node2 and two sides that start together at node1,
                                    // the block origin.
                                    Line l1 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    Line l2 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                    Line l3 = new Line(0, 0, 0, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    Line l4 = new Line(0, 0, 0, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);

                                    block.Entities.Add(l1);
                                    block.Entities.Add(l2);
                                    block.Entities.Add(l3);
                                    block.Entities.Add(l4);

                                    BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                    BBRef.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                    m_MainScene.Entities.Add(BBRef, layer, lineColor);
                                }
                                break;
                        }
                        break;

                    case ValveType.Stem:
                        switch (drawStyle)
                        {
                            case DrawStyle.ColoredMesh:
                                {
                                    // A Stem valve is drawn as a stem only: a cone widening from 0
                                    // at node1 to min(|DL|, Diameter) / 6 at node2. Example: |DL|
                                    // 0.1 and Diameter 0.3 give a minimum of 0.1, so the tip
                                    // radius is about 0.0167.
                                    Mesh meshTop = Mesh.CreateCone(0, Math.Min(elemDL.Length, valve.Diameter) / 6, start, end, 32, Mesh.natureType.ColorSmooth);
                                    // t1 is DL rescaled to Diameter / 20, half of the wheel
                                    // thickness. With Diameter 0.3, the wheel centred on node2 is
                                    // 0.03 thick and has radius 0.1 / 4 = 0.025.
                                    Vector3D t1 = new Vector3D(elemDL.X * valve.Diameter / elemDL.Length / 20,
                                        elemDL.Y * valve.Diameter / elemDL.Length / 20,
                                        elemDL.Z * valve.Diameter / elemDL.Length / 20);

                                    Point3D p0 = new Point3D(coor2.X - t1.X, coor2.Y - t1.Y, coor2.Z - t1.Z);
                                    Point3D p02 = new Point3D(coor2.X + t1.X, coor2.Y + t1.Y, coor2.Z + t1.Z);

                                    Mesh meshROunded = Mesh.CreateCylinder(Math.Min(elemDL.Length, valve.Diameter) / 4, p0, p02, 7, Mesh.natureType.ColorSmooth);
                                    meshTop.MergeWith(meshROunded, true, true);
                                    meshTop.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, meshTop);
                                    ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshTop, color);
                                    m_MainScene.Entities.Add(meshTop, layer, color);
                                }
                                break;

                            case DrawStyle.ColoredLine:
                                {
                                    // In line mode, a stem is a single plain Line in lineColor,
                                    // not a block symbol.
                                    Line line = new Line(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                                    line.EntityData = elem;
                                    ModelHelper.AddObjectsToEntityMap(elem, line);
                                    m_MainScene.Entities.Add(line, layer, lineColor);
                                }
                                break;
                        }
                        break;

                    default:
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(32))
            {
                Bellow bellow = (Bellow)elem;
                // The wave count follows the ratio of length to diameter, with a floor of 2.
                // Example: length 1.0 and Diameter 0.25 give 6 × 1.0 / 0.25 = 24 waves. step is DL
                // / 48, so the bellow is built from 48 cones, each 1/48 of the length.
                int nbWaves = Math.Max((int)(6d * elemDL.Length / bellow.Diameter), 2);
                Vector3D step = new Vector3D(elemDL.X / (2 * nbWaves), elemDL.Y / (2 * nbWaves), elemDL.Z / (2 * nbWaves));

                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            Mesh meshBellow = null;
                            // Each wave is two cones, one widening and one narrowing, so the loop
                            // runs twice the wave count.
                            for (int i = 0; i < 2 * nbWaves; i++)
                            {
                                // Since % binds before *, the factor is 1 + (i % 2) × 0.1. Even
                                // cones widen from D / 2 to 1.1 × D / 2, and odd cones narrow
                                // back. With D 0.25, the radius alternates between 0.125 and
                                // 0.1375.
                                Mesh meshWave = Mesh.CreateCone(bellow.Diameter * (1 + i % 2 * 0.1) / 2,
                                    bellow.Diameter * (1 + (i + 1) % 2 * 0.1) / 2,
                                    new Point3D(coor1.X + i * step.X, coor1.Y + i * step.Y, coor1.Z + i * step.Z),
                                    new Point3D(coor1.X + (i + 1) * step.X, coor1.Y + (i + 1) * step.Y, coor1.Z + (i + 1) * step.Z),
                                    32, Mesh.natureType.ColorSmooth);

                                // The first cone seeds meshBellow and the rest merge into it. The
                                // wave floor of 2 guarantees at least 4 iterations, so meshBellow
                                // is set before it is used.
                                if (i == 0)
                                    meshBellow = meshWave;
                                else
                                    meshBellow.MergeWith(meshWave, true, true);
                            }

                            meshBellow.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, meshBellow);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshBellow, color);
                            m_MainScene.Entities.Add(meshBellow, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            string sNumBloc = m_MainScene.Blocks.Count.ToString();
                            Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                            m_MainScene.Blocks.Add(block);

                            // Line mode ignores the waves. It uses elem.Diameter and draws the
                            // same closed rectangle as a plain valve.
                            double radius = elem.Diameter / 2;
                            Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                            Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                            if (vPerpendic.Length < 0.001)
                                vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                            vPerpendic.Normalize();

                            double x = coor2.X - coor1.X;
                            double y = coor2.Y - coor1.Y;
                            double z = coor2.Z - coor1.Z;
                            Line l1 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                            Line l2 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                            Line l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                            Line l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                            Line l5 = new Line(radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                            Line l6 = new Line(-radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);

                            block.Entities.Add(l1);
                            block.Entities.Add(l2);
                            block.Entities.Add(l3);
                            block.Entities.Add(l4);
                            block.Entities.Add(l5);
                            block.Entities.Add(l6);

                            BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                            BBRef.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                            m_MainScene.Entities.Add(BBRef, layer, lineColor);
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(20))
            {
                Flange flange = (Flange)elem;

                // A flange with zero FDiameter or zero FThickness is drawn as a plain pipe of its
                // Diameter. In line mode it still gets ticks that depend on the mass model.
                if (flange.FDiameter == 0 || flange.FThickness == 0)
                {
                    switch (drawStyle)
                    {
                        case DrawStyle.ColoredMesh:
                            {
                                Mesh meshFlange = Mesh.CreateCylinder(flange.Diameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, meshFlange);
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshFlange, color);
                                m_MainScene.Entities.Add(meshFlange, layer, color);
                            }
                            break;

                        case DrawStyle.ColoredLine:
                            {
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                m_MainScene.Blocks.Add(block);

                                // The line symbol here also uses the flange's pipe Diameter, not
                                // FDiameter, for the tick length.
                                double radius = flange.Diameter / 2;
                                Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                if (vPerpendic.Length < 0.001)
                                    vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                vPerpendic.Normalize();

                                double x = coor2.X - coor1.X;
                                double y = coor2.Y - coor1.Y;
                                double z = coor2.Z - coor1.Z;

                                Line l1, l2, l3, l4;
                                // In line mode the mass model picks which end gets the wide tick.
                                // AtEnd puts the full-width tick at node2, with
                                // narrow sides of radius / 3 from node1. The other model reverses
                                // this.
                                if (flange.MassModel == MassModel.AtEnd)
                                {
                                    l1 = new Line(0, 0, 0, x + radius * vPerpendic.X / 3, y + radius * vPerpendic.Y / 3, z + radius * vPerpendic.Z / 3);
                                    l2 = new Line(0, 0, 0, x - radius * vPerpendic.X / 3, y - radius * vPerpendic.Y / 3, z - radius * vPerpendic.Z / 3);
                                    l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                }
                                else
                                {
                                    l1 = new Line(x, y, z, radius * vPerpendic.X / 3, radius * vPerpendic.Y / 3, radius * vPerpendic.Z / 3);
                                    l2 = new Line(x, y, z, -radius * vPerpendic.X / 3, -radius * vPerpendic.Y / 3, -radius * vPerpendic.Z / 3);
                                    l3 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                    l4 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                                }

                                block.Entities.Add(l1);
                                block.Entities.Add(l2);
                                block.Entities.Add(l3);
                                block.Entities.Add(l4);

                                BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                m_MainScene.Entities.Add(BBRef, layer, lineColor);
                            }
                            break;
                    }
                    return;
                }

                // When the face thickness is at least 99% of the length, the whole flange is drawn
                // as face. Example: length 0.1 and FThickness 0.0995 give 1 - 0.995 = 0.005, which
                // is below 0.01, so a cylinder of FDiameter is drawn.
                if (1 - flange.FThickness / elemDL.Length < 0.01)
                {
                    switch (drawStyle)
                    {
                        case DrawStyle.ColoredMesh:
                            {
                                Mesh meshFlange = Mesh.CreateCylinder(flange.FDiameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, meshFlange);
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshFlange, color);
                                m_MainScene.Entities.Add(meshFlange, layer, color);
                            }
                            break;

                        case DrawStyle.ColoredLine:
                            {
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                m_MainScene.Blocks.Add(block);

                                // As in the plain case, the line symbol uses the pipe Diameter for
                                // its ticks, so it does not show the face size.
                                double radius = flange.Diameter / 2;
                                Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                if (vPerpendic.Length < 0.001)
                                    vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                vPerpendic.Normalize();

                                double x = coor2.X - coor1.X;
                                double y = coor2.Y - coor1.Y;
                                double z = coor2.Z - coor1.Z;

                                Line l1, l2, l3, l4;
                                if (flange.MassModel == MassModel.AtEnd)
                                {
                                    l1 = new Line(0, 0, 0, x + radius * vPerpendic.X / 3, y + radius * vPerpendic.Y / 3, z + radius * vPerpendic.Z / 3);
                                    l2 = new Line(0, 0, 0, x - radius * vPerpendic.X / 3, y - radius * vPerpendic.Y / 3, z - radius * vPerpendic.Z / 3);
                                    l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                    l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                                }
                                else
                                {
                                    l1 = new Line(x, y, z, radius * vPerpendic.X / 3, radius * vPerpendic.Y / 3, radius * vPerpendic.Z / 3);
                                    l2 = new Line(x, y, z, -radius * vPerpendic.X / 3, -radius * vPerpendic.Y / 3, -radius * vPerpendic.Z / 3);
                                    l3 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                    l4 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                                }

                                block.Entities.Add(l1);
                                block.Entities.Add(l2);
                                block.Entities.Add(l3);
                                block.Entities.Add(l4);

                                BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                m_MainScene.Entities.Add(BBRef, layer, lineColor);
                            }
                            break;
                    }
                    return;
                }

                // ratio is the fraction of the length taken by the neck. After the check above it
                // is already at least 0.01, so Math.Max leaves it unchanged. Example: length 0.1
                // and FThickness 0.02 give ratio 0.8.
                double ratio = Math.Max(1 - flange.FThickness / elemDL.Length, 0.01);
                // pNeck sits 0.001 of the length before pFace, leaving a short cone for the step
                // from hub to face. The Inv pair mirrors the two points from node1. Example: ratio
                // 0.8 puts pNeck at 0.799 L, pFace at 0.8 L, pFaceInv at 0.2 L and pNeckInv at
                // 0.201 L.
                Point3D pNeck = new Point3D(coor1.X + elemDL.X * (ratio - 0.001), coor1.Y + elemDL.Y * (ratio - 0.001), coor1.Z + elemDL.Z * (ratio - 0.001));
                Point3D pFace = new Point3D(coor1.X + elemDL.X * ratio, coor1.Y + elemDL.Y * ratio, coor1.Z + elemDL.Z * ratio);
                Point3D pFaceInv = new Point3D(coor1.X + elemDL.X * (1 - ratio), coor1.Y + elemDL.Y * (1 - ratio), coor1.Z + elemDL.Z * (1 - ratio));
                Point3D pNeckInv = new Point3D(coor1.X + elemDL.X * (1 - ratio + 0.001), coor1.Y + elemDL.Y * (1 - ratio + 0.001), coor1.Z + elemDL.Z * (1 - ratio + 0.001));
                // The hub radius grows with the neck length. Example: Diameter 0.1, ratio 0.8 and
                // length 0.1 give (0.1 + 0.5 × 0.8 × 0.1) / 2 = 0.07.
                double hubRadius = (flange.Diameter + 0.5 * ratio * elemDL.Length) / 2;

                // The mass model decides which end carries the face. AtEnd builds
                // neck, hub and face from node1 to node2. The other model builds face, hub and
                // neck from node1, so the face sits at node1.
                if (flange.MassModel == MassModel.AtEnd)
                {
                    switch (drawStyle)
                    {
                        case DrawStyle.ColoredMesh:
                            {
                                // Three cones are merged into one mesh. The first widens from
                                // Diameter / 2 to hubRadius along the neck. The second steps from
                                // hubRadius to FDiameter / 2 across the short gap. The third is a
                                // constant FDiameter / 2 face from pFace to node2, whose length
                                // equals FThickness.
                                Mesh meshFlange = Mesh.CreateCone(flange.Diameter / 2, hubRadius, start, pNeck, 32, Mesh.natureType.ColorSmooth);
                                Mesh meshHub = Mesh.CreateCone(hubRadius, flange.FDiameter / 2, pNeck, pFace, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.MergeWith(meshHub, true, true);
                                Mesh meshFace = Mesh.CreateCone(flange.FDiameter / 2, flange.FDiameter / 2, pFace, end, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.MergeWith(meshFace, true, true);
                                meshFlange.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, meshFlange);
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshFlange, color);
                                m_MainScene.Entities.Add(meshFlange, layer, color);
                            }
                            break;

                        case DrawStyle.ColoredLine:
                            {
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                m_MainScene.Blocks.Add(block);

                                double radius = flange.Diameter / 2;
                                Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                if (vPerpendic.Length < 0.001)
                                    vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                vPerpendic.Normalize();

                                double x = coor2.X - coor1.X;
                                double y = coor2.Y - coor1.Y;
                                double z = coor2.Z - coor1.Z;
                                // Inside this branch the line ticks always follow the AtEnd
                                // layout, since the mass model has already been tested.
                                Line l1 = new Line(0, 0, 0, x + radius * vPerpendic.X / 3, y + radius * vPerpendic.Y / 3, z + radius * vPerpendic.Z / 3);
                                Line l2 = new Line(0, 0, 0, x - radius * vPerpendic.X / 3, y - radius * vPerpendic.Y / 3, z - radius * vPerpendic.Z / 3);
                                Line l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                                Line l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);

                                block.Entities.Add(l1);
                                block.Entities.Add(l2);
                                block.Entities.Add(l3);
                                block.Entities.Add(l4);

                                BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                m_MainScene.Entities.Add(BBRef, layer, lineColor);
                            }
                            break;
                    }
                }
                else
                {
                    switch (drawStyle)
                    {
                        case DrawStyle.ColoredMesh:
                            {
                                // This is the mirror image. The face runs from node1 to pFaceInv,
                                // a length of FThickness. The hub step follows, and then the neck
                                // cone narrows to Diameter / 2 at node2.
                                Mesh meshFlange = Mesh.CreateCone(flange.FDiameter / 2, flange.FDiameter / 2, start, pFaceInv, 32, Mesh.natureType.ColorSmooth);
                                Mesh meshHub = Mesh.CreateCone(flange.FDiameter / 2, hubRadius, pFaceInv, pNeckInv, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.MergeWith(meshHub, true, true);
                                Mesh meshNeck = Mesh.CreateCone(hubRadius, flange.Diameter / 2, pNeckInv, end, 32, Mesh.natureType.ColorSmooth);
                                meshFlange.MergeWith(meshNeck, true, true);
                                meshFlange.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, meshFlange);
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshFlange, color);
                                m_MainScene.Entities.Add(meshFlange, layer, color);
                            }
                            break;

                        case DrawStyle.ColoredLine:
                            {
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                                m_MainScene.Blocks.Add(block);

                                double radius = flange.Diameter / 2;
                                Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                                Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                                if (vPerpendic.Length < 0.001)
                                    vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                                vPerpendic.Normalize();

                                double x = coor2.X - coor1.X;
                                double y = coor2.Y - coor1.Y;
                                double z = coor2.Z - coor1.Z;
                                // The reversed tick layout puts the narrow sides, radius / 3 wide,
                                // at node1, drawn from node2, and the full-width tick at node1's
                                // origin.
                                Line l1 = new Line(x, y, z, radius * vPerpendic.X / 3, radius * vPerpendic.Y / 3, radius * vPerpendic.Z / 3);
                                Line l2 = new Line(x, y, z, -radius * vPerpendic.X / 3, -radius * vPerpendic.Y / 3, -radius * vPerpendic.Z / 3);
                                Line l3 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                                Line l4 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);

                                block.Entities.Add(l1);
                                block.Entities.Add(l2);
                                block.Entities.Add(l3);
                                block.Entities.Add(l4);

                                BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                m_MainScene.Entities.Add(BBRef, layer, lineColor);
                            }
                            break;
                    }
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(24))
            {
                // This type draws as a plain 32-slice cylinder of its Diameter, or as the closed
                // rectangle symbol in line mode.
                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            Mesh mesh = Mesh.CreateCylinder(elem.Diameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                            mesh.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, mesh);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                            m_MainScene.Entities.Add(mesh, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            string sNumBloc = m_MainScene.Blocks.Count.ToString();
                            Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                            m_MainScene.Blocks.Add(block);

                            double radius = elem.Diameter / 2;
                            Vector3D vUnitaire = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                            Vector3D vPerpendic = Vector3D.Cross(upwards, vUnitaire);
                            if (vPerpendic.Length < 0.001)
                                vPerpendic = Vector3D.Cross(upwards, Vector3D.AxisX);
                            vPerpendic.Normalize();

                            double x = coor2.X - coor1.X;
                            double y = coor2.Y - coor1.Y;
                            double z = coor2.Z - coor1.Z;
                            Line l1 = new Line(0, 0, 0, radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z);
                            Line l2 = new Line(0, 0, 0, -radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z);
                            Line l3 = new Line(x, y, z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                            Line l4 = new Line(x, y, z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);
                            Line l5 = new Line(radius * vPerpendic.X, radius * vPerpendic.Y, radius * vPerpendic.Z, x + radius * vPerpendic.X, y + radius * vPerpendic.Y, z + radius * vPerpendic.Z);
                            Line l6 = new Line(-radius * vPerpendic.X, -radius * vPerpendic.Y, -radius * vPerpendic.Z, x - radius * vPerpendic.X, y - radius * vPerpendic.Y, z - radius * vPerpendic.Z);

                            block.Entities.Add(l1);
                            block.Entities.Add(l2);
                            block.Entities.Add(l3);
                            block.Entities.Add(l4);
                            block.Entities.Add(l5);
                            block.Entities.Add(l6);

                            BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                            BBRef.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                            m_MainScene.Entities.Add(BBRef, layer, lineColor);
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(68) || typeName == TokenizerProcessDescriptor.HiddenString(4))
            {
                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            // These two types use MeshGenerator.CreateCylinderMesh with 16 slices,
                            // starting at node1 and running along DL. No end-cut directions are
                            // passed, unlike the bend segments further down.
                            Mesh mesh = MeshGenerator.CreateCylinderMesh(elem.Node1.Coor, elem.DL, elem.Diameter / 2, 16);
                            mesh.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, mesh);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                            m_MainScene.Entities.Add(mesh, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            // The line form is a TexturedLine of thickness 2. It is added without
                            // a colour argument, so ApplyElementLineColor receives lineColor instead.
                            TexturedLine textSquare = new TexturedLine(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                            textSquare.EntityData = elem;
                            textSquare.Thickness = 2f;
                            ModelHelper.AddObjectsToEntityMap(elem, textSquare);
                            ApplyElementLineColor(elem, textSquare, lineColor);
                            m_MainScene.Entities.Add(textSquare, layer);
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(12))
            {
                // A reducer's mesh needs a start and an end direction, taken from neighbouring
                // elements when there are any. They set how MeshGenerator.CreateConeMesh orients
                // the two ends.
                Reducer reducer = (Reducer)elem;
                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            MediaVector3D vec;
                            MediaVector3D vec2;

                            // For the start direction, the neighbour at node1 is checked first,
                            // then the neighbour at node2 with its direction reversed, then the
                            // straight node1-to-node2 vector. Example: a reducer with a neighbour
                            // only at node2 takes both its start and end directions from that
                            // neighbour, and both are reversed.
                            Element element = ModelHelper.FindOppositeElement(reducer.Node1, reducer);
                            if (element != null)
                            {
                                vec = ModelHelper.CalculateExtremityDirection(reducer.Node1, element);
                            }
                            else
                            {
                                Element element2 = ModelHelper.FindOppositeElement(reducer.Node2, reducer);
                                if (element2 != null)
                                {
                                    vec = ModelHelper.CalculateExtremityDirection(reducer.Node2, element2);
                                    vec.Negate();
                                }
                                else
                                {
                                    vec = coor2 - coor1;
                                }
                            }

                            // The end direction is found the same way, with node2 checked first.
                            // Only the node2 neighbour's direction is reversed, so every case
                            // runs from node1 towards node2 like the start direction.
                            Element opposite2 = ModelHelper.FindOppositeElement(reducer.Node2, reducer);
                            if (opposite2 != null)
                            {
                                vec2 = ModelHelper.CalculateExtremityDirection(reducer.Node2, opposite2);
                                vec2.Negate();
                            }
                            else
                            {
                                element = ModelHelper.FindOppositeElement(reducer.Node1, reducer);
                                if (element != null)
                                {
                                    vec2 = ModelHelper.CalculateExtremityDirection(reducer.Node1, element);
                                }
                                else
                                {
                                    vec2 = coor2 - coor1;
                                }
                            }

                            // The cone runs from reducer.Diameter / 2 at node1 to
                            // Section2.Diameter / 2 at node2. ZVertical, upwards and direction are
                            // passed through for the mesh's orientation.
                            Mesh mesh = MeshGenerator.CreateConeMesh(elem.Node1.Coor, elem.Node2.Coor, elem.DL,
                                reducer.Diameter / 2, reducer.Section2.Diameter / 2,
                                refModel.ZVertical, upwards, direction, new Vector3D(vec.X, vec.Y, vec.Z),
                                new Vector3D(vec2.X, vec2.Y, vec2.Z), 16);

                            mesh.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, mesh);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                            m_MainScene.Entities.Add(mesh, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            string sNumBloc = m_MainScene.Blocks.Count.ToString();
                            Block block = new Block(sNumBloc, -coor1.X, -coor1.Y, -coor1.Z);
                            m_MainScene.Blocks.Add(block);

                            // Line mode takes its half-widths from Section and Section2, so the
                            // end ticks differ and l5 and l6 form a tapered outline. Example:
                            // section diameters 0.2 and 0.1 give ticks that reach 0.1 either side
                            // at node1 and 0.05 at node2.
                            double distance = reducer.Section.Diameter / 2;
                            double distance2 = reducer.Section2.Diameter / 2;
                            Vector3D t1 = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                            Vector3D test = Vector3D.Cross(upwards, t1);
                            if (test.Length < 0.001)
                                test = Vector3D.Cross(upwards, Vector3D.AxisX);
                            test.Normalize();

                            double x1 = coor2.X - coor1.X;
                            double y1 = coor2.Y - coor1.Y;
                            double z1 = coor2.Z - coor1.Z;
                            Line l1 = new Line(0, 0, 0, distance * test.X, distance * test.Y, distance * test.Z);
                            Line l2 = new Line(0, 0, 0, -distance * test.X, -distance * test.Y, -distance * test.Z);
                            Line l3 = new Line(x1, y1, z1, x1 + distance2 * test.X, y1 + distance2 * test.Y, z1 + distance2 * test.Z);
                            Line l4 = new Line(x1, y1, z1, x1 - distance2 * test.X, y1 - distance2 * test.Y, z1 - distance2 * test.Z);
                            Line l5 = new Line(distance * test.X, distance * test.Y, distance * test.Z, x1 + distance2 * test.X, y1 + distance2 * test.Y, z1 + distance2 * test.Z);
                            Line l6 = new Line(-distance * test.X, -distance * test.Y, -distance * test.Z, x1 - distance2 * test.X, y1 - distance2 * test.Y, z1 - distance2 * test.Z);

                            block.Entities.Add(l1);
                            block.Entities.Add(l2);
                            block.Entities.Add(l3);
                            block.Entities.Add(l4);
                            block.Entities.Add(l5);
                            block.Entities.Add(l6);

                            BlockReference BBRef = new ElementBlock(sNumBloc, elem, upwards);
                            BBRef.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                            m_MainScene.Entities.Add(BBRef, layer, lineColor);
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(8))
            {
                Bend bend = (Bend)elem;
                // A bend with zero radius or a NaN angle draws nothing.
                if (bend.Radius == 0 || double.IsNaN(bend.Angle))
                    return;

                // The point count is based on about one division per 0.2 rad, with a floor of 2.
                // Example: a 90° bend of π/2 ≈ 1.5708 rad gives 7.85, rounded to 8. A smooth bend
                // triples this to 24, while a mitred bend uses NbDivisions instead.
                int nbPoints = Math.Max((int)Math.Round(bend.Angle / 0.2), 2);
                if (bend.Miter)
                    nbPoints = bend.NbDivisions;
                else
                    nbPoints *= 3;

                // The polygon starts at node1. Each pass of the loop below adds two more points,
                // so the list ends with 1 + 2 × nbPoints points.
                List<Point3D> points = new List<Point3D>();
                points.Add(new Point3D(coor1.X, coor1.Y, coor1.Z));

                MediaPoint3D current = bend.Node1.Coor;
                MediaVector3D axisU = bend.DL1;
                MediaVector3D axisV = bend.DL2;
                // The bend lies in the plane of DL1 and DL2. normal is their unit cross product
                // and later serves as the axis for the mitre rotations. axisU is unit DL1, and
                // axisV is DL2 with its DL1 component removed, giving an orthonormal pair. A DL2
                // parallel to DL1 would leave axisV at zero.
                MediaVector3D normal = MediaVector3D.CrossProduct(axisU, axisV);
                normal.Normalize();
                axisU.Normalize();
                axisV -= MediaVector3D.DotProduct(axisV, axisU) * axisU;
                axisV.Normalize();

                // step is half an edge of a polygon drawn around an arc of radius Radius. Each
                // pass turns the direction by Angle / n. It first finishes the previous half-edge
                // to reach a corner, then adds the point half an edge along the new direction.
                // Example: Radius 1, Angle π/2 and n = 24 give step = tan(π/96), about 0.0327.
                double step = bend.Radius * Math.Tan(bend.Angle / (2 * nbPoints));
                MediaVector3D next = step * axisU;
                double angle = 0;
                for (int i = 0; i < nbPoints; i++)
                {
                    angle += bend.Angle / nbPoints;
                    MediaVector3D previous = next;
                    next = step * Math.Cos(angle) * axisU + step * Math.Sin(angle) * axisV;
                    current += previous;
                    points.Add(new Point3D(current.X, current.Y, current.Z));
                    current += next;
                    points.Add(new Point3D(current.X, current.Y, current.Z));
                }

                // The end tangents are DL1 and DL2 scaled by 1/500 for the spline call. The mesh
                // branch normalises them before using them as end-cut directions.
                MediaVector3D dl1 = bend.DL1;
                Vector3D startTangent = new Vector3D(dl1.X / 500, dl1.Y / 500, dl1.Z / 500);
                MediaVector3D dl2 = bend.DL2;
                Vector3D endTangent = new Vector3D(dl2.X / 500, dl2.Y / 500, dl2.Z / 500);
                Curve.CubicSplineInterpolation(points, startTangent, endTangent);

                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            // From here both tangents are unit vectors and serve as the cut
                            // directions at node1 and node2.
                            startTangent.Normalize();
                            endTangent.Normalize();
                            Mesh meshBend = null;

                            if (bend.Miter)
                            {
                                // A single-division mitre is two cylinders, node1 to Node3 and
                                // Node3 to node2. They share a cut along the normalised sum of DL1
                                // and DL2, and the outer ends are cut by the two tangents.
                                if (bend.NbDivisions == 1)
                                {
                                    Vector3D middleTangent = new Vector3D(dl1.X + dl2.X, dl1.Y + dl2.Y, dl1.Z + dl2.Z);
                                    middleTangent.Normalize();
                                    meshBend = MeshGenerator.CreateCylinderMesh(bend.Node1.Coor, bend.Node3.Coor, bend.DL1, elem.Diameter / 2, refModel.ZVertical, upwards, direction, startTangent, middleTangent, 16);
                                    Mesh meshEnd = MeshGenerator.CreateCylinderMesh(bend.Node3.Coor, bend.Node2.Coor, bend.DL2, elem.Diameter / 2, refModel.ZVertical, upwards, direction, middleTangent, endTangent, 16);
                                    meshBend.MergeWith(meshEnd, true, true);
                                }
                                else
                                {
                                    // Each inner segment covers segmentAngle and is
                                    // 2R·tan(segmentAngle / 2) long. Their projections onto the
                                    // node1-node2 chord are subtracted, and what remains is split
                                    // between the two end segments. Example: Angle π/2, 2
                                    // divisions, R 1 and a chord of √2 give segmentLength 0.8284
                                    // and endLength (1.4142 - 0.8284) / 2 / 0.7071 ≈ 0.4142.
                                    double segmentAngle = bend.Angle / bend.NbDivisions;
                                    double segmentLength = 2 * bend.Radius * Math.Tan(segmentAngle / 2);
                                    double chord = Obdanix.Helper.Geometry.Distance(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                                    for (int i = 1; i < bend.NbDivisions; i++)
                                        chord -= segmentLength * Math.Cos(bend.Angle / 2 - i * segmentAngle);
                                    double endLength = chord / 2 / Math.Cos(bend.Angle / 2);
                                    // Each joint cut lies half-way between the two segments it
                                    // joins, so every rotation below is half a segment angle,
                                    // converted to degrees for RotateAroundAxis.
                                    double rotationDegrees = Obdanix.Helper.Geometry.RadianToDegree(segmentAngle / 2);

                                    // The first segment runs from node1 along unit DL1 for
                                    // endLength. Its start cut is DL1 itself, and its end cut is
                                    // DL1 turned half a step about normal.
                                    Vector3D startDir = new Vector3D(dl1.X, dl1.Y, dl1.Z);
                                    startDir.Normalize();
                                    MediaPoint3D segStart = bend.Node1.Coor;
                                    MediaVector3D segDir = bend.DL1;
                                    segDir.Normalize();
                                    MediaPoint3D segEnd = new MediaPoint3D(segStart.X + segDir.X * endLength, segStart.Y + segDir.Y * endLength, segStart.Z + segDir.Z * endLength);

                                    double rx = 0, ry = 0, rz = 0;
                                    Obdanix.Helper.Geometry.RotateAroundAxis(segDir.X, segDir.Y, segDir.Z, 0, 0, 0, normal.X, normal.Y, normal.Z, rotationDegrees, out rx, out ry, out rz);
                                    Vector3D endDir = new Vector3D(rx, ry, rz);
                                    meshBend = MeshGenerator.CreateCylinderMesh(segStart, segEnd, segDir, elem.Diameter / 2, refModel.ZVertical, upwards, direction, startDir, endDir, 16);

                                    // A mitred bend of N divisions is built from N + 1 cylinders:
                                    // the first end segment, N - 1 inner segments from this loop,
                                    // and the last end segment.
                                    for (int k = 0; k < bend.NbDivisions - 1; k++)
                                    {
                                        // Each inner segment starts where the previous one ended.
                                        // Its direction is the previous cut turned a further half
                                        // step, so neighbouring segment directions differ by a
                                        // full segmentAngle. Its own end cut is turned one more
                                        // half step.
                                        startDir = endDir;
                                        segStart = segEnd;
                                        Obdanix.Helper.Geometry.RotateAroundAxis(startDir.X, startDir.Y, startDir.Z, 0, 0, 0, normal.X, normal.Y, normal.Z, rotationDegrees, out rx, out ry, out rz);
                                        segDir = new MediaVector3D(rx, ry, rz);
                                        segEnd = new MediaPoint3D(segStart.X + segDir.X * segmentLength, segStart.Y + segDir.Y * segmentLength, segStart.Z + segDir.Z * segmentLength);
                                        Obdanix.Helper.Geometry.RotateAroundAxis(segDir.X, segDir.Y, segDir.Z, 0, 0, 0, normal.X, normal.Y, normal.Z, rotationDegrees, out rx, out ry, out rz);
                                        endDir = new Vector3D(rx, ry, rz);
                                        Mesh meshSegment = MeshGenerator.CreateCylinderMesh(segStart, segEnd, segDir, elem.Diameter / 2, refModel.ZVertical, upwards, direction, startDir, endDir, 16);
                                        meshBend.MergeWith(meshSegment, true, true);
                                    }

                                    // The last segment ends exactly at Node2 and uses endTangent
                                    // as its cut, so it takes up any difference left between the
                                    // computed lengths and the real node position.
                                    startDir = endDir;
                                    segStart = segEnd;
                                    Obdanix.Helper.Geometry.RotateAroundAxis(startDir.X, startDir.Y, startDir.Z, 0, 0, 0, normal.X, normal.Y, normal.Z, rotationDegrees, out rx, out ry, out rz);
                                    segDir = new MediaVector3D(rx, ry, rz);
                                    segEnd = bend.Node2.Coor;
                                    Mesh meshLast = MeshGenerator.CreateCylinderMesh(segStart, segEnd, segDir, elem.Diameter / 2, refModel.ZVertical, upwards, direction, startDir, endTangent, 16);
                                    meshBend.MergeWith(meshLast, true, true);
                                }
                            }
                            else
                            {
                                // A smooth bend hands the polygon points to CreateBendMesh. The
                                // tube radius there is OutsideDiameter / 2, not Diameter / 2, and
                                // 16 and 15 are passed as its last two counts.
                                meshBend = MeshGenerator.CreateBendMesh(points, bend.Angle, bend.Radius, startTangent, endTangent, bend.OutsideDiameter / 2, 16, 15);
                            }

                            meshBend.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, meshBend);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshBend, color);
                            m_MainScene.Entities.Add(meshBend, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            // In a LineOnly model, a bend becomes a block with a 0,0,0 base, so
                            // its contents use absolute coordinates. It holds two gray lines
                            // through Node3 and the bend polyline in lineColor, and the scene gets
                            // a plain BlockReference rather than an ElementBlock.
                            if (m_ModelType == ModelType.LineOnly)
                            {
                                string sNumBloc = m_MainScene.Blocks.Count.ToString();
                                Block block = new Block(sNumBloc, 0, 0, 0);
                                m_MainScene.Blocks.Add(block);

                                // The TexturedLine is built from the straight line between the
                                // first and last polygon points together with the full point list.
                                TexturedLine textSquare = new TexturedLine(new Line(points[0], points[points.Count - 1]), points);
                                MediaPoint3D coor3 = bend.Node3.Coor;
                                Line line1 = new Line(coor1.X, coor1.Y, coor1.Z, coor3.X, coor3.Y, coor3.Z);
                                Line line2 = new Line(coor3.X, coor3.Y, coor3.Z, coor2.X, coor2.Y, coor2.Z);
                                block.Entities.Add(line1, Color.Gray);
                                block.Entities.Add(line2, Color.Gray);
                                block.Entities.Add(textSquare, lineColor);

                                BlockReference BBRef = new BlockReference(sNumBloc);
                                BBRef.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, BBRef);
                                // ApplyElementLineColor receives the polyline after it is already
                                // in the block, while the reference itself is added without a
                                // colour argument.
                                ApplyElementLineColor(elem, textSquare, lineColor);
                                m_MainScene.Entities.Add(BBRef, layer);
                            }
                            else
                            {
                                // Other model types get only the polyline, added straight to the
                                // scene with no block and no tangent lines.
                                TexturedLine textSquare = new TexturedLine(new Line(points[0], points[points.Count - 1]), points);
                                textSquare.EntityData = elem;
                                ModelHelper.AddObjectsToEntityMap(elem, textSquare);
                                ApplyElementLineColor(elem, textSquare, lineColor);
                                m_MainScene.Entities.Add(textSquare, layer);
                            }
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(36))
            {
                Beam beam = (Beam)elem;
                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            MediaVector3D beamAxisY;
                            MediaVector3D beamAxisZ;
                            // Beam meshes are built in a local frame. GetGlobalAxis gives the
                            // beam's Y and Z axes, and beamPlane passes through node1 spanned by
                            // them.
                            GetGlobalAxis(beam, upwards, direction, out beamAxisY, out beamAxisZ, true);

                            Vector3D beamDir = new Vector3D(elemDL.X, elemDL.Y, elemDL.Z);
                            beamDir.Normalize();

                            Plane beamPlane = new Plane(new Point3D(coor1.X, coor1.Y, coor1.Z),
                                new Point3D(coor1.X + beamAxisY.X, coor1.Y + beamAxisY.Y, coor1.Z + beamAxisY.Z),
                                new Point3D(coor1.X + beamAxisZ.X, coor1.Y + beamAxisZ.Y, coor1.Z + beamAxisZ.Z));
                            Plane xyPlane = new Plane(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0));
                            // Align3D maps the global XY plane onto beamPlane, so toGlobal moves
                            // local geometry into place. toLocal is a separate inverted copy, kept
                            // apart from toGlobal because both are needed.
                            Transformation toGlobal = new Align3D(xyPlane, beamPlane);
                            Transformation toLocal = (Transformation)toGlobal.Clone();
                            toLocal.Invert();

                            // Each end gets two scales from FindBeamExtremityScales. They are used
                            // only as inputs to the welded joints' weld-position queries.
                            double scale1A, scale1B, scale2A, scale2B;
                            FindBeamExtremityScales(beam, 1, refModel.ZVertical, out scale1A, out scale1B);
                            FindBeamExtremityScales(beam, 2, refModel.ZVertical, out scale2A, out scale2B);

                            #region Bolted joints
                            Mesh plate1 = null;
                            Mesh plate2 = null;
                            // offset1 and offset2 are how far each default end plane moves into
                            // the beam from its node. A negative value puts the plane outside the
                            // node.
                            double offset1;
                            double offset2;

                            BoltedJoint bolted1 = beam.Joint1 as BoltedJoint;
                            // A bolted joint gets a plate only when hp, bp and tp are all
                            // non-zero. Example: tp 0.02 and Offset1 0.05 give offset1 = -0.03.
                            // Without a plate, the same beam gets -0.05, so the plate's thickness
                            // shortens the overhang by tp.
                            if (bolted1 != null && bolted1.hp != 0 && bolted1.bp != 0 && bolted1.tp != 0)
                            {
                                double plateLength = bolted1.hp;
                                double plateWidth = bolted1.bp;
                                offset1 = bolted1.tp - beam.Offset1;
                                // The box is hp by bp by tp and is moved so its centre in the XY
                                // plane sits at (AttachCG.X, -AttachCG.Y). This joint-1 plate
                                // spans z from 0 to tp, while the joint-2 plate below spans -tp to
                                // 0.
                                plate1 = Mesh.CreateBox(bolted1.hp, bolted1.bp, bolted1.tp);
                                plate1.Translate(-plateLength / 2 + bolted1.AttachCG.X, -plateWidth / 2 - bolted1.AttachCG.Y, 0);

                                // Each bolt from BoltPositions is a 6-slice cylinder tp + 0.01
                                // long, starting at z = -tp. It is turned a quarter turn about Z
                                // and merged into the plate, so the plate mesh carries its bolts.
                                foreach (var boltPosition in bolted1.BoltPositions(beam.Section))
                                {
                                    Mesh bolt = Mesh.CreateCylinder(bolted1.Bolt.Diameter / 2, bolted1.tp + 0.01, 6, Mesh.natureType.Smooth);
                                    bolt.Translate(boltPosition.X + 0 * bolted1.AttachCG.X, boltPosition.Y - 0 * bolted1.AttachCG.Y, -bolted1.tp);
                                    bolt.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    plate1.MergeWith(bolt, true, true);
                                }

                                // For angle sections, the plate and its bolts are turned -45°
                                // about Z.
                                if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                    plate1.Rotate(-Math.PI / 4, Vector3D.AxisZ);
                            }
                            else
                            {
                                offset1 = -beam.Offset1;
                            }

                            // The joint-2 plate follows the same rules as joint 1, except that its
                            // box sits below z = 0.
                            BoltedJoint bolted2 = beam.Joint2 as BoltedJoint;
                            if (bolted2 != null && bolted2.hp != 0 && bolted2.bp != 0 && bolted2.tp != 0)
                            {
                                double plateLength = bolted2.hp;
                                double plateWidth = bolted2.bp;
                                offset2 = bolted2.tp - beam.Offset2;
                                plate2 = Mesh.CreateBox(bolted2.hp, bolted2.bp, bolted2.tp);
                                plate2.Translate(-plateLength / 2 + bolted2.AttachCG.X, -plateWidth / 2 - bolted2.AttachCG.Y, -bolted2.tp);

                                foreach (var boltPosition in bolted2.BoltPositions(beam.Section))
                                {
                                    Mesh bolt = Mesh.CreateCylinder(bolted2.Bolt.Diameter / 2, bolted2.tp + 0.01, 6, Mesh.natureType.Smooth);
                                    bolt.Translate(boltPosition.X - 0 * bolted2.AttachCG.X, boltPosition.Y - 0 * bolted2.AttachCG.Y, -bolted2.tp);
                                    bolt.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    plate2.MergeWith(bolt, true, true);
                                }

                                if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                    plate2.Rotate(-Math.PI / 4, Vector3D.AxisZ);
                            }
                            else
                            {
                                offset2 = -beam.Offset2;
                            }
                            #endregion

                            #region Welded joints
                            Mesh welds1 = null;
                            Mesh welds2 = null;

                            // Web and flange welds for joint 1 are merged into one mesh. Each weld
                            // is shifted by -offset1 - Offset1. When Joint1 is not a bolted joint
                            // with a full plate, offset1 is -Offset1, so the shift is 0.
                            WeldedJoint welded1 = beam.Joint1 as WeldedJoint;
                            if (welded1 != null)
                            {
                                foreach (var weldPosition in welded1.WebWeldPositions(beam.Section, scale1A, scale1B))
                                {
                                    Mesh weld = MeshGenerator.CreateLocalWeld(weldPosition, welded1.aw);
                                    weld.Translate(0, 0, -offset1 - beam.Offset1);
                                    // Joint-1 welds are flipped half a turn about X, then turned a
                                    // quarter turn about Z. Channels get another half turn, and
                                    // angle sections turn a quarter back.
                                    weld.Rotate(Math.PI, Vector3D.AxisX);
                                    weld.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.Channel)
                                        weld.Rotate(Math.PI, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                        weld.Rotate(-Math.PI / 2, Vector3D.AxisZ);

                                    if (welds1 == null)
                                        welds1 = weld;
                                    else
                                        welds1.MergeWith(weld, true, true);
                                }

                                foreach (var weldPosition in welded1.FlangeWeldPositions(beam.Section, scale1A, scale1B))
                                {
                                    Mesh weld = MeshGenerator.CreateLocalWeld(weldPosition, welded1.af);
                                    weld.Translate(0, 0, -offset1 - beam.Offset1);
                                    weld.Rotate(Math.PI, Vector3D.AxisX);
                                    weld.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.Channel)
                                        weld.Rotate(Math.PI, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                        weld.Rotate(-Math.PI / 2, Vector3D.AxisZ);

                                    if (welds1 == null)
                                        welds1 = weld;
                                    else
                                        welds1.MergeWith(weld, true, true);
                                }
                            }

                            // Joint-2 welds are shifted the same way using offset2 but are not
                            // flipped about X. For angle sections they are mirrored in X before
                            // the quarter turn back.
                            WeldedJoint welded2 = beam.Joint2 as WeldedJoint;
                            if (welded2 != null)
                            {
                                foreach (var weldPosition in welded2.WebWeldPositions(beam.Section, scale2A, scale2B))
                                {
                                    Mesh weld = MeshGenerator.CreateLocalWeld(weldPosition, welded2.aw);
                                    weld.Translate(0, 0, -offset2 - beam.Offset2);
                                    weld.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                    {
                                        weld.Scale(-1, 1, 1);
                                        weld.Rotate(-Math.PI / 2, Vector3D.AxisZ);
                                    }

                                    if (welds2 == null)
                                        welds2 = weld;
                                    else
                                        welds2.MergeWith(weld, true, true);
                                }

                                foreach (var weldPosition in welded2.FlangeWeldPositions(beam.Section, scale2A, scale2B))
                                {
                                    Mesh weld = MeshGenerator.CreateLocalWeld(weldPosition, welded2.af);
                                    weld.Translate(0, 0, -offset2 - beam.Offset2);
                                    weld.Rotate(Math.PI / 2, Vector3D.AxisZ);
                                    if (beam.Section.Type == BeamSectionType.EqualAngle || beam.Section.Type == BeamSectionType.UnequalAngle)
                                    {
                                        weld.Scale(-1, 1, 1);
                                        weld.Rotate(-Math.PI / 2, Vector3D.AxisZ);
                                    }

                                    if (welds2 == null)
                                        welds2 = weld;
                                    else
                                        welds2.MergeWith(weld, true, true);
                                }
                            }
                            #endregion

                            #region End planes
                            // Default end planes are perpendicular to DL and placed offset1 inward
                            // from node1 and offset2 inward from node2. The extremity switches
                            // below can replace either plane.
                            Plane plane1 = new Plane(new Point3D(coor1.X + offset1 * beamDir.X, coor1.Y + offset1 * beamDir.Y, coor1.Z + offset1 * beamDir.Z),
                                new Vector3D(elemDL.X, elemDL.Y, elemDL.Z));
                            Plane plane2 = new Plane(new Point3D(coor2.X - offset2 * beamDir.X, coor2.Y - offset2 * beamDir.Y, coor2.Z - offset2 * beamDir.Z),
                                new Vector3D(elemDL.X, elemDL.Y, elemDL.Z));

                            // Extremity1 can replace plane1 with a cut against another beam or
                            // against an anchor plate. When the needed other beam or plate is
                            // missing, the default plane stays.
                            switch (beam.Extremity1)
                            {
                                case BeamExtremity.Back:
                                    {
                                        Beam other = beam.Extremity1Beam;
                                        if (other != null)
                                        {
                                            MediaVector3D otherY, otherZ;
                                            GetGlobalAxis(other, upwards, direction, out otherY, out otherZ, true);
                                            double d1, d2, d3, d4;
                                            GetSectionHalfExtents(other, out d1, out d2, out d3, out d4);
                                            // Four candidate points on the other beam's faces,
                                            // along its Y and Z axes from this node, at the
                                            // distances that GetSectionHalfExtents returns.
                                            MediaPoint3D c1 = new MediaPoint3D(coor1.X + d1 * otherY.X, coor1.Y + d1 * otherY.Y, coor1.Z + d1 * otherY.Z);
                                            MediaPoint3D c2 = new MediaPoint3D(coor1.X + d2 * otherY.X, coor1.Y + d2 * otherY.Y, coor1.Z + d2 * otherY.Z);
                                            MediaPoint3D c3 = new MediaPoint3D(coor1.X + d3 * otherZ.X, coor1.Y + d3 * otherZ.Y, coor1.Z + d3 * otherZ.Z);
                                            MediaPoint3D c4 = new MediaPoint3D(coor1.X + d4 * otherZ.X, coor1.Y + d4 * otherZ.Y, coor1.Z + d4 * otherZ.Z);
                                            // PickExtremePoint chooses one of the four candidates
                                            // relative to the far node, with true for Back. The
                                            // candidates are compared by value, so coinciding
                                            // candidates resolve to the earlier one. For example,
                                            // if c1 equals c2, the cut uses otherY with sign +1.
                                            MediaPoint3D corner = PickExtremePoint(coor2, c1, c2, c3, c4, true);
                                            // c1 and c2 lie along the other beam's Y axis and c3
                                            // and c4 along its Z axis, so the chosen candidate
                                            // fixes the normal of the cut plane. The sign is +1
                                            // for c1 and c3 and -1 for c2 and c4.
                                            MediaVector3D cutNormal = (corner == c1 || corner == c2) ? otherY : otherZ;
                                            int sign = (corner == c1 || corner == c3) ? 1 : -1;
                                            // Back moves the cut plane from the corner by +sign ×
                                            // offset1 along the cut normal.
                                            plane1 = new Plane(new Point3D(corner.X + sign * offset1 * cutNormal.X, corner.Y + sign * offset1 * cutNormal.Y, corner.Z + sign * offset1 * cutNormal.Z),
                                                new Vector3D(cutNormal.X, cutNormal.Y, cutNormal.Z));
                                        }
                                    }
                                    break;

                                case BeamExtremity.Front:
                                    {
                                        Beam other = beam.Extremity1Beam;
                                        if (other != null)
                                        {
                                            MediaVector3D otherY, otherZ;
                                            GetGlobalAxis(other, upwards, direction, out otherY, out otherZ, true);
                                            double d1, d2, d3, d4;
                                            GetSectionHalfExtents(other, out d1, out d2, out d3, out d4);
                                            MediaPoint3D c1 = new MediaPoint3D(coor1.X + d1 * otherY.X, coor1.Y + d1 * otherY.Y, coor1.Z + d1 * otherY.Z);
                                            MediaPoint3D c2 = new MediaPoint3D(coor1.X + d2 * otherY.X, coor1.Y + d2 * otherY.Y, coor1.Z + d2 * otherY.Z);
                                            MediaPoint3D c3 = new MediaPoint3D(coor1.X + d3 * otherZ.X, coor1.Y + d3 * otherZ.Y, coor1.Z + d3 * otherZ.Z);
                                            MediaPoint3D c4 = new MediaPoint3D(coor1.X + d4 * otherZ.X, coor1.Y + d4 * otherZ.Y, coor1.Z + d4 * otherZ.Z);
                                            // Front passes false to PickExtremePoint and moves the
                                            // cut plane the opposite way, by -sign × offset1.
                                            MediaPoint3D corner = PickExtremePoint(coor2, c1, c2, c3, c4, false);
                                            MediaVector3D cutNormal = (corner == c1 || corner == c2) ? otherY : otherZ;
                                            int sign = (corner == c1 || corner == c3) ? 1 : -1;
                                            plane1 = new Plane(new Point3D(corner.X - sign * offset1 * cutNormal.X, corner.Y - sign * offset1 * cutNormal.Y, corner.Z - sign * offset1 * cutNormal.Z),
                                                new Vector3D(cutNormal.X, cutNormal.Y, cutNormal.Z));
                                        }
                                    }
                                    break;

                                case BeamExtremity.Miter:
                                    {
                                        Beam other = beam.Extremity1Beam;
                                        if (other != null)
                                        {
                                            MediaPoint3D farCoor = beam.Node2.Coor;
                                            // otherCoor is the other beam's far end: its Node2
                                            // when it shares Node1 with this beam's Node1,
                                            // otherwise its Node1.
                                            MediaPoint3D otherCoor = (beam.Node1 == other.Node1 ? other.Node2 : other.Node1).Coor;
                                            // The mitre normal is the sum of the unit direction
                                            // from node2 into node1 and the unit direction from
                                            // node1 to the other beam's far end. Example: a
                                            // straight continuation gives a plane perpendicular to
                                            // the beam, and a right-angle joint gives a 45° cut.
                                            // Directions that cancel give a zero sum, and the
                                            // default plane stays.
                                            MediaVector3D toThis = coor1 - farCoor;
                                            MediaVector3D toOther = otherCoor - coor1;
                                            toThis.Normalize();
                                            toOther.Normalize();
                                            Vector3D bisector = new Vector3D(toThis.X + toOther.X, toThis.Y + toOther.Y, toThis.Z + toOther.Z);
                                            if (bisector != null && bisector.Length > 0)
                                                plane1 = new Plane(new Point3D(coor1.X, coor1.Y, coor1.Z), bisector);
                                        }
                                    }
                                    break;

                                case BeamExtremity.Plate:
                                    {
                                        // An anchor plate is searched for on node1 with a 0.001
                                        // tolerance. The cut plane passes through the anchor's
                                        // node, with the local Z axis that GetLocalAxesAtRestraint
                                        // returns as its normal.
                                        AnchorPlate anchor = ModelHelper.FindFirstAnchorPlateOnNode(refModel, elem.Node1, 0.001);
                                        if (anchor != null)
                                        {
                                            MediaVector3D localX = new MediaVector3D();
                                            MediaVector3D localY = new MediaVector3D();
                                            MediaVector3D localZ = new MediaVector3D();
                                            refModel.GetLocalAxesAtRestraint(anchor, out localX, out localY, out localZ);
                                            MediaPoint3D anchorCoor = anchor.Node.Coor;
                                            plane1 = new Plane(new Point3D(anchorCoor.X, anchorCoor.Y, anchorCoor.Z), new Vector3D(localZ.X, localZ.Y, localZ.Z));
                                        }
                                    }
                                    break;
                            }

                            // Extremity2 follows the same rules as Extremity1, using coor2 for the
                            // corners, coor1 as the far point and offset2 as the shift.
                            switch (beam.Extremity2)
                            {
                                case BeamExtremity.Back:
                                    {
                                        Beam other = beam.Extremity2Beam;
                                        if (other != null)
                                        {
                                            MediaVector3D otherY, otherZ;
                                            GetGlobalAxis(other, upwards, direction, out otherY, out otherZ, true);
                                            double d1, d2, d3, d4;
                                            GetSectionHalfExtents(other, out d1, out d2, out d3, out d4);
                                            MediaPoint3D c1 = new MediaPoint3D(coor2.X + d1 * otherY.X, coor2.Y + d1 * otherY.Y, coor2.Z + d1 * otherY.Z);
                                            MediaPoint3D c2 = new MediaPoint3D(coor2.X + d2 * otherY.X, coor2.Y + d2 * otherY.Y, coor2.Z + d2 * otherY.Z);
                                            MediaPoint3D c3 = new MediaPoint3D(coor2.X + d3 * otherZ.X, coor2.Y + d3 * otherZ.Y, coor2.Z + d3 * otherZ.Z);
                                            MediaPoint3D c4 = new MediaPoint3D(coor2.X + d4 * otherZ.X, coor2.Y + d4 * otherZ.Y, coor2.Z + d4 * otherZ.Z);
                                            MediaPoint3D corner = PickExtremePoint(coor1, c1, c2, c3, c4, true);
                                            MediaVector3D cutNormal = (corner == c1 || corner == c2) ? otherY : otherZ;
                                            int sign = (corner == c1 || corner == c3) ? 1 : -1;
                                            plane2 = new Plane(new Point3D(corner.X + sign * offset2 * cutNormal.X, corner.Y + sign * offset2 * cutNormal.Y, corner.Z + sign * offset2 * cutNormal.Z),
                                                new Vector3D(cutNormal.X, cutNormal.Y, cutNormal.Z));
                                        }
                                    }
                                    break;

                                case BeamExtremity.Front:
                                    {
                                        Beam other = beam.Extremity2Beam;
                                        if (other != null)
                                        {
                                            MediaVector3D otherY, otherZ;
                                            GetGlobalAxis(other, upwards, direction, out otherY, out otherZ, true);
                                            double d1, d2, d3, d4;
                                            GetSectionHalfExtents(other, out d1, out d2, out d3, out d4);
                                            MediaPoint3D c1 = new MediaPoint3D(coor2.X + d1 * otherY.X, coor2.Y + d1 * otherY.Y, coor2.Z + d1 * otherY.Z);
                                            MediaPoint3D c2 = new MediaPoint3D(coor2.X + d2 * otherY.X, coor2.Y + d2 * otherY.Y, coor2.Z + d2 * otherY.Z);
                                            MediaPoint3D c3 = new MediaPoint3D(coor2.X + d3 * otherZ.X, coor2.Y + d3 * otherZ.Y, coor2.Z + d3 * otherZ.Z);
                                            MediaPoint3D c4 = new MediaPoint3D(coor2.X + d4 * otherZ.X, coor2.Y + d4 * otherZ.Y, coor2.Z + d4 * otherZ.Z);
                                            MediaPoint3D corner = PickExtremePoint(coor1, c1, c2, c3, c4, false);
                                            MediaVector3D cutNormal = (corner == c1 || corner == c2) ? otherY : otherZ;
                                            int sign = (corner == c1 || corner == c3) ? 1 : -1;
                                            plane2 = new Plane(new Point3D(corner.X - sign * offset2 * cutNormal.X, corner.Y - sign * offset2 * cutNormal.Y, corner.Z - sign * offset2 * cutNormal.Z),
                                                new Vector3D(cutNormal.X, cutNormal.Y, cutNormal.Z));
                                        }
                                    }
                                    break;

                                case BeamExtremity.Miter:
                                    {
                                        Beam other = beam.Extremity2Beam;
                                        if (other != null)
                                        {
                                            MediaPoint3D farCoor = beam.Node1.Coor;
                                            MediaPoint3D otherCoor = (beam.Node2 == other.Node1 ? other.Node2 : other.Node1).Coor;
                                            MediaVector3D toThis = coor2 - farCoor;
                                            MediaVector3D toOther = otherCoor - coor2;
                                            toThis.Normalize();
                                            toOther.Normalize();
                                            Vector3D bisector = new Vector3D(toThis.X + toOther.X, toThis.Y + toOther.Y, toThis.Z + toOther.Z);
                                            if (bisector != null && bisector.Length > 0)
                                                plane2 = new Plane(new Point3D(coor2.X, coor2.Y, coor2.Z), bisector);
                                        }
                                    }
                                    break;

                                case BeamExtremity.Plate:
                                    {
                                        AnchorPlate anchor = ModelHelper.FindFirstAnchorPlateOnNode(refModel, elem.Node2, 0.001);
                                        if (anchor != null)
                                        {
                                            MediaVector3D localX = new MediaVector3D();
                                            MediaVector3D localY = new MediaVector3D();
                                            MediaVector3D localZ = new MediaVector3D();
                                            refModel.GetLocalAxesAtRestraint(anchor, out localX, out localY, out localZ);
                                            MediaPoint3D anchorCoor = anchor.Node.Coor;
                                            plane2 = new Plane(new Point3D(anchorCoor.X, anchorCoor.Y, anchorCoor.Z), new Vector3D(localZ.X, localZ.Y, localZ.Z));
                                        }
                                    }
                                    break;
                            }

                            // A plane whose normal is perpendicular to the beam axis would contain
                            // the axis and could not cap the beam. Within 1e-9 of π/2 or 3π/2, the
                            // default perpendicular cut is restored for that end.
                            double angle1 = Vector3D.AngleBetween((Vector3D)plane1.Equation, beamDir);
                            double angle2 = Vector3D.AngleBetween((Vector3D)plane2.Equation, beamDir);

                            if (Obdanix.Helper.Compare.Equal(Math.Abs(angle1), Math.PI / 2, 1e-9) || Obdanix.Helper.Compare.Equal(Math.Abs(angle1), 3 * Math.PI / 2, 1e-9))
                            {
                                plane1 = new Plane(new Point3D(coor1.X + offset1 * beamDir.X, coor1.Y + offset1 * beamDir.Y, coor1.Z + offset1 * beamDir.Z),
                                    new Vector3D(elemDL.X, elemDL.Y, elemDL.Z));
                            }

                            if (Obdanix.Helper.Compare.Equal(Math.Abs(angle2), Math.PI / 2, 1e-9) || Obdanix.Helper.Compare.Equal(Math.Abs(angle2), 3 * Math.PI / 2, 1e-9))
                            {
                                plane2 = new Plane(new Point3D(coor2.X - offset2 * beamDir.X, coor2.Y - offset2 * beamDir.Y, coor2.Z - offset2 * beamDir.Z),
                                    new Vector3D(elemDL.X, elemDL.Y, elemDL.Z));
                            }

                            // Both cut planes are moved into the local frame, because
                            // CreateLocalBeamMesh works there and the finished mesh is moved back
                            // by toGlobal.
                            plane1.TransformBy(toLocal);
                            plane2.TransformBy(toLocal);
                            #endregion

                            Mesh meshBeam = MeshGenerator.CreateLocalBeamMesh(elem.Node1.Coor, elem.Node2.Coor, beam.Section, plane1, plane2, 16);
                            meshBeam.TransformBy(toGlobal);
                            meshBeam.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, meshBeam);

                            // A cable gets its own material, named by the element's unique name.
                            // It overlays a 1D bitmap of the fill colour with m_PatternBitmap.
                            // When Transparency is below 255, the material also gets
                            // m_AlphaMapBitmap.
                            if (beam.IsCable)
                            {
                                string materialName = ModelHelper.GetElementUniqueName(elem);
                                Bitmap cableBitmap = Obdanix.Helper.WPFUtils.OverlayBitmaps(Get1DBitmapFrom1Color(color), m_PatternBitmap);
                                m_MainScene.Materials.Add(materialName, cableBitmap);
                                if (Transparency < 255)
                                    m_MainScene.Materials[materialName].AlphaMapImage = m_AlphaMapBitmap;

                                double angleXY = 0;
                                double angleZ = 0;
                                // angleXY and angleZ from GetXDirToVectorAngles turn the mesh
                                // before the cylindrical mapping is applied. The same angles are
                                // applied again, in reverse order about the mirrored axes,
                                // afterwards. The texture repeats per unit length through the 1 /
                                // length scale.
                                Obdanix.Helper.Geometry.GetXDirToVectorAngles(elem.DL, refModel.ZVertical, out angleXY, out angleZ);

                                if (refModel.ZVertical)
                                {
                                    meshBeam.Rotate(-angleXY, upwards);
                                    meshBeam.Rotate(Math.PI / 2 - angleZ, Vector3D.AxisY);
                                    meshBeam.ApplyMaterial(materialName, textureMappingType.Cylindrical, 1 / elemDL.Length, 1 / elemDL.Length);
                                    meshBeam.Rotate(Math.PI / 2 - angleZ, Vector3D.AxisMinusY);
                                    meshBeam.Rotate(-angleXY, direction);
                                }
                                else
                                {
                                    meshBeam.Rotate(Math.PI / 2 - angleXY, upwards);
                                    meshBeam.Rotate(-angleZ, Vector3D.AxisX);
                                    meshBeam.ApplyMaterial(materialName, textureMappingType.Cylindrical, 1 / elemDL.Length, 1 / elemDL.Length);
                                    meshBeam.Rotate(-angleZ, Vector3D.AxisMinusX);
                                    meshBeam.Rotate(Math.PI / 2 - angleXY, direction);
                                }
                            }
                            else
                            {
                                // Cables skip ApplyColorTextureToMesh, so their texture colour comes only
                                // from the material.
                                ApplyColorTextureToMesh(refModel, elem, upwards, direction, meshBeam, color);
                            }

                            // The beam is added before its plates and welds, so those follow it in
                            // the scene's entity list.
                            m_MainScene.Entities.Add(meshBeam, layer, color);

                            if (plate1 != null)
                            {
                                // ProjectPointOnPlane returns a z value on the local cut plane.
                                // Points over (0,0), (1,0) and (0,1) define that plane, and
                                // Align3D from XY lays the plate flat on a slanted cut before
                                // toGlobal places it.
                                Plane localPlane1 = new Plane(new Point3D(0, 0, MeshGenerator.ProjectPointOnPlane(0, 0, plane1)),
                                    new Point3D(1, 0, MeshGenerator.ProjectPointOnPlane(1, 0, plane1)),
                                    new Point3D(0, 1, MeshGenerator.ProjectPointOnPlane(0, 1, plane1)));
                                plate1.TransformBy(new Align3D(xyPlane, localPlane1));
                                plate1.TransformBy(toGlobal);
                                // Plate entities carry the joint, not the beam, as EntityData and
                                // in the entity map, so picking a plate resolves to the joint.
                                plate1.EntityData = beam.Joint1;
                                ModelHelper.AddObjectsToEntityMap(beam.Joint1, plate1);
                                // HiddenString(172) is used as the material whenever Transparency
                                // is not 255, and HiddenString(152) when it is opaque. Plates are
                                // drawn Orange whatever the element's colour.
                                if (Transparency != 255)
                                    plate1.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(172), textureMappingType.Cubic, 1, 1);
                                else
                                    plate1.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(152), textureMappingType.Cubic, 1, 1);
                                m_MainScene.Entities.Add(plate1, layer, Color.Orange);
                            }

                            if (plate2 != null)
                            {
                                Plane localPlane2 = new Plane(new Point3D(0, 0, MeshGenerator.ProjectPointOnPlane(0, 0, plane2)),
                                    new Point3D(1, 0, MeshGenerator.ProjectPointOnPlane(1, 0, plane2)),
                                    new Point3D(0, 1, MeshGenerator.ProjectPointOnPlane(0, 1, plane2)));
                                plate2.TransformBy(new Align3D(xyPlane, localPlane2));
                                plate2.TransformBy(toGlobal);
                                plate2.EntityData = beam.Joint2;
                                ModelHelper.AddObjectsToEntityMap(beam.Joint2, plate2);
                                if (Transparency != 255)
                                    plate2.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(172), textureMappingType.Cubic, 1, 1);
                                else
                                    plate2.ApplyMaterial(TokenizerProcessDescriptor.HiddenString(152), textureMappingType.Cubic, 1, 1);
                                m_MainScene.Entities.Add(plate2, layer, Color.Orange);
                            }

                            // Welds are placed on their end's cut plane the same way as plates.
                            // They are drawn DarkGray with no material and are mapped to the
                            // joint.
                            if (welds1 != null)
                            {
                                Plane localPlane1 = new Plane(new Point3D(0, 0, MeshGenerator.ProjectPointOnPlane(0, 0, plane1)),
                                    new Point3D(1, 0, MeshGenerator.ProjectPointOnPlane(1, 0, plane1)),
                                    new Point3D(0, 1, MeshGenerator.ProjectPointOnPlane(0, 1, plane1)));
                                welds1.TransformBy(new Align3D(xyPlane, localPlane1));
                                welds1.TransformBy(toGlobal);
                                welds1.EntityData = beam.Joint1;
                                ModelHelper.AddObjectsToEntityMap(beam.Joint1, welds1);
                                m_MainScene.Entities.Add(welds1, layer, Color.DarkGray);
                            }

                            if (welds2 != null)
                            {
                                Plane localPlane2 = new Plane(new Point3D(0, 0, MeshGenerator.ProjectPointOnPlane(0, 0, plane2)),
                                    new Point3D(1, 0, MeshGenerator.ProjectPointOnPlane(1, 0, plane2)),
                                    new Point3D(0, 1, MeshGenerator.ProjectPointOnPlane(0, 1, plane2)));
                                welds2.TransformBy(new Align3D(xyPlane, localPlane2));
                                welds2.TransformBy(toGlobal);
                                welds2.EntityData = beam.Joint2;
                                ModelHelper.AddObjectsToEntityMap(beam.Joint2, welds2);
                                m_MainScene.Entities.Add(welds2, layer, Color.DarkGray);
                            }
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            // In line mode a beam is a single TexturedLine coloured through
                            // ApplyElementLineColor. No joints, plates or cuts are drawn.
                            TexturedLine textSquare = new TexturedLine(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                            textSquare.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, textSquare);
                            ApplyElementLineColor(elem, textSquare, lineColor);
                            m_MainScene.Entities.Add(textSquare, layer);
                        }
                        break;
                }
                return;
            }
            else if (typeName == TokenizerProcessDescriptor.HiddenString(28))
            {
                // This type draws as a plain 32-slice cylinder, or as a single Line in lineColor
                // in line mode.
                switch (drawStyle)
                {
                    case DrawStyle.ColoredMesh:
                        {
                            Mesh mesh = Mesh.CreateCylinder(elem.Diameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                            mesh.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, mesh);
                            ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                            m_MainScene.Entities.Add(mesh, layer, color);
                        }
                        break;

                    case DrawStyle.ColoredLine:
                        {
                            Line line = new Line(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                            line.EntityData = elem;
                            ModelHelper.AddObjectsToEntityMap(elem, line);
                            m_MainScene.Entities.Add(line, layer, lineColor);
                        }
                        break;
                }
                return;
            }

            // Any type not matched above gets a plain Line in line mode or a thin cylinder in mesh
            // mode.
            switch (drawStyle)
            {
                case DrawStyle.ColoredLine:
                    {
                        Line line = new Line(coor1.X, coor1.Y, coor1.Z, coor2.X, coor2.Y, coor2.Z);
                        line.EntityData = elem;
                        ModelHelper.AddObjectsToEntityMap(elem, line);
                        m_MainScene.Entities.Add(line, layer, lineColor);
                    }
                    break;

                case DrawStyle.ColoredMesh:
                    {
                        // This check measures the node coordinates rather than DL. When it fails,
                        // it shows a message built from HiddenString(184) and both node names, and
                        // draws nothing.
                        if (Obdanix.Helper.Geometry.Distance(elem.Node1.Coor, elem.Node2.Coor) <= minLength)
                        {
                            System.Windows.MessageBox.Show(string.Format(TokenizerProcessDescriptor.HiddenString(184), elem.Node1.Name, elem.Node2.Name));
                            return;
                        }

                        // The fallback cylinder uses defaultDiameter, so its radius is about
                        // 0.0005 whatever the element's own size.
                        Mesh mesh = Mesh.CreateCylinder(defaultDiameter / 2, start, end, 32, Mesh.natureType.ColorSmooth);
                        mesh.EntityData = elem;
                        ModelHelper.AddObjectsToEntityMap(elem, mesh);
                        ApplyColorTextureToMesh(refModel, elem, upwards, direction, mesh, color);
                        m_MainScene.Entities.Add(mesh, layer, color);
                    }
                    break;
            }
        }
        #endregion
    }
}
