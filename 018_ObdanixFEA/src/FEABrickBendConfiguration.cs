/*
 * Builds a solid finite-element model of a pipe bend with straight extensions at both ends,
 * exports its geometry and writes the meshing script for it. Build clears the owner's design and
 * the group list, sweeps four quarter sections of the pipe wall along the bend's centre arc,
 * extrudes them at each end, and registers named groups and group containers. FillDimensions reads
 * m_CenterArc, m_BendCenter and m_Extend, which only Build sets, so Build must run first.
 * WriteGeoFile calls Build itself, then writes an IGES file and a script with the groups and
 * element counts. Solver export and result loading pass the bend and extension length to
 * base-class 3D helpers.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Serialization;
using Obdanix.Helper;
using System.IO;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    /// <summary>Configuration for Brick elements FEA entities for bends</summary>
    public class FEABrickBendConfiguration : FEACommonConfiguration
    {
        /// <summary>
        /// Source of all geometry: nodes, direction vectors, radius, diameter, wall thickness,
        /// angle and material. The two-argument constructor leaves it unset, yet Build,
        /// FillDimensions and the export and result methods all read it.
        /// </summary>
        private Bend m_Bend;
        /// <summary>
        /// Length of each straight extension, read from the properties page on every Build. The
        /// mesh counts in WriteGeoFile multiply it by 1000 before dividing by the mesh size, like
        /// the radius and diameter.
        /// </summary>
        private double m_Extend;
        /// <summary>
        /// Centre of the bend arc. It is the arc centre, the pivot that turns start extensions into
        /// end extensions, and the origin of the dimension planes.
        /// </summary>
        private Point3D m_BendCenter;
        /// <summary>
        /// Centre line of the bend from the start node to the end node with radius m_Bend.Radius.
        /// It is the sweep path in Build and the reference of the radial dimension.
        /// </summary>
        private devDept.Eyeshot.Entities.Arc m_CenterArc;

        /// <summary>Constructor for FEABrickBendConfiguration</summary>
        public FEABrickBendConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
        {
            // Sets no bend and creates no pages.
            ;
        }

        /// <summary>A solid model of a bend.</summary>
        public FEABrickBendConfiguration(FEABaseTemplate aTemplate, string aName, Bend aBend) : base(aTemplate, aName)
        {
            // The properties page and the brick mesh page built here are the types Build,
            // WriteGeoFile and the report methods cast propertiesPage and meshDefinitionPage to,
            // so other page types would make those casts throw.
            m_Bend = aBend;
            CreatePages(new FEABendPropertiesPage(aTemplate.onPropertyChanged), new FEABrickMeshDefinitionPage(aTemplate.onMeshing));
        }

        /// <summary>Builds all necessary geometrical data for the FEA model</summary>
        public override bool Build(bool aFirstPass)
        {
            // Property pairs passed to AddGroup; one instance is reused and cleared before the
            // next set of groups.
            Dictionary<string, string> 
                lNewEntry;
            double lValue;

            // Clearing the design and the group list makes every call rebuild from scratch;
            // without it, repeated builds would stack duplicate solids and groups.
            owner.design.Focus();
            owner.design.Clear();
            groups.Clear();

            lNewEntry = new Dictionary<string, string>();
            lValue = 0.2;

            // The extension is read from the page and then written back to it.
            m_Extend = ((FEABendPropertiesPage)propertiesPage).GetExtend();
            ((FEABendPropertiesPage)propertiesPage).SetValues(m_Extend);

            var lCenter = ModelHelper.CalculateBendCenter(m_Bend);
            m_BendCenter = new Point3D(lCenter.X, lCenter.Y, lCenter.Z);

            // Start and end of the bend
            Point3D lStart = new Point3D(m_Bend.Node1.Coor.X, m_Bend.Node1.Coor.Y, m_Bend.Node1.Coor.Z);
            Point3D lEnd = new Point3D(m_Bend.Node2.Coor.X, m_Bend.Node2.Coor.Y, m_Bend.Node2.Coor.Z);

            // DL1 and DL2 are the bend directions at the start and end nodes. DL1 is the
            // section-plane normal, and their cross product is the axis that turns the start
            // extensions onto the end.
            Vector3D lDir1 = new Vector3D(m_Bend.DL1.X, m_Bend.DL1.Y, m_Bend.DL1.Z);
            Vector3D lDir2 = new Vector3D(m_Bend.DL2.X, m_Bend.DL2.Y, m_Bend.DL2.Z);

            // Unit vector against DL1, pointing away from the bend at the start node; lEndNormal
            // follows DL2 and points away at the end node. Both extrusions therefore run outward.
            Vector3D lStartNormal = new Vector3D(-m_Bend.DL1.X, -m_Bend.DL1.Y, -m_Bend.DL1.Z);
            lStartNormal.Normalize();
            Vector3D lEndNormal = new Vector3D(m_Bend.DL2.X, m_Bend.DL2.Y, m_Bend.DL2.Z);
            lEndNormal.Normalize();

            // The plane through centre, start and end holds the arc, which runs from the start
            // node to the end node at the bend radius.
            m_CenterArc = new devDept.Eyeshot.Entities.Arc(new Plane(m_BendCenter, lStart, lEnd), m_BendCenter, m_Bend.Radius, lStart, lEnd, false);

            // Quarter of the cross-section at the start of the bend
            Plane lSectionPlane = new Plane(lStart, lDir1);
            // Outer and inner quarter arcs, 0 to π/2, of the pipe wall in the start section. For
            // diameter 0.2 and thickness 0.01 the radii are 0.1 and 0.09.
            GArc lArc1 = new GArc(lSectionPlane, new Point2D(0, 0), m_Bend.Diameter / 2, 0, Math.PI / 2);
            GArc lArc2 = new GArc(lSectionPlane, new Point2D(0, 0), (m_Bend.Diameter / 2) - m_Bend.Thickness, 0, Math.PI / 2);
            // Reversing the inner arc lets outer arc, line, inner arc and line join end to end
            // into one closed loop for the region.
            lArc2.Reverse();
            GLine lLine3 = new GLine(lArc1.EndPoint, lArc2.StartPoint);
            GLine lLine4 = new GLine(lArc2.EndPoint, lArc1.StartPoint);
            CompositeCurve lComp1 = new CompositeCurve(new IGCurve[] { lArc1, lLine3, lArc2, lLine4 });
            Region lRegion1 = new Region(lComp1);

            // Each copy is cloned from the previous one and turned a further 90° about the pipe
            // axis at the start node, giving quarters at 0°, 90°, 180° and 270°. The wall is thus
            // four solids whose shared faces lie on two planes through the axis.
            Region lRegion2 = (Region)lRegion1.Clone();
            lRegion2.Rotate(Math.PI / 2, lStartNormal, lStart);

            Region lRegion3 = (Region)lRegion2.Clone();
            lRegion3.Rotate(Math.PI / 2, lStartNormal, lStart);

            Region lRegion4 = (Region)lRegion3.Clone();
            lRegion4.Rotate(Math.PI / 2, lStartNormal, lStart);

            // Quarters swept along the bend centerline
            Brep lBrep1 = lRegion1.SweepAsBrep(m_CenterArc, 0.01, sweepMethodType.RotationMinimizing);
            Brep lBrep2 = lRegion2.SweepAsBrep(m_CenterArc, 0.01, sweepMethodType.RotationMinimizing);
            Brep lBrep3 = lRegion3.SweepAsBrep(m_CenterArc, 0.01, sweepMethodType.RotationMinimizing);
            Brep lBrep4 = lRegion4.SweepAsBrep(m_CenterArc, 0.01, sweepMethodType.RotationMinimizing);

            // Every solid in this method gets EntityData 1 and the same colour.
            lBrep1.EntityData = 1;
            owner.design.Entities.Add(lBrep1, WPFUtils.GetMapColor(lValue));
            lBrep2.EntityData = 1;
            owner.design.Entities.Add(lBrep2, WPFUtils.GetMapColor(lValue));
            lBrep3.EntityData = 1;
            owner.design.Entities.Add(lBrep3, WPFUtils.GetMapColor(lValue));
            lBrep4.EntityData = 1;
            owner.design.Entities.Add(lBrep4, WPFUtils.GetMapColor(lValue));

            // Straight extensions at the start of the bend
            Brep lExtBrep1 = lRegion1.ExtrudeAsBrep(lStartNormal.X * m_Extend, lStartNormal.Y * m_Extend, lStartNormal.Z * m_Extend);
            Brep lExtBrep2 = lRegion2.ExtrudeAsBrep(lStartNormal.X * m_Extend, lStartNormal.Y * m_Extend, lStartNormal.Z * m_Extend);
            Brep lExtBrep3 = lRegion3.ExtrudeAsBrep(lStartNormal.X * m_Extend, lStartNormal.Y * m_Extend, lStartNormal.Z * m_Extend);
            Brep lExtBrep4 = lRegion4.ExtrudeAsBrep(lStartNormal.X * m_Extend, lStartNormal.Y * m_Extend, lStartNormal.Z * m_Extend);

            lExtBrep1.EntityData = 1;
            owner.design.Entities.Add(lExtBrep1, WPFUtils.GetMapColor(lValue));
            lExtBrep2.EntityData = 1;
            owner.design.Entities.Add(lExtBrep2, WPFUtils.GetMapColor(lValue));
            lExtBrep3.EntityData = 1;
            owner.design.Entities.Add(lExtBrep3, WPFUtils.GetMapColor(lValue));
            lExtBrep4.EntityData = 1;
            owner.design.Entities.Add(lExtBrep4, WPFUtils.GetMapColor(lValue));

            // Straight extensions at the end of the bend
            lExtBrep1 = (Brep)lExtBrep1.Clone();
            lExtBrep1.Rotate(m_Bend.Angle, Vector3D.Cross(lDir1, lDir2), m_BendCenter);
            lExtBrep1.Translate(lEndNormal.X * m_Extend, lEndNormal.Y * m_Extend, lEndNormal.Z * m_Extend);

            lExtBrep2 = (Brep)lExtBrep2.Clone();
            lExtBrep2.Rotate(m_Bend.Angle, Vector3D.Cross(lDir1, lDir2), m_BendCenter);
            lExtBrep2.Translate(lEndNormal.X * m_Extend, lEndNormal.Y * m_Extend, lEndNormal.Z * m_Extend);

            lExtBrep3 = (Brep)lExtBrep3.Clone();
            lExtBrep3.Rotate(m_Bend.Angle, Vector3D.Cross(lDir1, lDir2), m_BendCenter);
            lExtBrep3.Translate(lEndNormal.X * m_Extend, lEndNormal.Y * m_Extend, lEndNormal.Z * m_Extend);

            lExtBrep4 = (Brep)lExtBrep4.Clone();
            lExtBrep4.Rotate(m_Bend.Angle, Vector3D.Cross(lDir1, lDir2), m_BendCenter);
            lExtBrep4.Translate(lEndNormal.X * m_Extend, lEndNormal.Y * m_Extend, lEndNormal.Z * m_Extend);

            lExtBrep1.EntityData = 1;
            owner.design.Entities.Add(lExtBrep1, WPFUtils.GetMapColor(lValue));
            lExtBrep2.EntityData = 1;
            owner.design.Entities.Add(lExtBrep2, WPFUtils.GetMapColor(lValue));
            lExtBrep3.EntityData = 1;
            owner.design.Entities.Add(lExtBrep3, WPFUtils.GetMapColor(lValue));
            lExtBrep4.EntityData = 1;
            owner.design.Entities.Add(lExtBrep4, WPFUtils.GetMapColor(lValue));

            // Steps the colour value to 0.3 for the start axis line.
            lValue += 0.1;
            // The bend's material name is stored under a translated key on a hidden, disabled
            // group listing ids 1 to 12.
            lNewEntry.Add(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1084)), m_Bend.Material.Name);
            FEAGroup lGroup = AddGroup(StrategyVisitorWrapper.HiddenString(2204), StrategyVisitorWrapper.HiddenString(2568), lNewEntry, new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });
            lGroup.visible = false; // Internal.
            lGroup.enable = false;

            // The remaining groups get no properties, so the shared dictionary is emptied first.
            lNewEntry.Clear();
            // The id lists are fixed literals and are not derived from the solids above, so they
            // match the model only while Build keeps producing the same geometry. These twenty
            // groups form five blocks of four names: 2572–2584, 2588–2600, 2604–2616, 2620–2632
            // and 2636–2648.
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2572), lNewEntry, false, new int[] { 25 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2576), lNewEntry, false, new int[] { 29 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2580), lNewEntry, false, new int[] { 33 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2584), lNewEntry, false, new int[] { 36 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2588), lNewEntry, false, new int[] { 41 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2592), lNewEntry, false, new int[] { 45 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2596), lNewEntry, false, new int[] { 49 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2600), lNewEntry, false, new int[] { 52 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2604), lNewEntry, false, new int[] { 3, 23, 39 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2608), lNewEntry, false, new int[] { 8, 27, 43 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2612), lNewEntry, false, new int[] { 13, 31, 47 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2616), lNewEntry, false, new int[] { 18, 35, 51 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2620), lNewEntry, false, new int[] { 1 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2624), lNewEntry, false, new int[] { 7 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2628), lNewEntry, false, new int[] { 12 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2632), lNewEntry, false, new int[] { 17 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2636), lNewEntry, false, new int[] { 21, 37 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2640), lNewEntry, false, new int[] { 26, 42 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2644), lNewEntry, false, new int[] { 30, 46 });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2648), lNewEntry, false, new int[] { 34, 50 });

            // Each of these groups also records two names from the first block as an intersection:
            // 2572 with 2584, 2576 with 2580, 2580 with 2584 and 2572 with 2576.
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2652), lNewEntry, false, new int[] { 2, 22, 38 }).subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2584) });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2656), lNewEntry, false, new int[] { 9, 28, 44 }).subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2580) });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2660), lNewEntry, false, new int[] { 14, 32, 48 }).subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2584) });
            AddGroup(StrategyVisitorWrapper.HiddenString(1088), StrategyVisitorWrapper.HiddenString(2664), lNewEntry, false, new int[] { 4, 24, 40 }).subGroupsIntersection.AddRange(new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2576) });

            // Axis lines at both ends of the model
            double lAxisLength = 0.02;
            Point3D lStartAxisPoint = new Point3D(m_Bend.Node1.Coor.X + lStartNormal.X * m_Extend,
                m_Bend.Node1.Coor.Y + lStartNormal.Y * m_Extend,
                m_Bend.Node1.Coor.Z + lStartNormal.Z * m_Extend);
            Point3D lEndAxisPoint = new Point3D(m_Bend.Node2.Coor.X + lEndNormal.X * m_Extend,
                m_Bend.Node2.Coor.Y + lEndNormal.Y * m_Extend,
                m_Bend.Node2.Coor.Z + lEndNormal.Z * m_Extend);
            // Scaling has to follow the axis-point calculation, which needs the normals still at
            // unit length.
            lStartNormal *= lAxisLength;
            lEndNormal *= lAxisLength;

            Line lStartLine = FEAGraphic.CreateLine(29, lStartAxisPoint.X, lStartAxisPoint.Y, lStartAxisPoint.Z,
                lStartAxisPoint.X + lStartNormal.X, lStartAxisPoint.Y + lStartNormal.Y, lStartAxisPoint.Z + lStartNormal.Z);
            owner.design.Entities.Add(lStartLine, WPFUtils.GetMapColor(lValue));
            lValue += 0.1;

            lNewEntry.Clear();
            // This overload takes no boolean flag; the groups hold ids 145 and 146, one for each
            // axis line.
            AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2668), lNewEntry, new int[] { 145 });
            Line lEndLine = FEAGraphic.CreateLine(30, lEndAxisPoint.X, lEndAxisPoint.Y, lEndAxisPoint.Z,
                lEndAxisPoint.X + lEndNormal.X, lEndAxisPoint.Y + lEndNormal.Y, lEndAxisPoint.Z + lEndNormal.Z);
            owner.design.Entities.Add(lEndLine, WPFUtils.GetMapColor(lValue));
            lValue += 0.1;

            lNewEntry.Clear();
            AddGroup(StrategyVisitorWrapper.HiddenString(1112), StrategyVisitorWrapper.HiddenString(2672), lNewEntry, new int[] { 146 });

            // Each container takes the same position from each of the five blocks: the first
            // names, then the second, third and fourth.
            AddGroupContainer(StrategyVisitorWrapper.HiddenString(2676), new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2588), StrategyVisitorWrapper.HiddenString(2604), StrategyVisitorWrapper.HiddenString(2620), StrategyVisitorWrapper.HiddenString(2636) });
            AddGroupContainer(StrategyVisitorWrapper.HiddenString(2680), new string[] { StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2592), StrategyVisitorWrapper.HiddenString(2608), StrategyVisitorWrapper.HiddenString(2624), StrategyVisitorWrapper.HiddenString(2640) });
            AddGroupContainer(StrategyVisitorWrapper.HiddenString(2684), new string[] { StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2596), StrategyVisitorWrapper.HiddenString(2612), StrategyVisitorWrapper.HiddenString(2628), StrategyVisitorWrapper.HiddenString(2644) });
            AddGroupContainer(StrategyVisitorWrapper.HiddenString(2688), new string[] { StrategyVisitorWrapper.HiddenString(2584), StrategyVisitorWrapper.HiddenString(2600), StrategyVisitorWrapper.HiddenString(2616), StrategyVisitorWrapper.HiddenString(2632), StrategyVisitorWrapper.HiddenString(2648) });

            // Each colour container holds one whole block of four names, and all five are
            // disabled.
            AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2692), new string[] { StrategyVisitorWrapper.HiddenString(2572), StrategyVisitorWrapper.HiddenString(2576), StrategyVisitorWrapper.HiddenString(2580), StrategyVisitorWrapper.HiddenString(2584) }).enable = false;
            AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2696), new string[] { StrategyVisitorWrapper.HiddenString(2588), StrategyVisitorWrapper.HiddenString(2592), StrategyVisitorWrapper.HiddenString(2596), StrategyVisitorWrapper.HiddenString(2600) }).enable = false;
            AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2700), new string[] { StrategyVisitorWrapper.HiddenString(2604), StrategyVisitorWrapper.HiddenString(2608), StrategyVisitorWrapper.HiddenString(2612), StrategyVisitorWrapper.HiddenString(2616) }).enable = false;
            AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2704), new string[] { StrategyVisitorWrapper.HiddenString(2620), StrategyVisitorWrapper.HiddenString(2624), StrategyVisitorWrapper.HiddenString(2628), StrategyVisitorWrapper.HiddenString(2632) }).enable = false;
            AddGroupColorContainer(StrategyVisitorWrapper.HiddenString(2564), new string[] { StrategyVisitorWrapper.HiddenString(2636), StrategyVisitorWrapper.HiddenString(2640), StrategyVisitorWrapper.HiddenString(2644), StrategyVisitorWrapper.HiddenString(2648) }).enable = false;

            return true;
        }

        /// <summary>Fills dimensions for this FEA configuration</summary>
        public override void FillDimensions(EntityList aEntityList)
        {
            // When CreateModel(180) returns false, no dimensions are added.
            if (!StrategyVisitorWrapper.CreateModel(180))
                return;

            Point3D lDimStart = new Point3D(m_Bend.Node1.Coor.X, m_Bend.Node1.Coor.Y, m_Bend.Node1.Coor.Z);
            Point3D lDimEnd = new Point3D(m_Bend.Node2.Coor.X, m_Bend.Node2.Coor.Y, m_Bend.Node2.Coor.Z);

            // Dividing by the vector length turns DL1 and DL2 into unit directions, so these
            // points lie m_Extend back from the start node and m_Extend beyond the end node, the
            // same ends Build gives the extensions.
            Point3D lDimStart1 = new Point3D(m_Bend.Node1.Coor.X - m_Bend.DL1.X * m_Extend / m_Bend.DL1.Length,
                m_Bend.Node1.Coor.Y - m_Bend.DL1.Y * m_Extend / m_Bend.DL1.Length,
                m_Bend.Node1.Coor.Z - m_Bend.DL1.Z * m_Extend / m_Bend.DL1.Length);

            Point3D lDimEnd1 = new Point3D(m_Bend.Node2.Coor.X + m_Bend.DL2.X * m_Extend / m_Bend.DL2.Length,
                m_Bend.Node2.Coor.Y + m_Bend.DL2.Y * m_Extend / m_Bend.DL2.Length,
                m_Bend.Node2.Coor.Z + m_Bend.DL2.Z * m_Extend / m_Bend.DL2.Length);

            // Dimension offset of 0.015 in model units.
            double lOffset = 15.0 / 1000.0;

            // Arrow dimension for the bend radius
            var lRadialDin = new RadialDim(m_CenterArc, m_BendCenter, lOffset);
            lRadialDin.ArrowsLocation = devDept.Eyeshot.Entities.elementPositionType.Outside;
            lRadialDin.TrimLeader = true;
            aEntityList.Add(lRadialDin);

            // Straight extension at the start of the bend
            Vector3D lVerticalVector = new Vector3D(lDimStart.X - m_BendCenter.X, lDimStart.Y - m_BendCenter.Y,
                lDimStart.Z - m_BendCenter.Z);
            lVerticalVector.Normalize();
            lVerticalVector *= m_Bend.Radius * 0.9;

            Point3D lTextPoint = new Point3D((lDimStart.X + lDimStart1.X) / 2 + lVerticalVector.X,
                (lDimStart.Y + lDimStart1.Y) / 2 + lVerticalVector.Y,
                (lDimStart.Z + lDimStart1.Z) / 2 + lVerticalVector.Z);

            // The plane through the bend centre spanned by −DL1 and −DL2 is the bend plane; the
            // start length and the angle are drawn in it.
            Vector3D lDirX = new Vector3D(-m_Bend.DL1.X, -m_Bend.DL1.Y, -m_Bend.DL1.Z);
            lDirX.Normalize();
            Vector3D lDirY = new Vector3D(-m_Bend.DL2.X, -m_Bend.DL2.Y, -m_Bend.DL2.Z);
            lDirY.Normalize();

            Plane lDimPlane = new Plane(m_BendCenter, lDirX, lDirY);
            LinearDim lArrowLinear = new LinearDim(lDimPlane, lDimStart, lDimStart1, lTextPoint, lOffset);
            aEntityList.Add(lArrowLinear);

            // Angle of the bend
            Vector3D lMiddleVector = new Vector3D(m_Bend.Node3.Coor.X - m_BendCenter.X, m_Bend.Node3.Coor.Y - m_BendCenter.Y,
                m_Bend.Node3.Coor.Z - m_BendCenter.Z);
            lMiddleVector.Normalize();
            lMiddleVector *= lVerticalVector.Length * 0.5;

            lTextPoint = new Point3D(m_Bend.Node3.Coor.X + lMiddleVector.X, m_Bend.Node3.Coor.Y + lMiddleVector.Y,
                m_Bend.Node3.Coor.Z + lMiddleVector.Z);

            // Angle from the start node to the end node; hiding the extension lines leaves only
            // the arc and text.
            AngularDim lLinAngArrow = new AngularDim(lDimPlane, lDimStart, lDimEnd, lTextPoint, lOffset);
            lLinAngArrow.ShowExtLine1 = false;
            lLinAngArrow.ShowExtLine2 = false;
            aEntityList.Add(lLinAngArrow);

            // Straight extension at the end of the bend
            Vector3D lHorizontalVector = new Vector3D(lDimEnd.X - m_BendCenter.X, lDimEnd.Y - m_BendCenter.Y,
                lDimEnd.Z - m_BendCenter.Z);
            lHorizontalVector.Normalize();
            lHorizontalVector *= m_Bend.Radius * 0.9;

            lTextPoint = new Point3D((lDimEnd.X + lDimEnd1.X) / 2 + lHorizontalVector.X,
                (lDimEnd.Y + lDimEnd1.Y) / 2 + lHorizontalVector.Y,
                (lDimEnd.Z + lDimEnd1.Z) / 2 + lHorizontalVector.Z);

            // This plane is spanned by −DL2 and DL1, which also lie in the bend plane.
            lDirX = new Vector3D(-m_Bend.DL2.X, -m_Bend.DL2.Y, -m_Bend.DL2.Z);
            lDirX.Normalize();
            lDirY = new Vector3D(m_Bend.DL1.X, m_Bend.DL1.Y, m_Bend.DL1.Z);
            lDirY.Normalize();

            LinearDim lArrowLinear1 = new LinearDim(new Plane(m_BendCenter, lDirX, lDirY), lDimEnd, lDimEnd1, lTextPoint, lOffset);
            aEntityList.Add(lArrowLinear1);
        }

        /// <summary>This method exports the geometry and creates the meshing script for the FEA model</summary>
        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            double lMeshSize;
            int lThicknessNumber;
            string lGeometryFile, lFirstOutputFile, lSecondOutputFile;
            StreamWriter lWriter;
            double lBiasOption;
            double lCircumferentialNumber, lBendNumber, lExtendNumber;
            double lBiasMultiplier;

            // Rebuilding first puts the current page values into the design and group list that
            // are written below; Build does not read aFirstPass.
            Build(aFirstPass);

            lMeshSize = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetMeshSize();
            lThicknessNumber = ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetThicknessNumber();

            // All three files sit beside aFilename with their extensions changed.
            lGeometryFile = System.IO.Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
            lFirstOutputFile = System.IO.Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1168));
            lSecondOutputFile = System.IO.Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(888));

            // Remove the files of a previous run
            if (File.Exists(lGeometryFile))
                File.Delete(lGeometryFile);
            if (File.Exists(lFirstOutputFile))
                File.Delete(lFirstOutputFile);
            if (File.Exists(lSecondOutputFile))
                File.Delete(lSecondOutputFile);
            if (File.Exists(aFilename))
                File.Delete(aFilename);

            // Writes every entity in the design, axis lines included, to the geometry file the
            // script refers to.
            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed, false, true, false), lGeometryFile).DoWork();

            // Opened with append false, so the script is always rewritten from the start.
            lWriter = new StreamWriter(aFilename, false);
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1172));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1176));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1180));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1184));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1188));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1192));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1196));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1200));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1204));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1208));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1212));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2708));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2712));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1220));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1224));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2716));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1232));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1236));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2720));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2724));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1240));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1144));
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), lGeometryFile));

            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1244));
            // One line per group, with its type, name and elements joined by a separator; groups
            // without elements are left out.
            foreach (FEAGroup g in groups)
            {
                if (g.elements.Count == 0)
                    continue;
                string parameters = string.Join(StrategyVisitorWrapper.HiddenString(1248), g.elements);
                lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1252) + g.type + StrategyVisitorWrapper.HiddenString(1256) + g.name + StrategyVisitorWrapper.HiddenString(1260) + parameters + StrategyVisitorWrapper.HiddenString(1264));
            }

            // The machine's processor count goes into four script lines.
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2728), System.Environment.ProcessorCount));
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2732), System.Environment.ProcessorCount));
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2736), System.Environment.ProcessorCount));
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(2740), System.Environment.ProcessorCount));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2744));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2748));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1268));

            // Number of elements along the circumference, the bend and the extensions
            lBiasOption = 1;
            lCircumferentialNumber = Math.Ceiling(Math.PI * m_Bend.Diameter * 250.0 * lBiasOption / lMeshSize);
            lBendNumber = Math.Ceiling(m_Bend.Angle * m_Bend.Radius * 1000 * lBiasOption / lMeshSize);
            lBiasMultiplier = 1.2;
            // Smallest n whose growing sizes, mesh × (1.2ⁿ − 1) / 0.2, cover the extension × 1000.
            // m_Extend 0.5 and mesh 10 give ln 11 / ln 1.2 = 13.15 → 14.
            lExtendNumber = Math.Ceiling(Math.Log(m_Extend * 1000.0 * (lBiasMultiplier - 1) / lMeshSize + 1) / Math.Log(lBiasMultiplier));

            // Fewer than three elements per quarter stops the export: D 0.02 and mesh 20 give
            // 0.785 → 1. The script written so far stays on disk and the method returns false.
            if (lCircumferentialNumber < 3)
            {
                System.Windows.MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(2752)));
                lWriter.Close();
                return false;
            }

            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2756) + lCircumferentialNumber.ToString() + StrategyVisitorWrapper.HiddenString(1276));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2760) + lBendNumber.ToString() + StrategyVisitorWrapper.HiddenString(1276));
            // The multiplier is formatted with the invariant culture so its decimal point does not
            // follow the user's locale; the counts are whole numbers from Math.Ceiling and print
            // without decimals.
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2764) + lExtendNumber.ToString() + StrategyVisitorWrapper.HiddenString(2768) + lBiasMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(1276));
            // Writes one more than the thickness number from the mesh page.
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2772) + (lThicknessNumber + 1).ToString() + StrategyVisitorWrapper.HiddenString(1276));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2776));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2780));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1280));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1284));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(2784));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1292));
            // Both output files are named in the script so the run writes them next to aFilename.
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), lFirstOutputFile));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            lWriter.WriteLine(StrategyVisitorWrapper.HiddenString(1296));
            lWriter.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), lSecondOutputFile));
            lWriter.Close();

            return true;
        }

        /// <summary>This method creates a configuration file for Code_Aster</summary>
        public override bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            // Passes the bend and the extension length from the latest Build to the base-class 3D
            // export.
            return Write3DAsterExportFiles(aFilename, aSolution, aModeOrLoadCaseValue, m_Bend, m_Extend);
        }

        /// <summary>This method loads result values from a MED file and calculates estimated stresses and strains</summary>
        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            // After the base helper loads the arrays, the extension length is stored in the
            // results as current-culture text under key 2564.
            Load3DResults(aMEDFile, m_Bend, out displacements, out stresses, out strains, out others);
            // save parameter for reporting.
            results.Add(StrategyVisitorWrapper.HiddenString(2564), m_Extend.ToString());
        }

        /// <summary>
        /// Report properties come from the bend properties page.
        /// </summary>
        public override Dictionary<string, string> GetReportProperties()
        {
            return ((FEABendPropertiesPage)propertiesPage).GetReportProperties();
        }

        /// <summary>
        /// Mesh-size report values come from the brick mesh page.
        /// </summary>
        public override Dictionary<string, string> GetReportMeshSizeProperties()
        {
            return ((FEABrickMeshDefinitionPage)meshDefinitionPage).GetReportMeshSizeProperties();
        }
    }
}
