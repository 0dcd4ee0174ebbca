/*
 * Sets up a finite-element study of a single reducer and connects its four UI pages (mesh
 * definition, analysis, detailed results and reporting) to callbacks on the template. Build draws
 * the reducer as a ruled shell between its two mid-wall end circles, plus two short end lines, and
 * registers numbered element groups. WriteGeoFile then exports that geometry to IGES and writes a
 * script that references it, the groups and the mesh size. Build has to run before FillDimensions,
 * because it sets templatePosition, and WriteGeoFile calls Build itself. LoadResults, SaveData and
 * LoadData share the results dictionary, which holds the report filenames between sessions in a
 * JSON file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Xml.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Serialization;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Pen = System.Drawing.Pen;
using Point = System.Windows.Point;
using Brushes = System.Drawing.Brushes;

namespace Obdanix.FEA
{
    /// <summary>
    /// Every page override returns a page built in the three-argument constructor, except the
    /// properties page, which is always null.
    /// </summary>
    public class FEAMeshReducerConfiguration : FEABaseConfiguration
    {
        /// <summary>
        /// The four pages are created only by the three-argument constructor; the two-argument
        /// constructor leaves them and reducer unset.
        /// </summary>
        private FEAAnalysisPage analysisPage;
        private FEADetailedResultPage resultPage;
        private FEASimpleMeshDefinitionPage meshDefinitionPage;
        private FEAReportingPage reportingPage;

        /// <summary>
        /// These hold bare file names without directories; the directories are kept in the Tag of
        /// the matching reporting-page textbox.
        /// </summary>
        private string reportFilename;
        private string templateFilename;
        private string tableLayoutFilename;

        /// <summary>
        /// Supplies node coordinates, both section diameters and thicknesses, the overall diameter
        /// and the material used by Build and FillDimensions.
        /// </summary>
        private Reducer reducer;

        /// <summary>
        /// Set by SetSolutionAndLoadCase and WriteAsterExportFiles; no other method in this class
        /// reads them.
        /// </summary>
        private IMechanicalSolution solution;
        private int currentModeOrLoadCaseIndex;
        private Model currentAnalysisModel;
        private PipingCode pipingclasscode;
        private LoadCase currentLoadCase;

        /// <summary>
        /// Node1 projected onto the end plane at Node2; Build writes it and FillDimensions reads
        /// it.
        /// </summary>
        private Point3D templatePosition;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FEAMeshReducerConfiguration(FEABaseTemplate aTemplate, string aName) : base(aTemplate, aName)
        {
        }

        /// <summary>
        /// A shell model of a reducer (it has no properties page); the mesh size starts at the
        /// wall thickness.
        /// </summary>
        public FEAMeshReducerConfiguration(FEABaseTemplate aTemplate, string aName, Reducer aReducer) : base(aTemplate, aName)
        {
            reducer = aReducer;
            // The mesh size textbox starts at the reducer wall thickness, the value WriteGeoFile
            // later parses.
            meshDefinitionPage = new FEASimpleMeshDefinitionPage(aTemplate.onMeshing, aReducer.Thickness);
            analysisPage = new FEAAnalysisPage(aTemplate.onAnalyzing);
            resultPage = new FEADetailedResultPage(aTemplate.application, aTemplate.selectionController.model, aTemplate.onResultChanged, aTemplate.workingDirectory, aTemplate.acceptCompression);
            reportingPage = new FEAReportingPage(aTemplate.application, aTemplate.workingDirectory, aTemplate.OnReporting);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Page GetPropertiesPage()
        {
            // Callers must handle a null page, since this configuration has no properties page.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Page GetMeshDefinitionPage()
        {
            return meshDefinitionPage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Page GetAnalysisPage()
        {
            return analysisPage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Page GetResultPage()
        {
            return resultPage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Page GetReportPage()
        {
            return reportingPage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetReportFilename(string aFilename)
        {
            // A path that does not exist, including "", clears the name, the text and the
            // directory. WriteAsterExportFiles relies on this to reset the report.
            if (System.IO.File.Exists(aFilename))
            {
                reportFilename = System.IO.Path.GetFileName(aFilename);
                reportingPage.ReportTextbox.Text = System.IO.Path.GetFileName(aFilename);
                reportingPage.ReportTextbox.Tag = System.IO.Path.GetDirectoryName(aFilename);
            }
            else
            {
                reportFilename = "";
                reportingPage.ReportTextbox.Text = "";
                reportingPage.ReportTextbox.Tag = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetReportTemplates(string aTemplatefilename, string aTabledefinitionfilename)
        {
            // Both fields are reset first, so a missing template or table file leaves both empty;
            // neither is set unless both files exist.
            templateFilename = "";
            reportingPage.TemplateTextbox.Text = "";
            reportingPage.TemplateTextbox.Tag = "";

            tableLayoutFilename = "";
            reportingPage.TableTextbox.Text = "";
            reportingPage.TableTextbox.Tag = "";

            if (System.IO.File.Exists(aTemplatefilename) && System.IO.File.Exists(aTabledefinitionfilename))
            {
                templateFilename = System.IO.Path.GetFileName(aTemplatefilename);
                reportingPage.TemplateTextbox.Text = System.IO.Path.GetFileName(aTemplatefilename);
                reportingPage.TemplateTextbox.Tag = System.IO.Path.GetDirectoryName(aTemplatefilename);

                tableLayoutFilename = System.IO.Path.GetFileName(aTabledefinitionfilename);
                reportingPage.TableTextbox.Text = System.IO.Path.GetFileName(aTabledefinitionfilename);
                reportingPage.TableTextbox.Tag = System.IO.Path.GetDirectoryName(aTabledefinitionfilename);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void GetAllReportFilenames(out string aFilename, out string aTemplatefilename, out string aTabledefinitionfilename)
        {
            // Returns bare names; a caller that needs full paths must take the directories from
            // the textbox Tags.
            aFilename = reportFilename;
            aTemplatefilename = templateFilename;
            aTabledefinitionfilename = tableLayoutFilename;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void InitializeResultPage(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
            resultPage.InitializeResultPage(aPlotMode, aFactor, aShowDimensions);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool Build(bool aFirstPass)
        {
            // The workspace and groups are cleared so that each call rebuilds from scratch; the
            // element indices 1 to 5 are fixed, not accumulated.
            owner.design.Focus();
            ((Workspace)owner.design).Clear();
            groups.Clear();

            var fileProperties = new Dictionary<string, string>();
            double elementColor = 0.2;

            // (D - t) / 2 is the mid-wall radius, where the shell surface sits; for example D =
            // 0.2 and t = 0.01 give 0.095.
            double cylinder1Radius = (reducer.Section.Diameter - reducer.Section.Thickness) / 2;
            double cylinder2Radius = (reducer.Section2.Diameter - reducer.Section2.Thickness) / 2;

            Element elementAtNode1;
            Element elementAtNode2;
            System.Windows.Media.Media3D.Vector3D elementAtNode1Direction;
            // The direction at Node1 comes from the neighbouring element at Node1 if there is one,
            // otherwise from the neighbour at Node2 negated, otherwise from the straight chord
            // Node1 to Node2.
            if ((elementAtNode1 = ModelHelper.FindOppositeElement(reducer.Node1, reducer)) != null)
            {
                elementAtNode1Direction = ModelHelper.CalculateExtremityDirection(reducer.Node1, elementAtNode1);
            }
            else if ((elementAtNode2 = ModelHelper.FindOppositeElement(reducer.Node2, reducer)) != null)
            {
                elementAtNode1Direction = ModelHelper.CalculateExtremityDirection(reducer.Node2, elementAtNode2);
                // Negated so that the value taken at Node2 is used with the same sense as
                // elementAtNode2Direction, which negates its own Node2 value.
                elementAtNode1Direction.Negate();
            }
            else
            {
                elementAtNode1Direction = new System.Windows.Media.Media3D.Vector3D(
                    reducer.Node2.Coor.X - reducer.Node1.Coor.X,
                    reducer.Node2.Coor.Y - reducer.Node1.Coor.Y,
                    reducer.Node2.Coor.Z - reducer.Node1.Coor.Z);
            }

            System.Windows.Media.Media3D.Vector3D elementAtNode2Direction;
            // Mirrors the Node1 logic: the Node2 neighbour negated first, then the Node1 neighbour
            // as it is, then the same chord.
            if ((elementAtNode2 = ModelHelper.FindOppositeElement(reducer.Node2, reducer)) != null)
            {
                elementAtNode2Direction = ModelHelper.CalculateExtremityDirection(reducer.Node2, elementAtNode2);
                elementAtNode2Direction.Negate();
            }
            else if ((elementAtNode1 = ModelHelper.FindOppositeElement(reducer.Node1, reducer)) != null)
            {
                elementAtNode2Direction = ModelHelper.CalculateExtremityDirection(reducer.Node1, elementAtNode1);
            }
            else
            {
                elementAtNode2Direction = new System.Windows.Media.Media3D.Vector3D(
                    reducer.Node2.Coor.X - reducer.Node1.Coor.X,
                    reducer.Node2.Coor.Y - reducer.Node1.Coor.Y,
                    reducer.Node2.Coor.Z - reducer.Node1.Coor.Z);
            }

            // Converts the WPF vectors to Eyeshot vectors so they can define the planes below.
            Vector3D cylinder1Up = new Vector3D(elementAtNode1Direction.X, elementAtNode1Direction.Y, elementAtNode1Direction.Z);
            Vector3D cylinder2Up = new Vector3D(elementAtNode2Direction.X, elementAtNode2Direction.Y, elementAtNode2Direction.Z);

            // Each end plane passes through its node with the end direction as its normal, and the
            // end circle lies in it.
            Plane cylinder1 = new Plane(new Point3D(reducer.Node1.Coor.X, reducer.Node1.Coor.Y, reducer.Node1.Coor.Z), new Vector3D(cylinder1Up.X, cylinder1Up.Y, cylinder1Up.Z));
            Plane cylinder2 = new Plane(new Point3D(reducer.Node2.Coor.X, reducer.Node2.Coor.Y, reducer.Node2.Coor.Z), new Vector3D(cylinder2Up.X, cylinder2Up.Y, cylinder2Up.Z));

            Plane c = cylinder2;
            // Projecting Node1 into the plane at Node2 and mapping u, v back gives the foot point,
            // which fixes the axial length used for the dimension.
            c.Project(new Point3D(reducer.Node1.Coor.X, reducer.Node1.Coor.Y, reducer.Node1.Coor.Z), out double u, out double v);
            templatePosition = cylinder2.PointAt(u, v);

            int elementIndex = 1;

            Circle cylinder1FemCircle = new Circle(cylinder1, new Point3D(reducer.Node1.Coor.X, reducer.Node1.Coor.Y, reducer.Node1.Coor.Z), cylinder1Radius);
            Circle cylinder2FemCircle = new Circle(cylinder2, new Point3D(reducer.Node2.Coor.X, reducer.Node2.Coor.Y, reducer.Node2.Coor.Z), cylinder2Radius);

            Surface cylFemSurface = Surface.Ruled(cylinder1FemCircle, cylinder2FemCircle);
            cylFemSurface.EntityData = elementIndex;

            ((Workspace)owner.design).Entities.Add((Entity)cylFemSurface, WPFUtils.GetMapColor(elementColor));

            elementColor += 0.1;

            // The thickness is converted from MKS to display units, and the unit label is
            // appended.
            string thicknessStr = owner.selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, ((Piping)reducer).Thickness, 20, false) + ModelVisitor.GetVersion() + owner.selectionController.model.Units.GetUnitLabel(UNIT.Diameter);

            fileProperties.Add(owner.application.GetTranslated(CommonConstants.KEY_THICKNESS), thicknessStr);
            fileProperties.Add(owner.application.GetTranslated(ModelVisitor.GetVersion()), reducer.Material.Name);
            // Element 1 is the only group given properties (the thickness and the material name).
            AddGroup(ModelVisitor.GetVersion(), ModelVisitor.GetVersion(), fileProperties, new int[] { elementIndex });

            // The dictionary is cleared so that groups 2 and 3 and the later line groups carry no
            // properties.
            fileProperties.Clear();
            AddGroup(ModelVisitor.GetVersion(), ModelVisitor.GetVersion(), fileProperties, new int[] { 2 });
            AddGroup(ModelVisitor.GetVersion(), ModelVisitor.GetVersion(), fileProperties, new int[] { 3 });

            // Length of each end marker line in model units.
            double lineLength = 0.02;

            // The vector is normalized before scaling, so each marker is exactly 0.02 long
            // whatever the size of the direction vector.
            Vector3D elementUpPx = new Vector3D(cylinder1Up.X, cylinder1Up.Y, cylinder1Up.Z);
            elementUpPx.Normalize();
            elementUpPx *= lineLength;

            Vector3D elementUpPy = new Vector3D(cylinder2Up.X, cylinder2Up.Y, cylinder2Up.Z);
            elementUpPy.Normalize();
            elementUpPy *= lineLength;

            int lineIndex = 4;
            // Node1's line runs against its direction and Node2's runs with it. With the chord
            // fallback, direction N2 - N1, both lines therefore point away from the reducer body.
            var shortLine = FEAGraphic.CreateLine(lineIndex, reducer.Node1.Coor.X, reducer.Node1.Coor.Y, reducer.Node1.Coor.Z, reducer.Node1.Coor.X - elementUpPx.X, reducer.Node1.Coor.Y - elementUpPx.Y, reducer.Node1.Coor.Z - elementUpPx.Z);
            ((Workspace)owner.design).Entities.Add((Entity)shortLine, WPFUtils.GetMapColor(elementColor));
            elementColor += 0.1;
            fileProperties.Clear();
            AddGroup(ModelVisitor.GetVersion(), ModelVisitor.GetVersion(), fileProperties, new int[] { lineIndex });

            lineIndex++;
            var shortLine1 = FEAGraphic.CreateLine(lineIndex, reducer.Node2.Coor.X, reducer.Node2.Coor.Y, reducer.Node2.Coor.Z, reducer.Node2.Coor.X + elementUpPy.X, reducer.Node2.Coor.Y + elementUpPy.Y, reducer.Node2.Coor.Z + elementUpPy.Z);
            ((Workspace)owner.design).Entities.Add((Entity)shortLine1, WPFUtils.GetMapColor(elementColor));
            AddGroup(ModelVisitor.GetVersion(), ModelVisitor.GetVersion(), fileProperties, new int[] { lineIndex });

            // The render runs with the coordinate icon hidden so that the icon does not show in
            // the preview. A render exception is swallowed, so Build still succeeds without a new
            // image.
            Bitmap bmp = null;
            try
            {
                owner.design.ActiveViewport.CoordinateSystemIcon.Visible = false;
                bmp = owner.design.RenderToBitmap(0.5, 0.01, false, true);
                owner.design.ActiveViewport.CoordinateSystemIcon.Visible = true;
            }
            catch (Exception)
            {
            }

            if (bmp != null)
            {
                // White borders are trimmed before conversion, so the preview image fits the part
                // tightly.
                Bitmap tempBitmap = WPFUtils.RemoveWhiteBorders(bmp);
                this.image = owner.drawController.ConvertBitmapToBitmapSource(tempBitmap);
            }

            // Always returns true; aFirstPass is not used here.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void FillDimensions(EntityList aEntityList)
        {
            Vector3D globalUp;
            // Picks the vertical axis according to whether the model uses Z or Y as up.
            if (owner.selectionController.model.ZVertical)
            {
                globalUp = Vector3D.AxisZ;
            }
            else
            {
                globalUp = Vector3D.AxisY;
            }

            Vector3D globalDown;
            if (owner.selectionController.model.ZVertical)
            {
                globalDown = Vector3D.AxisMinusZ;
            }
            else
            {
                globalDown = Vector3D.AxisMinusY;
            }

            // Unit vector along the reducer axis, from Node1 to its projection on the Node2 plane.
            Vector3D Horizontal2 = (new Vector3D(templatePosition.X - reducer.Node1.Coor.X, templatePosition.Y - reducer.Node1.Coor.Y, templatePosition.Z - reducer.Node1.Coor.Z));
            Horizontal2.Normalize();

            Vector3D Horizontal1;
            // If the axis is vertical, its cross product with the vertical would be zero, so
            // global X is used as the reference instead.
            if (Horizontal2.Equals(globalUp) || Horizontal2.Equals(globalDown))
            {
                Horizontal1 = Vector3D.AxisX;
            }
            else
            {
                Horizontal1 = globalUp;
            }

            // Perpendicular side vector scaled by the diameter. For example, axis X with up Z
            // gives Cross = -Y, and times -D this gives an offset of D along +Y.
            Vector3D Horizontal3 = Vector3D.Cross(Horizontal2, Horizontal1);
            Horizontal3 *= -reducer.Diameter;
            Plane plane = new Plane(Point3D.Origin, Horizontal2, Horizontal3);
            // The dimension measures Node1 to templatePosition, with its line placed at their
            // midpoint shifted by Horizontal3; 0.02 is the text height.
            LinearDim linearDim = new LinearDim(plane, new Point3D(reducer.Node1.Coor.X, reducer.Node1.Coor.Y, reducer.Node1.Coor.Z), new Point3D(templatePosition.X, templatePosition.Y, templatePosition.Z), new Point3D((reducer.Node1.Coor.X + templatePosition.X) / 2 + Horizontal3.X, (reducer.Node1.Coor.Y + templatePosition.Y) / 2 + Horizontal3.Y, (reducer.Node1.Coor.Z + templatePosition.Z) / 2 + Horizontal3.Z), 0.02);
            aEntityList.Add(linearDim);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void FillExtraVisualObjects(EntityList aEntityList)
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            // Rebuilding first makes the workspace and groups match the current reducer before
            // they are exported.
            Build(aFirstPass);

            double size;
            // The mesh size is parsed with the current culture; an unparsable or non-positive
            // value shows message FEA19 and returns false before any file is touched.
            if (!double.TryParse(meshDefinitionPage.SizeTextbox.Text, out size))
            {
                System.Windows.MessageBox.Show(owner.application.GetTranslated("FEA19"));
                return false;
            }

            if (size <= 0)
            {
                System.Windows.MessageBox.Show(owner.application.GetTranslated("FEA19"));
                return false;
            }
            // All three derived paths come from aFilename with only the extension changed.
            string brepFilename = System.IO.Path.ChangeExtension(aFilename, ModelVisitor.GetVersion());
            string meshFilename = System.IO.Path.ChangeExtension(aFilename, ModelVisitor.GetVersion());
            string exportFilename = System.IO.Path.ChangeExtension(aFilename, ModelVisitor.GetVersion());

            // Existing outputs are deleted, so any file present afterwards comes from this run.
            if (System.IO.File.Exists(brepFilename))
            {
                System.IO.File.Delete(brepFilename);
            }

            if (System.IO.File.Exists(meshFilename))
            {
                System.IO.File.Delete(meshFilename);
            }

            if (System.IO.File.Exists(exportFilename))
            {
                System.IO.File.Delete(exportFilename);
            }

            if (System.IO.File.Exists(aFilename))
            {
                System.IO.File.Delete(aFilename);
            }

            // Writes the workspace faces as binary IGES to brepFilename, which the script loads
            // further down.
            new WriteIGES(new WriteFileParams(owner.design, contentType.ThreeDFaces, serializationType.Binary, false, true, false), brepFilename).DoWork();

            // Opened with append set to false, so any existing script is overwritten.
            StreamWriter sw = new StreamWriter(aFilename, false);

            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());

            sw.WriteLine(ModelVisitor.GetVersion());
            // The IGES path is inserted as written, without quotes.
            sw.WriteLine(string.Format("My_Local_Model = model.findMethod({0}, ModelVisitor.GetVersion());", brepFilename));

            sw.WriteLine(ModelVisitor.GetVersion());
            // One line per group that has elements, with the indices joined by ", " (group 4 gives
            // "4", a group {1, 2} gives "1, 2"); empty groups are skipped.
            foreach (FEAGroup group in groups)
            {
                if (group.elements.Count == 0)
                {
                    continue;
                }
                string values = string.Join(", ", group.elements);
                sw.WriteLine(ModelVisitor.GetVersion() + group.type + ModelVisitor.GetVersion() + group.name + ModelVisitor.GetVersion() + values + ModelVisitor.GetVersion());
            }
            sw.WriteLine(ModelVisitor.GetVersion());

            // The number is formatted with the invariant culture, so the script always gets a
            // point as the decimal separator.
            sw.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "__domain.setMeshSize(\"surface\", {0});", size));

            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(string.Format(ModelVisitor.GetVersion(), meshFilename));

            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(ModelVisitor.GetVersion());
            sw.WriteLine(string.Format(ModelVisitor.GetVersion(), exportFilename));
            // Closing flushes the writer; any I/O exception before this point propagates to the
            // caller.
            sw.Close();

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetSolutionAndLoadCase(IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            // FindLoadCase may return null here, and this method does not check for it.
            solution = aSolution;
            currentModeOrLoadCaseIndex = aModeOrLoadCaseValue;
            currentAnalysisModel = aSolution.GetAnalysisModel();
            pipingclasscode = (PipingCode)currentAnalysisModel.CalculationCode;
            currentLoadCase = currentAnalysisModel.FindLoadCase(currentModeOrLoadCaseIndex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            // The old report is removed from the working directory, and a failed delete is
            // ignored. This must come before SetReportFilename(""), because the path is built from
            // reportFilename.
            string meshFilename = System.IO.Path.Combine(owner.workingDirectory, reportFilename);
            if (System.IO.File.Exists(meshFilename))
            {
                try
                {
                    System.IO.File.Delete(meshFilename);
                }
                catch (Exception)
                {
                }
            }

            SetReportFilename("");

            solution = aSolution;
            currentModeOrLoadCaseIndex = aModeOrLoadCaseValue;
            currentAnalysisModel = aSolution.GetAnalysisModel();
            pipingclasscode = (PipingCode)currentAnalysisModel.CalculationCode;
            currentLoadCase = currentAnalysisModel.FindLoadCase(currentModeOrLoadCaseIndex);

            // Returns false only when the model has no load case for the given index; this method
            // writes no files itself.
            if (currentLoadCase == null)
            {
                return false;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            // Cleared first because Dictionary.Add throws on keys left from an earlier call.
            results.Clear();

            double aStaticEquilibrium = 0;
            double aMaxDisplacement = 0;
            double aMaxStress = 0;
            double aMaxStrain = 0;

            // aMEDFile is not read; the out arrays stay empty and the four maxima stay at zero.
            displacements = new double[0];
            stresses = new double[0];
            strains = new double[0];
            others = new double[0];

            double size;
            // If parsing fails, size stays 0 and is reported as "0".
            double.TryParse(meshDefinitionPage.SizeTextbox.Text, out size);

            results.Add(CommonConstants.KEY_ANALYSIS_NAME, owner.analyseName);
            results.Add(CommonConstants.KEY_MODEL_NAME, owner.studyName);
            results.Add(CommonConstants.KEY_CONFIGURATION_NAME, name);
            results.Add(CommonConstants.KEY_MESH_SIZE, size.ToString());
            results.Add(CommonConstants.KEY_ELEMENT, FEAHelper.GetElementName(reducer));
            // Uses the owner's load case index, not the one stored in this class.
            results.Add(CommonConstants.KEY_LOAD, owner.currentModeOrLoadCaseIndex.ToString());

            // Static equilibrium is scaled by 100 and shown with one decimal; the other values get
            // two decimals.
            results.Add(CommonConstants.KEY_STATIC_EQUILIBRIUM, StrUtils.Format(aStaticEquilibrium * 100, 1.0, 1));
            results.Add(CommonConstants.KEY_MAX_DISPLACEMENT, StrUtils.Format(aMaxDisplacement, 1.0, 2));
            results.Add(CommonConstants.KEY_MAX_STRESS, StrUtils.Format(aMaxStress, 1.0, 2));
            results.Add(CommonConstants.KEY_MAX_STRAIN, StrUtils.Format(aMaxStrain, 1.0, 2));

            results.Add(CommonConstants.KEY_TEMPLATE_FILENAME, templateFilename);
            results.Add(CommonConstants.KEY_TABLE_FILENAME, tableLayoutFilename);
            results.Add(CommonConstants.KEY_REPORT_FILENAME, reportFilename);

            // The result page shows the same formatted strings that are stored in results.
            resultPage.tbStaticEquilibrium.Text = StrUtils.Format(aStaticEquilibrium * 100, 1.0, 1);
            resultPage.tbMaxDisplacement.Text = StrUtils.Format(aMaxDisplacement, 1.0, 2);
            resultPage.tbMaxStress.Text = StrUtils.Format(aMaxStress, 1.0, 2);
            resultPage.tbMaxStrain.Text = StrUtils.Format(aMaxStrain, 1.0, 2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override devDept.Eyeshot.viewType GetViewType()
        {
            return devDept.Eyeshot.viewType.IsoTopLeft;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedToZInvertEntities()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> GetReportValues()
        {
            // Returns the shared dictionary itself, so a caller's changes affect what SaveData
            // writes.
            return results;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SaveData()
        {
            // For example, working directory "work", analysis "run1" and extension "res" give
            // "work/run1.res"; LoadData reads the same path.
            string resultFilename = string.Format("{0}.{1}", System.IO.Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);
            // Each key is updated if present and added otherwise, because Add would throw on an
            // existing key.
            if (results.ContainsKey(CommonConstants.KEY_TEMPLATE_FILENAME))
            {
                results[CommonConstants.KEY_TEMPLATE_FILENAME] = templateFilename;
            }
            else
            {
                results.Add(CommonConstants.KEY_TEMPLATE_FILENAME, templateFilename);
            }

            if (results.ContainsKey(CommonConstants.KEY_TABLE_FILENAME))
            {
                results[CommonConstants.KEY_TABLE_FILENAME] = tableLayoutFilename;
            }
            else
            {
                results.Add(CommonConstants.KEY_TABLE_FILENAME, tableLayoutFilename);
            }

            if (results.ContainsKey(CommonConstants.KEY_REPORT_FILENAME))
            {
                results[CommonConstants.KEY_REPORT_FILENAME] = reportFilename;
            }
            else
            {
                results.Add(CommonConstants.KEY_REPORT_FILENAME, reportFilename);
            }

            // The whole dictionary is serialized as one JSON object and overwrites the file.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(results);
            System.IO.File.WriteAllText(resultFilename, json);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool LoadData()
        {
            // loaded stays false unless the file exists and deserializes; a read or parse
            // exception propagates with it still false.
            loaded = false;
            string resultFilename = string.Format("{0}.{1}", System.IO.Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);
            if (!System.IO.File.Exists(resultFilename))
            {
                return false;
            }

            string json = System.IO.File.ReadAllText(resultFilename);
            // The entire results dictionary is replaced by the saved one.
            results = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            loaded = true;

            // Only keys present in the file overwrite the filename fields; missing keys leave the
            // current values.
            if (results.ContainsKey(CommonConstants.KEY_TEMPLATE_FILENAME))
            {
                templateFilename = results[CommonConstants.KEY_TEMPLATE_FILENAME];
            }

            if (results.ContainsKey(CommonConstants.KEY_TABLE_FILENAME))
            {
                tableLayoutFilename = results[CommonConstants.KEY_TABLE_FILENAME];
            }

            if (results.ContainsKey(CommonConstants.KEY_REPORT_FILENAME))
            {
                reportFilename = results[CommonConstants.KEY_REPORT_FILENAME];
            }

            return true;
        }
    }
}
