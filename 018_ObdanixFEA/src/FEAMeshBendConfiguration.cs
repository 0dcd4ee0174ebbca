/*
 * Builds a thin-shell finite element model of one pipe bend for meshing. Build draws the mid-wall
 * surface as two half-tubes swept along the bend arc, adds a straight tube at each end and a short
 * line beyond each, and registers named groups of entity ids. Meshing runs in two passes through
 * WriteGeoFile. The first pass builds the geometry and writes an IGES file with a small script;
 * the second reads the resulting geometry file into geo so Build can look up line ids, then writes
 * the full meshing script with division counts derived from the mesh size. The extend value chosen
 * in Build is shared with FillDimensions, the export writer and LoadResults, and FillDimensions
 * needs bendArc and bendCenter from an earlier Build.
 */
namespace Obdanix.FEA
{
    using Obdanix.Helper;
    using Obdanix.MetaPiping.Core;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Eyeshot.Translators;
    using devDept.Geometry;
    using devDept.Geometry.Entities;
    using devDept.Serialization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Keeps the bend and the geometry values of its last Build, so that dimensioning, export and
    /// results loading all use the same extension length.
    /// </summary>
    public class FEAMeshBendConfiguration : FEACommonConfiguration
    {
        /// <summary>
        /// Source bend, supplying Node1, Node2 and Node3, the end directions DL1 and DL2, the
        /// radius, the angle and the section data; the two-argument constructor leaves it null.
        /// </summary>
        private Bend bend;

        /// <summary>
        /// Arc centre from ModelHelper.CalculateBendCenter, set by Build and used as the origin of
        /// every dimension plane in FillDimensions.
        /// </summary>
        private Point3D bendCenter;

        /// <summary>
        /// Centreline arc of radius bend.Radius from Node1 to Node2; it is both the sweep path of
        /// the bend surfaces and the measured arc of the radial dimension.
        /// </summary>
        private Arc bendArc;

        /// <summary>
        /// Length of each straight extension, read again from the properties page on every Build.
        /// </summary>
        private double extend;

        /// <summary>
        /// Length of the short line drawn beyond each extension end, fixed at 0.02 by the bend
        /// constructor.
        /// </summary>
        private double lineLength;

        /// <summary>
        /// Geometry read back after the first meshing pass; a first-pass Build sets it to null, so
        /// id lookups happen only on the second pass.
        /// </summary>
        private FEAGeo geo;

        /// <summary>
        /// Leaves bend unset and creates no pages, so Build, FillDimensions and the mesh writers
        /// need the three-argument constructor.
        /// </summary>
        public FEAMeshBendConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
        {
        }

        /// <summary>A shell model of a bend; the mesh size starts at the wall thickness.</summary>
        public FEAMeshBendConfiguration(FEABaseTemplate aTemplate, string aName, Bend aBend) : base(aTemplate, aName)
        {
            bend = aBend;
            // Selects the two-pass flow that WriteGeoFile carries out.
            twopassbuild = true;
            lineLength = 0.02;
            CreatePages(new FEABendPropertiesPage(aTemplate.onPropertyChanged), new FEASimpleMeshDefinitionPage(aTemplate.onMeshing, aBend.Thickness));
        }

        /// <summary>
        /// Rebuilds the scene from scratch by clearing the design entities and the groups first, so
        /// repeated calls do not stack geometry. EntityData tags 1 and 2 are the bend halves, and 3
        /// and 4 are the start and end extensions. The shown code always returns true.
        /// </summary>
        public override bool Build(bool aFirstPass)
        {
            owner.design.Focus();
            owner.design.Clear();
            groups.Clear();
            if (aFirstPass)
            {
                // Drops the geometry of an earlier second pass, so the lookups below fall back to
                // id -1 instead of using stale data.
                geo = null;
            }

            var properties = new Dictionary<string, string>();
            double colorValue = 0.2;
            // The value is written back to the page so that the shown extension matches the one
            // used.
            extend = ((FEABendPropertiesPage)propertiesPage).GetExtend();
            ((FEABendPropertiesPage)propertiesPage).SetValues(extend);
            // Radius of the wall mid-surface; for example, an outside diameter of 0.1143 and a
            // thickness of 0.006 give (0.1143 − 0.006) / 2 = 0.05415.
            double radiusMiddle = (bend.OutsideDiameter - bend.Thickness) / 2;

            var center = ModelHelper.CalculateBendCenter(bend);
            bendCenter = new Point3D(center.X, center.Y, center.Z);
            var startPoint = new Point3D(bend.Node1.Coor.X, bend.Node1.Coor.Y, bend.Node1.Coor.Z);
            var endPoint = new Point3D(bend.Node2.Coor.X, bend.Node2.Coor.Y, bend.Node2.Coor.Z);
            // The arc lies in the plane through the centre, Node1 and Node2.
            bendArc = new Arc(new Plane(bendCenter, startPoint, endPoint), bendCenter, bend.Radius, startPoint, endPoint, false);

            // Bend surfaces
            var startAxis = new Vector3D(bend.DL1.X, bend.DL1.Y, bend.DL1.Z);
            // Half circle from π/2 to 3π/2, in the plane at Node1 whose normal is the start
            // direction.
            var section = new GArc(new Plane(startPoint, startAxis), new Point2D(0, 0), radiusMiddle, Math.PI / 2, 3 * Math.PI / 2);
            var sectionHalf = (GArc)section.Clone();
            // A clone turned by π about the axis gives the other half; its centre is set back
            // afterwards so both halves share the section centre and together close the circle.
            sectionHalf.Rotate(Math.PI, startAxis);
            sectionHalf.Center = section.Center;
            // Sweeping the two-piece curve along bendArc with a rotation-minimizing frame and
            // tolerance 0.01 yields one surface per half, read below as [0] and [1].
            var bendSurfaces = new CompositeCurve(new IGCurve[]
            {
                section,
                sectionHalf
            }).SweepAsSurface(bendArc, 0.01, sweepMethodType.RotationMinimizingDirectionFrame);
            Surface firstSurface = bendSurfaces[0];
            Surface secondSurface = bendSurfaces[1];
            // Tags 1 and 2 are the ids listed in the first AddGroup call below.
            firstSurface.EntityData = 1;
            owner.design.Entities.Add(firstSurface, WPFUtils.GetMapColor(colorValue));
            secondSurface.EntityData = 2;
            owner.design.Entities.Add(secondSurface, WPFUtils.GetMapColor(colorValue));

            // Thickness text in the model's display length unit, followed by the unit label,
            // stored as a group property next to the material name.
            string thickness = owner.selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, bend.Thickness, 20, false) + Wrappers.StrategyVisitorWrapper.HiddenString(1076) + owner.selectionController.model.Units.GetUnitLabel(UNIT.Length);
            properties.Add(owner.application.GetTranslated(Wrappers.StrategyVisitorWrapper.HiddenString(1080)), thickness);
            properties.Add(owner.application.GetTranslated(Wrappers.StrategyVisitorWrapper.HiddenString(1084)), bend.Material.Name);
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1088), Wrappers.StrategyVisitorWrapper.HiddenString(2568), properties, new[]
            {
                1,
                2
            });

            // Start extension
            var startDirection = new Vector3D(bend.DL1.X, bend.DL1.Y, bend.DL1.Z);
            // DL1 is normalised and then scaled to length extend; for example, DL1 (0,0,2) becomes
            // (0,0,1), and with extend 0.1 and Node1 at z = 1 the extension point lands at z =
            // 0.9.
            startDirection.Normalize();
            startDirection *= extend;
            var startExtensionPoint = new Point3D(bend.Node1.Coor.X - startDirection.X, bend.Node1.Coor.Y - startDirection.Y, bend.Node1.Coor.Z - startDirection.Z);
            var startSection = new GArc(new Plane(startExtensionPoint, startDirection), new Point2D(0, 0), radiusMiddle, Math.PI / 2, 3 * Math.PI / 2);
            var startSectionHalf = (GArc)startSection.Clone();
            startSectionHalf.Rotate(Math.PI, startDirection);
            startSectionHalf.Center = startSection.Center;
            // Extruding by startDirection, whose length is extend, makes this tube run from the
            // extension point forward to Node1, where the bend surfaces begin.
            Surface startSurface = new CompositeCurve(new IGCurve[]
            {
                startSection,
                startSectionHalf
            }).ExtrudeAsSurface(startDirection.X, startDirection.Y, startDirection.Z)[0];
            startSurface.EntityData = 3;
            owner.design.Entities.Add(startSurface, WPFUtils.GetMapColor(colorValue));

            // End extension
            var endDirection = new Vector3D(bend.DL2.X, bend.DL2.Y, bend.DL2.Z);
            endDirection.Normalize();
            endDirection *= extend;
            // The end extension runs from Node2 forward along DL2 and ends at this point.
            var endExtensionPoint = new Point3D(bend.Node2.Coor.X + endDirection.X, bend.Node2.Coor.Y + endDirection.Y, bend.Node2.Coor.Z + endDirection.Z);
            // Unlike the start section, this section sits at Node2 itself and is extruded forward
            // to endExtensionPoint.
            var endSection = new GArc(new Plane(new Point3D(bend.Node2.Coor.X, bend.Node2.Coor.Y, bend.Node2.Coor.Z), endDirection), new Point2D(0, 0), radiusMiddle, Math.PI / 2, 3 * Math.PI / 2);
            var endSectionHalf = (GArc)endSection.Clone();
            endSectionHalf.Rotate(Math.PI, endDirection);
            endSectionHalf.Center = endSection.Center;
            var endComposite = new CompositeCurve(new IGCurve[]
            {
                endSection,
                endSectionHalf
            });
            // Turns the end section a quarter turn about the end direction through its own centre
            // before extrusion, which places the seam between the two halves π/2 away from its
            // unrotated position.
            endComposite.Rotate(Math.PI / 2, endDirection, endSection.Center);
            Surface endSurface = endComposite.ExtrudeAsSurface(endDirection.X, endDirection.Y, endDirection.Z)[0];
            endSurface.EntityData = 4;
            owner.design.Entities.Add(endSurface, WPFUtils.GetMapColor(colorValue));

            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1088), Wrappers.StrategyVisitorWrapper.HiddenString(2564), properties, new[]
            {
                4
            });
            // Uses the same name argument as the group just above, but a longer id list that takes
            // in both extension tags 3 and 4.
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1088), Wrappers.StrategyVisitorWrapper.HiddenString(2564), properties, new[]
            {
                3,
                4,
                5,
                6
            });
            colorValue += 0.1;

            // Runs only on the second pass, once geo has been loaded; points are matched within
            // 0.0001.
            if (!aFirstPass && geo != null)
            {
                geo.FindCircleId(startExtensionPoint.X, startExtensionPoint.Y, startExtensionPoint.Z, radiusMiddle, 0.0001);
                geo.FindCircleId(endExtensionPoint.X, endExtensionPoint.Y, endExtensionPoint.Z, radiusMiddle, 0.0001);
            }

            // The remaining groups carry no properties, so the shared dictionary is emptied before
            // they are added.
            properties.Clear();
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1112), Wrappers.StrategyVisitorWrapper.HiddenString(2692), properties, new[]
            {
                31,
                32
            });
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1112), Wrappers.StrategyVisitorWrapper.HiddenString(2696), properties, new[]
            {
                34,
                36
            });

            // Lines
            var startLineDirection = new Vector3D(-bend.DL1.X, -bend.DL1.Y, -bend.DL1.Z);
            startLineDirection.Normalize();
            startLineDirection *= lineLength;
            var endLineDirection = new Vector3D(bend.DL2.X, bend.DL2.Y, bend.DL2.Z);
            endLineDirection.Normalize();
            endLineDirection *= lineLength;

            // Stays -1 on the first pass; on the second pass geo is searched for a line with these
            // two end points, within 0.0001.
            int lineId = -1;
            if (!aFirstPass && geo != null)
            {
                lineId = geo.FindLineId(startExtensionPoint.X, startExtensionPoint.Y, startExtensionPoint.Z, startExtensionPoint.X + startLineDirection.X, startExtensionPoint.Y + startLineDirection.Y, startExtensionPoint.Z + startLineDirection.Z, 0.0001);
            }
            Line startLine = FEAGraphic.CreateLine(lineId, startExtensionPoint.X, startExtensionPoint.Y, startExtensionPoint.Z, startExtensionPoint.X + startLineDirection.X, startExtensionPoint.Y + startLineDirection.Y, startExtensionPoint.Z + startLineDirection.Z);
            owner.design.Entities.Add(startLine, WPFUtils.GetMapColor(colorValue));
            colorValue += 0.1;
            properties.Clear();
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1112), Wrappers.StrategyVisitorWrapper.HiddenString(2668), properties, new[]
            {
                21
            });

            if (!aFirstPass && geo != null)
            {
                // When geo is absent, lineId keeps its -1 for the end line as well.
                lineId = geo.FindLineId(endExtensionPoint.X, endExtensionPoint.Y, endExtensionPoint.Z, endExtensionPoint.X + endLineDirection.X, endExtensionPoint.Y + endLineDirection.Y, endExtensionPoint.Z + endLineDirection.Z, 0.0001);
            }
            Line endLine = FEAGraphic.CreateLine(lineId, endExtensionPoint.X, endExtensionPoint.Y, endExtensionPoint.Z, endExtensionPoint.X + endLineDirection.X, endExtensionPoint.Y + endLineDirection.Y, endExtensionPoint.Z + endLineDirection.Z);
            owner.design.Entities.Add(endLine, WPFUtils.GetMapColor(colorValue));
            colorValue += 0.1;
            properties.Clear();
            AddGroup(Wrappers.StrategyVisitorWrapper.HiddenString(1112), Wrappers.StrategyVisitorWrapper.HiddenString(2672), properties, new[]
            {
                22
            });

            return true;
        }

        /// <summary>
        /// Adds a radial dimension of the bend arc, a linear dimension for each extension and an
        /// angular dimension from Node1 to Node2, all sized 0.015. It relies on bendArc, bendCenter
        /// and extend from the latest Build.
        /// </summary>
        public override void FillDimensions(EntityList aEntityList)
        {
            var startPoint = new Point3D(bend.Node1.Coor.X, bend.Node1.Coor.Y, bend.Node1.Coor.Z);
            var endPoint = new Point3D(bend.Node2.Coor.X, bend.Node2.Coor.Y, bend.Node2.Coor.Z);
            // Gives the same extension points as Build, dividing each direction by its length
            // instead of normalising it.
            var startExtensionPoint = new Point3D(bend.Node1.Coor.X - bend.DL1.X * extend / bend.DL1.Length, bend.Node1.Coor.Y - bend.DL1.Y * extend / bend.DL1.Length, bend.Node1.Coor.Z - bend.DL1.Z * extend / bend.DL1.Length);
            var endExtensionPoint = new Point3D(bend.Node2.Coor.X + bend.DL2.X * extend / bend.DL2.Length, bend.Node2.Coor.Y + bend.DL2.Y * extend / bend.DL2.Length, bend.Node2.Coor.Z + bend.DL2.Z * extend / bend.DL2.Length);
            double dimensionSize = 0.015;

            var radialDim = new RadialDim(bendArc, bendCenter, dimensionSize)
            {
                ArrowsLocation = elementPositionType.Outside,
                TrimLeader = true
            };
            aEntityList.Add(radialDim);

            // The dimension text goes at the midpoint of the extension, pushed outward from the
            // centre by 0.9 × radius; a radius of 0.15 gives an offset of 0.135.
            var startOffset = new Vector3D(startPoint.X - bendCenter.X, startPoint.Y - bendCenter.Y, startPoint.Z - bendCenter.Z);
            startOffset.Normalize();
            startOffset *= bend.Radius * 0.9;
            var dimensionPoint = new Point3D((startPoint.X + startExtensionPoint.X) / 2 + startOffset.X, (startPoint.Y + startExtensionPoint.Y) / 2 + startOffset.Y, (startPoint.Z + startExtensionPoint.Z) / 2 + startOffset.Z);

            var startNormal = new Vector3D(-bend.DL1.X, -bend.DL1.Y, -bend.DL1.Z);
            startNormal.Normalize();
            var endNormal = new Vector3D(-bend.DL2.X, -bend.DL2.Y, -bend.DL2.Z);
            endNormal.Normalize();
            // Plane through the bend centre spanned by the reversed end directions; the start and
            // angular dimensions both use it.
            var editPlane = new Plane(bendCenter, startNormal, endNormal);

            var startDim = new LinearDim(editPlane, startPoint, startExtensionPoint, dimensionPoint, dimensionSize);
            aEntityList.Add(startDim);

            // The angle text is placed beyond Node3, outward by half the start offset, which is
            // 0.45 × radius; for a radius of 0.15 that is 0.0675.
            var angleOffset = new Vector3D(bend.Node3.Coor.X - bendCenter.X, bend.Node3.Coor.Y - bendCenter.Y, bend.Node3.Coor.Z - bendCenter.Z);
            angleOffset.Normalize();
            angleOffset *= startOffset.Length * 0.5;
            dimensionPoint = new Point3D(bend.Node3.Coor.X + angleOffset.X, bend.Node3.Coor.Y + angleOffset.Y, bend.Node3.Coor.Z + angleOffset.Z);

            var angularDim = new AngularDim(editPlane, startPoint, endPoint, dimensionPoint, dimensionSize);
            angularDim.ShowExtLine1 = false;
            angularDim.ShowExtLine2 = false;
            aEntityList.Add(angularDim);

            var endOffset = new Vector3D(endPoint.X - bendCenter.X, endPoint.Y - bendCenter.Y, endPoint.Z - bendCenter.Z);
            endOffset.Normalize();
            endOffset *= bend.Radius * 0.9;
            dimensionPoint = new Point3D((endPoint.X + endExtensionPoint.X) / 2 + endOffset.X, (endPoint.Y + endExtensionPoint.Y) / 2 + endOffset.Y, (endPoint.Z + endExtensionPoint.Z) / 2 + endOffset.Z);

            // The end dimension gets its own plane, spanned by −DL2 and DL1.
            var endPlaneNormal = new Vector3D(-bend.DL2.X, -bend.DL2.Y, -bend.DL2.Z);
            endPlaneNormal.Normalize();
            var endPlaneAxis = new Vector3D(bend.DL1.X, bend.DL1.Y, bend.DL1.Z);
            endPlaneAxis.Normalize();

            var endDim = new LinearDim(new Plane(bendCenter, endPlaneNormal, endPlaneAxis), endPoint, endExtensionPoint, dimensionPoint, dimensionSize);
            aEntityList.Add(endDim);
        }

        /// <summary>
        /// First-pass output: writes the current design to IGES and a short script at aFilename
        /// that names the IGES file and a geometry file beside it, which the second pass of
        /// WriteGeoFile then loads.
        /// </summary>
        private void WriteIgesGeoFile(string aFilename)
        {
            // The range 3 to 11 is written into the third script line.
            int firstIndex = 3;
            int lastIndex = 11;
            string igesFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(1136));
            string geoFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(1140));

            // Earlier outputs are removed first, so a stale file from an earlier run is not picked
            // up later.
            if (File.Exists(igesFilename))
            {
                File.Delete(igesFilename);
            }
            if (File.Exists(geoFilename))
            {
                File.Delete(geoFilename);
            }

            // Exports every entity now in the design, so Build has to run just before this.
            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed, false, true, false), igesFilename).DoWork();

            // Overwrites any existing file at aFilename.
            var file = new StreamWriter(aFilename, false);
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1144));
            file.WriteLine(string.Format(Wrappers.StrategyVisitorWrapper.HiddenString(1148), igesFilename));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2816) + firstIndex.ToString() + Wrappers.StrategyVisitorWrapper.HiddenString(2820) + lastIndex.ToString() + Wrappers.StrategyVisitorWrapper.HiddenString(2824));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1152));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1156));
            file.WriteLine(string.Format(Wrappers.StrategyVisitorWrapper.HiddenString(1160), geoFilename));
            file.Close();
        }

        /// <summary>
        /// On the first pass, builds the model and writes the IGES file and the short script. On
        /// the second pass, it checks the mesh size, loads the geometry file from the first pass,
        /// rebuilds with id lookups and writes the full meshing script. It returns false for a bad
        /// mesh size or for too few circumferential divisions.
        /// </summary>
        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            if (aFirstPass)
            {
                if (!Build(aFirstPass))
                {
                    return false;
                }
                WriteIgesGeoFile(aFilename);
                return true;
            }

            double meshSize;
            // An entry that cannot be parsed leaves meshSize at 0, which the check below rejects
            // along with negative values.
            double.TryParse(((FEASimpleMeshDefinitionPage)meshDefinitionPage).SizeTextbox.Text, out meshSize);
            if (meshSize <= 0)
            {
                MessageBox.Show(owner.application.GetTranslated(Wrappers.StrategyVisitorWrapper.HiddenString(1164)));
                return false;
            }

            string geoFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(1140));
            geo = new FEAGeo();
            // The geometry is loaded with tolerance 0.001 and the file is then deleted, so each
            // second pass needs a fresh first pass before it.
            geo.LoadFromFile(geoFilename, 0.001);
            geo.FindSurfaceMaxId();
            if (File.Exists(geoFilename))
            {
                File.Delete(geoFilename);
            }

            // With geo now set, Build(false) takes its line ids from it; the return value needs no
            // check, because Build always returns true.
            Build(aFirstPass);

            string igesFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(1136));
            string meshFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(1168));
            string exportFilename = Path.ChangeExtension(aFilename, Wrappers.StrategyVisitorWrapper.HiddenString(888));

            // Clears the previous IGES, mesh, export and script files before new ones are written.
            if (File.Exists(igesFilename))
            {
                File.Delete(igesFilename);
            }
            if (File.Exists(meshFilename))
            {
                File.Delete(meshFilename);
            }
            if (File.Exists(exportFilename))
            {
                File.Delete(exportFilename);
            }
            if (File.Exists(aFilename))
            {
                File.Delete(aFilename);
            }

            // Re-exports IGES from the rebuilt design, so the file matches the ids resolved above.
            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed, false, true, false), igesFilename).DoWork();

            var file = new StreamWriter(aFilename, false);
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1172));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1176));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1180));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1184));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1188));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1192));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1196));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1200));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1204));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1208));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1212));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1216));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1220));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1224));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2828));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1232));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1236));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1152));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2720));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1240));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1144));
            file.WriteLine(string.Format(Wrappers.StrategyVisitorWrapper.HiddenString(1148), igesFilename));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1244));

            // Writes one script line per group, with its element ids joined by a separator; groups
            // without elements are skipped.
            foreach (FEAGroup group in groups)
            {
                if (group.elements.Count == 0)
                {
                    continue;
                }
                string elementIds = string.Join(Wrappers.StrategyVisitorWrapper.HiddenString(1248), group.elements);
                file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1252) + group.type + Wrappers.StrategyVisitorWrapper.HiddenString(1256) + group.name + Wrappers.StrategyVisitorWrapper.HiddenString(1260) + elementIds + Wrappers.StrategyVisitorWrapper.HiddenString(1264));
            }

            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1152));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1268));

            double factor = 1;
            // The circumferential count is π·Diameter·500/meshSize, rounded up; for example, a
            // diameter of 0.1 and a size of 5 give 31.4, so 32.
            double circumferenceDivisions = Math.Ceiling(Math.PI * bend.Diameter * 500 * factor / meshSize);
            // The count along the bend is Angle·Radius·1000/meshSize, rounded up; for example, π/2
            // with a radius of 0.15 and a size of 5 gives 47.1, so 48.
            double bendDivisions = Math.Ceiling(bend.Angle * bend.Radius * 1000 * factor / meshSize);
            double progression = 1.2;
            // Extensions are graded by a ratio of 1.2: this is the smallest n for which
            // meshSize·(1.2ⁿ − 1)/0.2 reaches extend·1000. With extend 0.1 and size 5 that gives
            // ln(5)/ln(1.2) = 8.83, so 9.
            double extendDivisions = Math.Ceiling(Math.Log(extend * 1000 * (progression - 1) / meshSize + 1) / Math.Log(progression));

            // Fewer than three circumferential divisions stops the run; for example, a diameter of
            // 0.01 with a size of 10 gives 2. The partly written script is then closed and left in
            // place.
            if (circumferenceDivisions < 3)
            {
                MessageBox.Show(owner.application.GetTranslated(Wrappers.StrategyVisitorWrapper.HiddenString(2752)));
                file.Close();
                return false;
            }

            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2832) + circumferenceDivisions.ToString() + Wrappers.StrategyVisitorWrapper.HiddenString(1276));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2836) + bendDivisions.ToString() + Wrappers.StrategyVisitorWrapper.HiddenString(1276));
            // The ratio and the mesh size are formatted with the invariant culture, so decimals
            // use a point in every locale.
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2840) + extendDivisions.ToString() + Wrappers.StrategyVisitorWrapper.HiddenString(2768) + progression.ToString(System.Globalization.CultureInfo.InvariantCulture) + Wrappers.StrategyVisitorWrapper.HiddenString(1276));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(2844));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1272) + meshSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + Wrappers.StrategyVisitorWrapper.HiddenString(1276));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1280));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1284));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1288));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1292));
            file.WriteLine(string.Format(Wrappers.StrategyVisitorWrapper.HiddenString(1160), meshFilename));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1288));
            file.WriteLine(Wrappers.StrategyVisitorWrapper.HiddenString(1296));
            file.WriteLine(string.Format(Wrappers.StrategyVisitorWrapper.HiddenString(1160), exportFilename));
            file.Close();

            return true;
        }

        public override bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            // The export receives the bend and the extension length from the last Build.
            return Write2DAsterExportFiles(aFilename, aSolution, aModeOrLoadCaseValue, bend, extend);
        }

        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            Load2DResults(aMEDFile, bend, out displacements, out stresses, out strains, out others);
            // Records extend with the results, under the same text that Build passes as the name
            // of the extension groups.
            results.Add(Wrappers.StrategyVisitorWrapper.HiddenString(2564), extend.ToString());
        }

        public override Dictionary<string, string> GetReportProperties()
        {
            // The explicit cast assumes the page created by the three-argument constructor; a page
            // of any other type throws InvalidCastException.
            return ((FEABendPropertiesPage)propertiesPage).GetReportProperties();
        }

        public override Dictionary<string, string> GetReportMeshSizeProperties()
        {
            // The same cast rule holds for the mesh definition page.
            return ((FEASimpleMeshDefinitionPage)meshDefinitionPage).GetReportMeshSizeProperties();
        }
    }
}
