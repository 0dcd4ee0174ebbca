/*
 * Configures a finite-element study of one pipe element taken from a beam-model solution. It holds
 * the wizard pages, keeps the report, template and table file names, and saves them with the
 * results dictionary as JSON. Write2DAsterExportFiles and Write3DAsterExportFiles take a solution
 * and load case, read the element's end forces, rotate them into global axes and write a sequence
 * of AsterCommand blocks to a command file, after which CreateExportFile writes the export file.
 * Load2DResults and Load3DResults read the solver output back through the OpenMED, Read* and
 * CloseMED helpers on FEABaseConfiguration, fill arrays indexed by node number and publish the
 * maxima. CreatePages must run before the page accessors and report setters, and a write method or
 * SetSolutionAndLoadCase must set model before either load method reads its units.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.IO;
using System.Text;
using System.Linq;
namespace Obdanix.FEA
{
    using Obdanix.Aster.Core;
    using Obdanix.Helper;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Wrappers;
    using devDept.Eyeshot;
    using devDept.Graphics;
    using Newtonsoft.Json;

    using Obdanix.MetaPiping.Project;

    using static Obdanix.Wrappers.StrategyVisitorWrapper;

    /// <summary>
    /// Shared configuration for pipe-element studies; owner, results, loaded and name are
    /// inherited, and derived classes supply the properties and mesh pages through CreatePages.
    /// </summary>
    public class FEACommonConfiguration : FEABaseConfiguration
    {
        /// <summary>
        /// The caller of CreatePages supplies this page and the next; the load methods later test
        /// meshDefinitionPage for FEASimpleMeshDefinitionPage or FEABrickMeshDefinitionPage to read
        /// the mesh size.
        /// </summary>
        protected Page propertiesPage;
        protected Page meshDefinitionPage;
        /// <summary>
        /// Created by CreatePages and null until then; the report setters, InitializeResultPage and
        /// both load methods dereference these pages without a null check.
        /// </summary>
        protected FEAAnalysisPage analysisPage;
        protected FEADetailedResultPage resultPage;
        protected FEAReportingPage reportPage;
        /// <summary>
        /// These three names hold only the file-name part, and empty means none is set; the
        /// directory is kept in the Tag of the matching text box on reportPage.
        /// </summary>
        protected String templateFilename = "";
        protected String tableFilename = "";
        protected String reportFilename = "";
        /// <summary>
        /// Shared state that SetSolutionAndLoadCase or either write method fills in; the load
        /// methods read model.Units, so one of them must run first.
        /// </summary>
        protected IMechanicalSolution solution;
        /// <summary>
        /// Passed both to model.FindLoadCase and to solution.GetForces, so a single value picks the
        /// load case and the force set.
        /// </summary>
        protected int modeOrLoadCaseValue;
        protected Model model;
        /// <summary>
        /// Set by casting model.CalculationCode, so a model whose code is not a PipingCode throws
        /// InvalidCastException in every method that assigns it.
        /// </summary>
        protected PipingCode code;
        /// <summary>
        /// Null when FindLoadCase finds no match; the write methods then return false before they
        /// create any file.
        /// </summary>
        protected LoadCase loadCase;

        /// <summary>
        /// Creates no pages; a derived class must call CreatePages before the page getters or
        /// report methods are used.
        /// </summary>
        public FEACommonConfiguration(FEABaseTemplate aTemplate, String aName)
            : base(aTemplate, aName)
        {
        }

        /// <summary>
        /// The pages of a configuration of an element: its properties and mesh pages, then the
        /// analysis, result and report pages, each joined to the window's callbacks.
        /// </summary>
        protected void CreatePages(Page aPropertiesPage, Page aMeshDefinitionPage)
        {
            propertiesPage = aPropertiesPage;
            meshDefinitionPage = aMeshDefinitionPage;
            // Each generated page is bound to an owner callback; the result and report pages also
            // share owner.workingDirectory, which RemoveReport and the saved data file rely on.
            analysisPage = new FEAAnalysisPage(owner.onAnalyzing);
            // The result page is given the selection controller's model, the same one GetViewType
            // reads, along with the owner's compression setting.
            resultPage = new FEADetailedResultPage(owner.application, owner.selectionController.model, owner.onResultChanged, owner.workingDirectory, owner.acceptCompression);
            reportPage = new FEAReportingPage(owner.application, owner.workingDirectory, owner.OnReporting);
        }

        /// <summary>
        /// Each getter returns the page stored by CreatePages, or null if CreatePages has not run.
        /// </summary>
        public override Page GetPropertiesPage()
        {
            return propertiesPage;
        }

        public override Page GetMeshDefinitionPage()
        {
            return meshDefinitionPage;
        }

        public override Page GetAnalysisPage()
        {
            return analysisPage;
        }

        public override Page GetResultPage()
        {
            return resultPage;
        }

        public override Page GetReportPage()
        {
            return reportPage;
        }

        /// <summary>
        /// Clears the report name and text box first, so a path to a missing file, including the
        /// empty path sent by RemoveReport, leaves no report set.
        /// </summary>
        public override void SetReportFilename(String aFilename)
        {
            reportFilename = "";
            reportPage.ReportTextbox.Text = "";
            reportPage.ReportTextbox.Tag = null;

            if (!File.Exists(aFilename))
                return;

            // An existing path is split into two parts: the name goes to reportFilename and the
            // text box Text, and the directory goes to Tag; for example dir/out.txt stores
            // out.txt, with dir as the Tag.
            reportFilename = Path.GetFileName(aFilename);
            reportPage.ReportTextbox.Text = Path.GetFileName(aFilename);
            reportPage.ReportTextbox.Tag = Path.GetDirectoryName(aFilename);
        }

        /// <summary>
        /// Returns without changing anything when CreateModel(72) is false; otherwise both
        /// templates are cleared before the check below.
        /// </summary>
        public override void SetReportTemplates(String aTemplatefilename, String aTabledefinitionfilename)
        {
            if (!CreateModel(72))
                return;

            templateFilename = "";
            reportPage.TemplateTextbox.Text = "";
            reportPage.TemplateTextbox.Tag = "";
            tableFilename = "";
            reportPage.TableTextbox.Text = "";
            reportPage.TableTextbox.Tag = "";

            // The pair is set only when both files exist, so if either one is missing, both names
            // and both text boxes stay empty.
            if (!File.Exists(aTemplatefilename) || !File.Exists(aTabledefinitionfilename))
                return;

            // Each file goes in the same way as the report: its name to the field and Text, its
            // directory to the text box Tag.
            templateFilename = Path.GetFileName(aTemplatefilename);
            reportPage.TemplateTextbox.Text = Path.GetFileName(aTemplatefilename);
            reportPage.TemplateTextbox.Tag = Path.GetDirectoryName(aTemplatefilename);

            tableFilename = Path.GetFileName(aTabledefinitionfilename);
            reportPage.TableTextbox.Text = Path.GetFileName(aTabledefinitionfilename);
            reportPage.TableTextbox.Tag = Path.GetDirectoryName(aTabledefinitionfilename);
        }

        /// <summary>
        /// Returns only the stored file names, with no directories, so the caller must find the
        /// directories elsewhere, for example in the text box Tags.
        /// </summary>
        public override void GetAllReportFilenames(out String aFilename, out String aTemplatefilename, out String aTabledefinitionfilename)
        {
            aFilename = reportFilename;
            aTemplatefilename = templateFilename;
            aTabledefinitionfilename = tableFilename;
        }

        /// <summary>
        /// Deletes the report file in owner.workingDirectory, not in the directory kept in the
        /// report text box Tag, then clears the stored name.
        /// </summary>
        public void RemoveReport()
        {
            // With an empty reportFilename, Path.Combine returns the working directory itself;
            // File.Exists is false for a directory, so nothing is deleted.
            String aPath = Path.Combine(owner.workingDirectory, reportFilename);

            if (File.Exists(aPath))
            {
                // A failed delete is ignored, and the name is cleared below either way, so
                // afterwards the file may still be on disk while no report is recorded.
                try
                {
                    File.Delete(aPath);
                }
                catch (Exception)
                {
                }
            }

            SetReportFilename("");
        }

        /// <summary>
        /// Passes the plot mode, scale factor and dimension flag straight to the result page.
        /// </summary>
        public override void InitializeResultPage(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
            resultPage.InitializeResultPage(aPlotMode, aFactor, aShowDimensions);
        }

        /// <summary>
        /// Sets the shared solution state without any check; loadCase is null when the mode or load
        /// case value does not match, and a later user must allow for that.
        /// </summary>
        public override void SetSolutionAndLoadCase(IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            solution = aSolution;
            modeOrLoadCaseValue = aModeOrLoadCaseValue;
            model = aSolution.GetAnalysisModel();
            code = (PipingCode)model.CalculationCode;
            loadCase = model.FindLoadCase(modeOrLoadCaseValue);
        }

        /// <summary>
        /// Has a side effect: when a model is selected, the owner's design orientation is set to
        /// follow the model's vertical axis before a view is chosen.
        /// </summary>
        public override viewType GetViewType()
        {
            // With no selected model, the orientation is left unchanged and the dimetric view is
            // returned.
            if (owner.selectionController.model == null)
                return viewType.Dimetric;

            // A Z-vertical model gets the Z-up orientation and a dimetric view; any other model
            // gets the Y-up orientation and a top view.
            owner.design.OrientationMode = owner.selectionController.model.ZVertical ? orientationType.UpAxisZ : orientationType.UpAxisY;
            if (!owner.selectionController.model.ZVertical)
            {
                return viewType.Top;
            }

            return viewType.Dimetric;
        }

        /// <summary>
        /// Entities are never inverted along Z for this configuration.
        /// </summary>
        public override bool NeedToZInvertEntities()
        {
            return false;
        }

        /// <summary>
        /// Returns the inherited results dictionary itself, so a caller that edits it changes the
        /// data that SaveData writes.
        /// </summary>
        public override Dictionary<String, String> GetReportValues()
        {
            return results;
        }

        /// <summary>
        /// Writes nothing unless CreateModel(76) is true; the data file path comes from the working
        /// directory, the analysis name and the owner's file extension.
        /// </summary>
        public override void SaveData()
        {
            if (CreateModel(76))
            {
                // LoadData builds the same path with the same format, so the two methods find the
                // same file.
                String aFile = String.Format(HiddenString(56), Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);

                // Inserts or updates the three file-name keys, so the JSON always carries the
                // current template, table and report names next to the computed results.
                if (results.ContainsKey(HiddenString(232)))
                {
                    results[HiddenString(232)] = templateFilename;
                }
                else
                {
                    results.Add(HiddenString(232), templateFilename);
                }

                if (results.ContainsKey(HiddenString(236)))
                {
                    results[HiddenString(236)] = tableFilename;
                }
                else
                {
                    results.Add(HiddenString(236), tableFilename);
                }

                if (results.ContainsKey(HiddenString(240)))
                {
                    results[HiddenString(240)] = reportFilename;
                }
                else
                {
                    results.Add(HiddenString(240), reportFilename);
                }

                // The whole dictionary is serialized as one JSON object, and File.WriteAllText
                // replaces any earlier file.
                String aTextReports = JsonConvert.SerializeObject(results);
                File.WriteAllText(aFile, aTextReports);
            }
        }

        /// <summary>
        /// Returns false only when the data file is missing on the disk branch; both branches
        /// finish by reading the table and report names when their keys exist.
        /// </summary>
        public override bool LoadData()
        {
            String aTextReports;

            // When CreateModel(80) is true, the results already in memory are used, and the
            // indexer throws KeyNotFoundException if the template key is absent.
            if (CreateModel(80))
            {
                templateFilename = results[HiddenString(232)];
            }
            else
            {
                // loaded stays false if the file is missing or the JSON cannot be read, and
                // becomes true only after a successful deserialize.
                loaded = false;

                String aFile = String.Format(HiddenString(56), Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);

                if (File.Exists(aFile))
                    aTextReports = File.ReadAllText(aFile);
                else
                    return false;

                // The deserialized dictionary replaces results completely, so values from an
                // earlier load do not remain.
                results = JsonConvert.DeserializeObject<Dictionary<String, String>>(aTextReports);
                loaded = true;

                // On this branch the template key is optional, unlike the in-memory branch above.
                if (results.ContainsKey(HiddenString(232)))
                    templateFilename = results[HiddenString(232)];
            }

            if (results.ContainsKey(HiddenString(236)))
                tableFilename = results[HiddenString(236)];

            if (results.ContainsKey(HiddenString(240)))
                reportFilename = results[HiddenString(240)];

            return true;
        }

        /// <summary>
        /// Returns false when no load case matches or the element is not in model.Elements;
        /// otherwise it writes the command file and the export file and returns true.
        /// </summary>
        public bool Write2DAsterExportFiles(String aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue, Piping piping, double extend)
        {
            // Any earlier report is removed first, so a report from a previous run is not left
            // paired with the new export.
            RemoveReport();
            solution = aSolution;
            modeOrLoadCaseValue = aModeOrLoadCaseValue;
            model = aSolution.GetAnalysisModel();
            code = (PipingCode)model.CalculationCode;
            loadCase = model.FindLoadCase(modeOrLoadCaseValue);

            if (loadCase == null || model.Elements.IndexOf(piping) == -1)
                return false;

            // The reference static case is the load case's RefCase. If there is none, it is the
            // load case itself when that is a StaticCase, or the model's modal reference case for
            // a dynamic case; otherwise it stays null.
            StaticCase aRefStatic = loadCase.RefCase;

            if (aRefStatic == null)
            {
                StaticCase aStatic = loadCase as StaticCase;

                if (aStatic != null)
                    aRefStatic = aStatic;
                else if (loadCase.IsDynamic)
                    aRefStatic = model.ModalRefCase;
            }

            // Without an operating condition, the temperature falls back to
            // model.DefaultRoomTemperature and the pressure to zero.
            OperatingCondition aOp = aRefStatic?.GetOperatingCondition(piping);
            double aTemperature = aOp != null ? aOp.Temperature : model.DefaultRoomTemperature;
            double aPressure = aOp != null ? aOp.Pressure : 0;
            // Two material properties are looked up at the operating temperature and scaled by
            // 1.0e-6; both are written to the material block below.
            double anAlpha = piping.Material.GetProperty(HiddenString(244), aTemperature, 0) * 1.0e-6;
            double aSecondProperty = piping.Material.GetProperty(HiddenString(248), aTemperature, 0) * 1.0e-6;

            // The force array holds twelve values per element, in model.Elements order; for an
            // element at position 3, index is 36 and the entries read are 42 to 47.
            var aForces = new double[model.Elements.Count * 12];
            solution.GetForces(aModeOrLoadCaseValue, 0, ref aForces);
            int index = model.Elements.IndexOf(piping) * 12;
            // The last six of the element's twelve values are negated, then combined below with
            // the end-node axes.
            var fx = -aForces[index + 6];
            var fy = -aForces[index + 7];
            var fz = -aForces[index + 8];
            var mx = -aForces[index + 9];
            var my = -aForces[index + 10];
            var mz = -aForces[index + 11];
            Vector3D axis1Start = new Vector3D(), axis2Start = new Vector3D(), axis3Start = new Vector3D();
            Vector3D axis1End = new Vector3D(), axis2End = new Vector3D(), axis3End = new Vector3D();
            // Axis set 0 is taken at the start of the element and set 1 at its end; the end axes
            // rotate the force and moment, and the start axes place the start point and the wall
            // direction.
            piping.GetLocalAxes(0, out axis1Start, out axis2Start, out axis3Start);
            piping.GetLocalAxes(1, out axis1End, out axis2End, out axis3End);
            // Moves the moment across the extension length: mx loses fy*extend and my gains
            // fx*extend. For example, fx=2, fy=3 and extend=0.5 give mxShifted=mx-1.5 and my
            // increased by 1.0.
            var mxShifted = mx - fy * extend;
            my += fx * extend;
            // Adds pressure times the area of the diameter InsideDiameter+Thickness to the axial
            // force; for example, 0.1 and 0.01 with a pressure of 1e6 add about 9503.3.
            fz += Math.PI * Math.Pow(piping.InsideDiameter + piping.Thickness, 2) * aPressure / 4.0;
            // Converts the local components to global ones using the end axes, so the load is
            // written in world coordinates.
            Vector3D aForce = fx * axis1End + fy * axis2End + fz * axis3End;
            Vector3D aMoment = mxShifted * axis1End + my * axis2End + mz * axis3End;

            // The command file takes aFilename with its extension changed; CreateExportFile points
            // to the same path through the same HiddenString(252).
            StreamWriter sw = new StreamWriter(Path.ChangeExtension(aFilename, HiddenString(252)));
            sw.WriteLine(HiddenString(256));
            // Joined by plain string concatenation, not Path.Combine, so the value returned by
            // HiddenString(260) is appended to the directory name exactly as it is.
            String aMeshFile = Path.GetDirectoryName(aFilename) + HiddenString(260);
            AsterCommand aData;

            sw.WriteLine(HiddenString(264) + aMeshFile + HiddenString(268));
            sw.WriteLine(HiddenString(272));
            sw.WriteLine(HiddenString(276));

            // Each block builds an AsterCommand and writes it to sw with Output; later blocks
            // refer to earlier results by reusing the same HiddenString argument, as 284 and 308
            // do here.
            aData = new AsterCommand(HiddenString(280), HiddenString(284), "");
            aData.AddField(HiddenString(288), HiddenString(292));
            aData.AddField(HiddenString(296), HiddenString(300));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(304), HiddenString(308), "");
            aData.AddField(HiddenString(312), HiddenString(284));
            aData.Add_Ffield(HiddenString(316));
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(328), HiddenString(308), "");
            aData.AddField(HiddenString(332), HiddenString(308));
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(336));
            aData.Add_FfieldField(HiddenString(340), "");
            aData.Add_FfieldFieldValue(HiddenString(344));
            aData.Add_FfieldFieldValue(HiddenString(348));
            aData.Add_FfieldField(HiddenString(352), HiddenString(356));
            aData.Add_Ffield(HiddenString(360));
            aData.Add_FfieldField(HiddenString(364), HiddenString(368));
            // The start point is moved back along the start axis by extend and written multiplied
            // by 1000; for example, Node1 at (1,0,0) with axis (1,0,0) and extend 0.2 gives
            // 800,0,0.
            Point3D worldStart = piping.Node1.Coor - axis3Start * extend;
            aData.Add_FfieldField(HiddenString(372), String.Format(HiddenString(376), worldStart.X * 1000, worldStart.Y * 1000, worldStart.Z * 1000));
            aData.Add_FfieldField(HiddenString(380), HiddenString(384));
            aData.Add_FfieldField(HiddenString(388), HiddenString(384));
            aData.Add_FfieldField(HiddenString(352), HiddenString(392));
            // Opens a second group with the same keys for the end point; the two groups carry
            // labels 392 and 396, which the support and end-load blocks use again further on.
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(364), HiddenString(368));
            // The end point is moved forward along the end axis by extend, so the modelled length
            // grows by extend at each end.
            Point3D worldEnd = piping.Node2.Coor + axis3End * extend;
            aData.Add_FfieldField(HiddenString(372), String.Format(HiddenString(376), worldEnd.X * 1000, worldEnd.Y * 1000, worldEnd.Z * 1000));
            aData.Add_FfieldField(HiddenString(380), HiddenString(384));
            aData.Add_FfieldField(HiddenString(388), HiddenString(384));
            aData.Add_FfieldField(HiddenString(352), HiddenString(396));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(400), HiddenString(308), "");
            aData.AddField(HiddenString(332), HiddenString(308));
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(404));
            aData.Add_FfieldField(HiddenString(320), HiddenString(408));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(412), HiddenString(416), "");
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(420));
            aData.Add_FfieldField(HiddenString(320), HiddenString(408));
            aData.Add_FfieldField(HiddenString(424), HiddenString(428));
            aData.Add_FfieldField(HiddenString(432), HiddenString(436));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Add_FfieldField(HiddenString(424), HiddenString(428));
            aData.Add_FfieldField(HiddenString(432), HiddenString(440));
            aData.Output(sw);

            // The material block writes anAlpha, the material's Poisson value, aSecondProperty and
            // anAlpha*0.001, all with the number format from HiddenString(460).
            aData = new AsterCommand(HiddenString(444), HiddenString(448), "");
            aData.Add_Ffield(HiddenString(452));
            aData.Add_FfieldField(HiddenString(456), String.Format(HiddenString(460), anAlpha));
            aData.Add_FfieldField(HiddenString(464), String.Format(HiddenString(460), piping.Material.Poisson));
            aData.Add_Ffield(HiddenString(468));
            aData.Add_FfieldField(HiddenString(248), String.Format(HiddenString(460), aSecondProperty));
            aData.Add_FfieldField(HiddenString(472), String.Format(HiddenString(460), anAlpha * 0.001));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(476), HiddenString(480), "");
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(420));
            aData.Add_FfieldField(HiddenString(484), HiddenString(488));
            aData.Add_FfieldField(HiddenString(492), HiddenString(448));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(496), HiddenString(500), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(508));
            aData.Add_FfieldField(HiddenString(320), HiddenString(408));
            // This group is present only in the 2D writer: the thickness multiplied by 1000, and
            // an orientation vector taken below from the start axes.
            aData.Add_FfieldField(HiddenString(512), String.Format(HiddenString(460), piping.Thickness * 1000));
            aData.Add_FfieldField(HiddenString(516), HiddenString(520));
            // The sum of the first and third start axes, not normalized; for example,
            // (1,0,0)+(0,0,1) is written as 1,0,1.
            Vector3D aDirection = axis1Start + axis3Start;
            aData.Add_FfieldField(HiddenString(524), String.Format(HiddenString(528), aDirection.X, aDirection.Y, aDirection.Z));
            aData.Add_Ffield(HiddenString(532));
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Add_FfieldField(HiddenString(536), HiddenString(540));
            aData.Add_FfieldField(HiddenString(544), HiddenString(548));
            // The outside radius and the thickness are both multiplied by 1000 before formatting.
            aData.Add_FfieldField(HiddenString(552), String.Format(HiddenString(556), piping.OutsideDiameter * 1000 / 2, piping.Thickness * 1000));
            aData.Output(sw);

            // The support block refers to the end-point labels 392 and 396 and, in the 2D writer
            // only, passes each end's third axis as a vector.
            aData = new AsterCommand(HiddenString(560), HiddenString(564), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(568));
            aData.Add_FfieldField(HiddenString(572), HiddenString(392));
            aData.Add_FfieldField("", HiddenString(576));
            aData.Add_Ffield(HiddenString(580));
            aData.Add_FfieldField(HiddenString(364), HiddenString(584));
            aData.Add_FfieldField(HiddenString(588), HiddenString(592));
            aData.Add_FfieldField(HiddenString(596), HiddenString(392));
            aData.Add_FfieldField(HiddenString(600), HiddenString(500));
            aData.Add_FfieldField(HiddenString(604), String.Format(HiddenString(528), axis3Start.X, axis3Start.Y, axis3Start.Z));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(364), HiddenString(584));
            aData.Add_FfieldField(HiddenString(588), HiddenString(608));
            aData.Add_FfieldField(HiddenString(596), HiddenString(396));
            aData.Add_FfieldField(HiddenString(600), HiddenString(500));
            aData.Add_FfieldField(HiddenString(604), String.Format(HiddenString(528), axis3End.X, axis3End.Y, axis3End.Z));
            aData.Output(sw);

            // The end load uses label 396: force components as computed and moment components
            // multiplied by 1000.
            aData = new AsterCommand(HiddenString(560), HiddenString(612), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(616));
            aData.Add_FfieldField(HiddenString(572), HiddenString(396));
            aData.Add_FfieldField("", String.Format(HiddenString(620), aForce.X, aForce.Y, aForce.Z, aMoment.X * 1000, aMoment.Y * 1000, aMoment.Z * 1000));
            aData.Output(sw);

            // The pressure load block writes aPressure multiplied by 1.0e-6.
            aData = new AsterCommand(HiddenString(560), HiddenString(624), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(628));
            aData.Add_FfieldField(HiddenString(320), HiddenString(408));
            aData.Add_FfieldField(HiddenString(632), String.Format(HiddenString(460), aPressure * 1.0e-6));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(636), HiddenString(640), "");
            aData.AddField(HiddenString(644), HiddenString(648));
            aData.Add_Ffield(HiddenString(652));
            aData.Add_FfieldField(HiddenString(656), HiddenString(660));
            aData.Add_FfieldField(HiddenString(664), 1.ToString());
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(668), HiddenString(672), "");
            aData.Add_Ffield(HiddenString(676));
            aData.Add_FfieldField(HiddenString(680), HiddenString(640));
            aData.Add_Ffield(HiddenString(684));
            aData.Add_FfieldField(HiddenString(688), HiddenString(692));
            aData.Add_FfieldField(HiddenString(696), HiddenString(700));
            aData.Add_FfieldField(HiddenString(704), HiddenString(708));
            aData.Add_FfieldField(HiddenString(712), HiddenString(716));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(720), HiddenString(724), "");
            aData.AddField(HiddenString(728), HiddenString(732));
            aData.AddField(HiddenString(552), HiddenString(736));
            aData.AddField(HiddenString(740), HiddenString(744));
            aData.Output(sw);

            // The solve block refers to the three load blocks built with HiddenString(560) through
            // their names 564, 612 and 624, and to earlier results 480, 500 and 416.
            aData = new AsterCommand(HiddenString(748), HiddenString(752), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.AddField(HiddenString(756), HiddenString(480));
            aData.AddField(HiddenString(600), HiddenString(500));
            aData.Add_Ffield(HiddenString(760));
            aData.Add_FfieldField(HiddenString(764), HiddenString(768));
            aData.Add_FfieldField(HiddenString(772), HiddenString(776));
            aData.Add_FfieldField(HiddenString(780), HiddenString(784));
            aData.Add_Ffield(HiddenString(788));
            aData.Add_FfieldField(HiddenString(792), HiddenString(564));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(792), HiddenString(612));
            aData.Add_FfieldField(HiddenString(796), HiddenString(724));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(792), HiddenString(624));
            aData.Add_FfieldField(HiddenString(796), HiddenString(724));
            aData.Add_FfieldField(HiddenString(800), HiddenString(804));
            aData.Add_Ffield(HiddenString(808));
            aData.Add_FfieldField(HiddenString(812), HiddenString(816));
            aData.Add_FfieldField(HiddenString(820), HiddenString(824));
            aData.Add_FfieldField(HiddenString(320), HiddenString(356));
            aData.Add_Ffield(HiddenString(828));
            aData.Add_FfieldField(HiddenString(832), HiddenString(836));
            aData.Add_FfieldField(HiddenString(840), HiddenString(844));
            aData.Add_Ffield(HiddenString(848));
            aData.Add_FfieldField(HiddenString(852), HiddenString(856));
            aData.Add_Ffield(HiddenString(860));
            aData.Add_FfieldField(HiddenString(680), HiddenString(672));
            aData.Add_FfieldField(HiddenString(864), HiddenString(660));
            aData.Add_Ffield(HiddenString(868));
            aData.Add_FfieldField(HiddenString(872), HiddenString(660));
            aData.Add_Ffield(HiddenString(876));
            aData.Add_FfieldField(HiddenString(288), HiddenString(880));
            aData.Output(sw);

            // The 2D writer passes false, so the output command holds only the three groups
            // without the compression group.
            Output2DResults(sw, false);
            // The closing line is written and the stream closed before the export file is created,
            // so the command file is complete when the export file points to it.
            sw.WriteLine(HiddenString(884));
            sw.Close();
            CreateExportFile(aFilename);
            return true;
        }

        /// <summary>
        /// When CreateModel(88) is false, all four arrays are null and results and the page are
        /// left untouched.
        /// </summary>
        public void Load2DResults(String aMEDFile, Element element, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            if (!CreateModel(88))
            {
                displacements = null;
                stresses = null;
                strains = null;
                others = null;
                return;
            }

            // The results are cleared before filling, so the Add calls below do not meet keys left
            // from an earlier load.
            results.Clear();

            double aStaticEquilibrium = 0;
            // Both factors divide by the model's unit multipliers, converting from the scale used
            // in the file into display units; for example, a multiplier of 1 turns 2.5 into 0.0025
            // for displacement and 2.5e6 for stress.
            double aDisplacementFactor = 0.001 / model.Units.GetUnitMultiplier(UNIT.Displacement);
            double aStressFactor = 1.0e+6 / model.Units.GetUnitMultiplier(UNIT.Stress);

            IntPtr med = IntPtr.Zero;
            // The element count comes from the mesh file with its extension changed to
            // HiddenString(888), the same path CreateExportFile records; that file is closed
            // before the results file is opened.
            FEABaseConfiguration.OpenMED(Path.ChangeExtension(aMEDFile, HiddenString(888)), ref med);

            //read basic information
            var buffer = new StringBuilder(65);
            int NbElements = 0, MaxTypNo = 0, MaxNumNod = 0;
            FEABaseConfiguration.ReadMeshInfo(med, buffer, ref NbElements, ref MaxTypNo, ref MaxNumNod);
            FEABaseConfiguration.CloseMED(med);

            FEABaseConfiguration.OpenMED(aMEDFile, ref med);
            int NbNodes = 0, NodeTypNo = 0, NodeNumNod = 0;
            // The same buffer is reused, so after this call it holds the name from the results
            // file, which ReadMeshNodes then receives.
            FEABaseConfiguration.ReadMeshInfo(med, buffer, ref NbNodes, ref NodeTypNo, ref NodeNumNod);

            //read nodes
            Byte[] aNodeName = new Byte[NbNodes * 16];
            double[] aCoordinates = new double[3 * NbNodes];
            FEABaseConfiguration.ReadMeshNodes(med, buffer.ToString(), NbNodes, aNodeName, aCoordinates);
            int[] anOrder = new int[NbNodes];

            Byte[] buf16 = new Byte[16];
            for (int i = 0; i < NbNodes; i++)
            {
                Array.Copy(aNodeName, i * 16, buf16, 0, 16);
                int nameNumber;
                // An unparsable number gives 0 and so an order of -1, and a name that is empty
                // after trimming makes Substring(1) throw ArgumentOutOfRangeException.
                int.TryParse(Encoding.UTF8.GetString(buf16).TrimEnd().Substring(1), out nameNumber);
                anOrder[i] = nameNumber - 1;
            }

            // The arrays are sized from the count in the mesh file, with six displacement values
            // per entry, and are indexed through anOrder and not by file position.
            others = new double[NbElements];
            displacements = new double[NbElements * 6];
            stresses = new double[NbElements];
            strains = new double[NbElements];
            // Hands the open handle, order map and factors to the other Load2DResults overload,
            // which returns the three maxima; the handle is closed only after it returns.
            Load2DResults(med, anOrder, aDisplacementFactor, aStressFactor, displacements, stresses, strains, out double aMaxDisplacement, out double aMaxStress, out double aMaxStrain);
            FEABaseConfiguration.CloseMED(med);

            // The size stays 0 when the mesh page is of another type; with a matching page, a
            // failed parse also sets it to 0.
            double aSize = 0;

            if (meshDefinitionPage is FEASimpleMeshDefinitionPage)
            {
                double.TryParse(((FEASimpleMeshDefinitionPage)meshDefinitionPage).SizeTextbox.Text, out aSize);
            }
            else if (meshDefinitionPage is FEABrickMeshDefinitionPage)
            {
                double.TryParse(((FEABrickMeshDefinitionPage)meshDefinitionPage).SizeTextbox.Text, out aSize);
            }

            //fill basic results
            results.Add(HiddenString(120), owner.analyseName);
            results.Add(HiddenString(124), owner.studyName);
            results.Add(HiddenString(136), this.name);
            results.Add(HiddenString(892), aSize.ToString());
            results.Add(HiddenString(156), FEAHelper.GetElementName(element));
            results.Add(HiddenString(160), owner.currentModeOrLoadCaseIndex.ToString());
            results.Add(HiddenString(140), StrUtils.Format(aStaticEquilibrium * 100, 1, 1));
            results.Add(HiddenString(164), StrUtils.Format(aMaxDisplacement, 1, 2));
            results.Add(HiddenString(128), StrUtils.Format(aMaxStress, 1, 2));
            results.Add(HiddenString(132), StrUtils.Format(aMaxStrain, 1, 2));
            results.Add(HiddenString(232), templateFilename);
            results.Add(HiddenString(236), tableFilename);
            results.Add(HiddenString(240), reportFilename);

            // The page text boxes receive the same formatted strings stored in results, so the
            // report and the screen agree.
            resultPage.tbStaticEquilibrium.Text = StrUtils.Format(aStaticEquilibrium * 100, 1, 1);
            resultPage.tbMaxDisplacement.Text = StrUtils.Format(aMaxDisplacement, 1, 2);
            resultPage.tbMaxStress.Text = StrUtils.Format(aMaxStress, 1, 2);
            resultPage.tbMaxStrain.Text = StrUtils.Format(aMaxStrain, 1, 2);
        }

        /// <summary>
        /// Follows the same steps as the 2D writer but writes a different mesh and model setup, and
        /// includes its own output command instead of calling Output2DResults.
        /// </summary>
        public bool Write3DAsterExportFiles(String aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue, Piping piping, double extend)
        {
            RemoveReport();
            solution = aSolution;
            modeOrLoadCaseValue = aModeOrLoadCaseValue;
            model = aSolution.GetAnalysisModel();
            code = (PipingCode)model.CalculationCode;
            loadCase = model.FindLoadCase(modeOrLoadCaseValue);

            if (loadCase == null || model.Elements.IndexOf(piping) == -1)
                return false;

            StaticCase aRefStatic = loadCase.RefCase;

            if (aRefStatic == null)
            {
                StaticCase aStatic = loadCase as StaticCase;

                if (aStatic != null)
                    aRefStatic = aStatic;
                else if (loadCase.IsDynamic)
                    aRefStatic = model.ModalRefCase;
            }

            OperatingCondition aOp = aRefStatic?.GetOperatingCondition(piping);
            double aTemperature = aOp != null ? aOp.Temperature : model.DefaultRoomTemperature;
            double aPressure = aOp != null ? aOp.Pressure : 0;
            double anAlpha = piping.Material.GetProperty(HiddenString(244), aTemperature, 0) * 1.0e-6;
            double aSecondProperty = piping.Material.GetProperty(HiddenString(248), aTemperature, 0) * 1.0e-6;

            var aForces = new double[model.Elements.Count * 12];
            solution.GetForces(aModeOrLoadCaseValue, 0, ref aForces);
            int index = model.Elements.IndexOf(piping) * 12;
            var fx = -aForces[index + 6];
            var fy = -aForces[index + 7];
            var fz = -aForces[index + 8];
            var mx = -aForces[index + 9];
            var my = -aForces[index + 10];
            var mz = -aForces[index + 11];
            Vector3D axis1Start = new Vector3D(), axis2Start = new Vector3D(), axis3Start = new Vector3D();
            Vector3D axis1End = new Vector3D(), axis2End = new Vector3D(), axis3End = new Vector3D();
            piping.GetLocalAxes(0, out axis1Start, out axis2Start, out axis3Start);
            piping.GetLocalAxes(1, out axis1End, out axis2End, out axis3End);
            var mxShifted = mx - fy * extend;
            my += fx * extend;
            // Unlike the 2D writer, the pressure end force here uses only InsideDiameter; for
            // example, 0.1 with a pressure of 1e6 adds about 7854.0.
            fz += Math.PI * Math.Pow(piping.InsideDiameter, 2) * aPressure / 4.0;
            Vector3D aForce = fx * axis1End + fy * axis2End + fz * axis3End;
            Vector3D aMoment = mxShifted * axis1End + my * axis2End + mz * axis3End;

            StreamWriter sw = new StreamWriter(Path.ChangeExtension(aFilename, HiddenString(252)));
            // Two extra header lines come before the common opening line.
            sw.WriteLine(HiddenString(896));
            sw.WriteLine(HiddenString(900));
            sw.WriteLine(HiddenString(256));
            String aMeshFile = Path.GetDirectoryName(aFilename) + HiddenString(260);
            AsterCommand aData;

            sw.WriteLine(HiddenString(264) + aMeshFile + HiddenString(268));
            sw.WriteLine(HiddenString(272));
            sw.WriteLine(HiddenString(276));

            aData = new AsterCommand(HiddenString(280), HiddenString(284), "");
            aData.AddField(HiddenString(288), HiddenString(292));
            aData.AddField(HiddenString(296), HiddenString(300));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(304), HiddenString(308), "");
            aData.AddField(HiddenString(312), HiddenString(284));
            aData.Add_Ffield(HiddenString(316));
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(328), HiddenString(308), "");
            aData.AddField(HiddenString(332), HiddenString(308));
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(336));
            aData.Add_FfieldField(HiddenString(340), "");
            aData.Add_FfieldFieldValue(HiddenString(344));
            // The mesh block gets a single field value and a different label than the 2D version;
            // the two end-point groups below are the same.
            aData.Add_FfieldField(HiddenString(352), HiddenString(904));
            aData.Add_Ffield(HiddenString(360));
            aData.Add_FfieldField(HiddenString(364), HiddenString(368));
            Point3D worldStart = piping.Node1.Coor - axis3Start * extend;
            aData.Add_FfieldField(HiddenString(372), String.Format(HiddenString(376), worldStart.X * 1000, worldStart.Y * 1000, worldStart.Z * 1000));
            aData.Add_FfieldField(HiddenString(380), HiddenString(384));
            aData.Add_FfieldField(HiddenString(388), HiddenString(384));
            aData.Add_FfieldField(HiddenString(352), HiddenString(392));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(364), HiddenString(368));
            Point3D worldEnd = piping.Node2.Coor + axis3End * extend;
            aData.Add_FfieldField(HiddenString(372), String.Format(HiddenString(376), worldEnd.X * 1000, worldEnd.Y * 1000, worldEnd.Z * 1000));
            aData.Add_FfieldField(HiddenString(380), HiddenString(384));
            aData.Add_FfieldField(HiddenString(388), HiddenString(384));
            aData.Add_FfieldField(HiddenString(352), HiddenString(396));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(400), HiddenString(308), "");
            aData.AddField(HiddenString(332), HiddenString(308));
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(908));
            aData.Add_FfieldField(HiddenString(320), HiddenString(912));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(412), HiddenString(416), "");
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(420));
            aData.Add_FfieldField(HiddenString(320), HiddenString(916));
            aData.Add_FfieldField(HiddenString(424), HiddenString(428));
            aData.Add_FfieldField(HiddenString(432), HiddenString(920));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Add_FfieldField(HiddenString(424), HiddenString(428));
            aData.Add_FfieldField(HiddenString(432), HiddenString(440));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(444), HiddenString(448), "");
            aData.Add_Ffield(HiddenString(452));
            aData.Add_FfieldField(HiddenString(456), String.Format(HiddenString(460), anAlpha));
            aData.Add_FfieldField(HiddenString(464), String.Format(HiddenString(460), piping.Material.Poisson));
            aData.Add_Ffield(HiddenString(468));
            aData.Add_FfieldField(HiddenString(248), String.Format(HiddenString(460), aSecondProperty));
            aData.Add_FfieldField(HiddenString(472), String.Format(HiddenString(460), anAlpha * 0.001));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(476), HiddenString(480), "");
            aData.AddField(HiddenString(312), HiddenString(308));
            aData.Add_Ffield(HiddenString(420));
            aData.Add_FfieldField(HiddenString(484), HiddenString(488));
            aData.Add_FfieldField(HiddenString(492), HiddenString(448));
            aData.Output(sw);

            // This block has only the 532 group, with outside radius and thickness; the thickness
            // and orientation group of the 2D writer is left out.
            aData = new AsterCommand(HiddenString(496), HiddenString(500), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(532));
            aData.Add_FfieldField(HiddenString(320), HiddenString(324));
            aData.Add_FfieldField(HiddenString(536), HiddenString(540));
            aData.Add_FfieldField(HiddenString(544), HiddenString(548));
            aData.Add_FfieldField(HiddenString(552), String.Format(HiddenString(556), piping.OutsideDiameter * 1000 / 2, piping.Thickness * 1000));
            aData.Output(sw);

            // The support groups use 924, 928 and 936 and end with the pair 932 and 836, and no
            // axis vectors are passed here.
            aData = new AsterCommand(HiddenString(560), HiddenString(564), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(568));
            aData.Add_FfieldField(HiddenString(572), HiddenString(392));
            aData.Add_FfieldField("", HiddenString(576));
            aData.Add_Ffield(HiddenString(580));
            aData.Add_FfieldField(HiddenString(364), HiddenString(924));
            aData.Add_FfieldField(HiddenString(588), HiddenString(928));
            aData.Add_FfieldField(HiddenString(596), HiddenString(392));
            aData.Add_FfieldField(HiddenString(932), HiddenString(836));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(364), HiddenString(924));
            aData.Add_FfieldField(HiddenString(588), HiddenString(936));
            aData.Add_FfieldField(HiddenString(596), HiddenString(396));
            aData.Add_FfieldField(HiddenString(932), HiddenString(836));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(560), HiddenString(612), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(616));
            aData.Add_FfieldField(HiddenString(572), HiddenString(396));
            aData.Add_FfieldField("", String.Format(HiddenString(620), aForce.X, aForce.Y, aForce.Z, aMoment.X * 1000, aMoment.Y * 1000, aMoment.Z * 1000));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(560), HiddenString(624), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.Add_Ffield(HiddenString(940));
            aData.Add_FfieldField(HiddenString(320), HiddenString(912));
            aData.Add_FfieldField(HiddenString(632), String.Format(HiddenString(460), aPressure * 1.0e-6));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(636), HiddenString(640), "");
            aData.AddField(HiddenString(644), HiddenString(648));
            aData.Add_Ffield(HiddenString(652));
            aData.Add_FfieldField(HiddenString(656), HiddenString(660));
            aData.Add_FfieldField(HiddenString(664), 1.ToString());
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(668), HiddenString(672), "");
            aData.Add_Ffield(HiddenString(676));
            aData.Add_FfieldField(HiddenString(680), HiddenString(640));
            aData.Add_Ffield(HiddenString(684));
            aData.Add_FfieldField(HiddenString(688), HiddenString(692));
            aData.Add_FfieldField(HiddenString(696), HiddenString(700));
            aData.Add_FfieldField(HiddenString(704), HiddenString(708));
            aData.Add_FfieldField(HiddenString(712), HiddenString(716));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(720), HiddenString(724), "");
            aData.AddField(HiddenString(728), HiddenString(732));
            aData.AddField(HiddenString(552), HiddenString(736));
            aData.AddField(HiddenString(740), HiddenString(744));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(748), HiddenString(752), "");
            aData.AddField(HiddenString(504), HiddenString(416));
            aData.AddField(HiddenString(756), HiddenString(480));
            aData.AddField(HiddenString(600), HiddenString(500));
            aData.Add_Ffield(HiddenString(760));
            aData.Add_FfieldField(HiddenString(764), HiddenString(768));
            aData.Add_FfieldField(HiddenString(772), HiddenString(776));
            aData.Add_FfieldField(HiddenString(780), HiddenString(784));
            aData.Add_Ffield(HiddenString(788));
            aData.Add_FfieldField(HiddenString(792), HiddenString(564));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(792), HiddenString(612));
            aData.Add_FfieldField(HiddenString(796), HiddenString(724));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(792), HiddenString(624));
            aData.Add_FfieldField(HiddenString(796), HiddenString(724));
            aData.Add_FfieldField(HiddenString(800), HiddenString(804));
            aData.Add_Ffield(HiddenString(808));
            aData.Add_FfieldField(HiddenString(812), HiddenString(816));
            aData.Add_FfieldField(HiddenString(820), HiddenString(824));
            aData.Add_FfieldField(HiddenString(320), HiddenString(904));
            aData.Add_Ffield(HiddenString(828));
            aData.Add_FfieldField(HiddenString(832), HiddenString(836));
            aData.Add_FfieldField(HiddenString(840), HiddenString(844));
            aData.Add_Ffield(HiddenString(848));
            aData.Add_FfieldField(HiddenString(852), HiddenString(856));
            aData.Add_Ffield(HiddenString(860));
            aData.Add_FfieldField(HiddenString(680), HiddenString(672));
            aData.Add_FfieldField(HiddenString(864), HiddenString(660));
            aData.Add_Ffield(HiddenString(868));
            aData.Add_FfieldField(HiddenString(872), HiddenString(660));
            aData.Add_Ffield(HiddenString(876));
            aData.Add_FfieldField(HiddenString(288), HiddenString(880));
            aData.Output(sw);

            // Two extra commands follow the solve, each reading result 752 and ending with the 872
            // field.
            aData = new AsterCommand(HiddenString(944), HiddenString(752), "");
            aData.AddField(HiddenString(332), HiddenString(752));
            aData.AddField(HiddenString(948), HiddenString(752));
            aData.AddField(HiddenString(952), HiddenString(956));
            aData.AddField(HiddenString(872), HiddenString(660));
            aData.Output(sw);

            aData = new AsterCommand(HiddenString(944), HiddenString(752), "");
            aData.AddField(HiddenString(332), HiddenString(752));
            aData.AddField(HiddenString(948), HiddenString(752));
            aData.AddField(HiddenString(960), HiddenString(964));
            aData.AddField(HiddenString(968), HiddenString(972));
            aData.AddField(HiddenString(872), HiddenString(660));
            aData.Output(sw);

            // An output command written inline with four groups, the fourth with key 1016, which
            // matches the compression group of Output2DResults, here paired with 1020.
            aData = new AsterCommand(HiddenString(976), "", "");
            aData.AddField(HiddenString(296), HiddenString(300));
            aData.AddField(HiddenString(288), HiddenString(980));
            aData.Add_Ffield(HiddenString(984));
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(992));
            aData.Add_FfieldField(HiddenString(996), HiddenString(1000));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(1004));
            aData.Add_FfieldField(HiddenString(996), HiddenString(1000));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(1008));
            aData.Add_FfieldField(HiddenString(996), HiddenString(1012));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(1016));
            aData.Add_FfieldField(HiddenString(1020), HiddenString(836));
            aData.Output(sw);

            sw.WriteLine(HiddenString(884));
            sw.Close();
            CreateExportFile(aFilename);
            return true;
        }

        /// <summary>
        /// Writes the output command of the shell model: displacements, stresses and strains, and
        /// with aCompression the compression field, to the results file.
        /// </summary>
        protected void Output2DResults(StreamWriter sw, bool aCompression)
        {
            AsterCommand aData = new AsterCommand(HiddenString(976), "", "");
            aData.AddField(HiddenString(296), HiddenString(300));
            aData.AddField(HiddenString(288), HiddenString(980));
            // The groups are separated by Add_FfieldFieldSet, and each repeats the 312 and 948
            // keys; only the 988 value changes.
            aData.Add_Ffield(HiddenString(984));
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(992));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(1004));
            aData.Add_FfieldFieldSet();
            aData.Add_FfieldField(HiddenString(312), HiddenString(308));
            aData.Add_FfieldField(HiddenString(948), HiddenString(752));
            aData.Add_FfieldField(HiddenString(988), HiddenString(1008));
            // With aCompression true, a fourth group with 1016 is added, the same value the 3D
            // writer uses in its fourth group.
            if (aCompression)
            {
                aData.Add_FfieldFieldSet();
                aData.Add_FfieldField(HiddenString(312), HiddenString(308));
                aData.Add_FfieldField(HiddenString(948), HiddenString(752));
                aData.Add_FfieldField(HiddenString(988), HiddenString(1016));
            }
            aData.Output(sw);
        }

        /// <summary>
        /// Writes the solver's export file beside the command file: the command file, the mesh
        /// gmsh wrote and the results file the window reads back.
        /// </summary>
        protected void CreateExportFile(string aFilename)
        {
            // The command path and mesh path change the extension of aFilename, while the results
            // path appends HiddenString(1168) to the full aFilename.
            WriteExportFile(Path.ChangeExtension(aFilename, HiddenString(252)), Path.ChangeExtension(aFilename, HiddenString(888)), aFilename + HiddenString(1168));
        }

        /// <summary>
        /// Returns null arrays when CreateModel(96) is true, the opposite of the condition in
        /// Load2DResults.
        /// </summary>
        public void Load3DResults(String aMEDFile, Element element, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            if (CreateModel(96))
            {
                displacements = null;
                stresses = null;
                strains = null;
                others = null;
                return;
            }

            results.Clear();

            double aStaticEquilibrium = 0;
            double aDisplacementFactor = 0.001 / model.Units.GetUnitMultiplier(UNIT.Displacement);
            double aStressFactor = 1.0e+6 / model.Units.GetUnitMultiplier(UNIT.Stress);

            IntPtr med = IntPtr.Zero;
            FEABaseConfiguration.OpenMED(Path.ChangeExtension(aMEDFile, HiddenString(888)), ref med);

            //read basic information
            var buffer = new StringBuilder(65);
            int NbElements = 0, MaxTypNo = 0, MaxNumNod = 0;
            FEABaseConfiguration.ReadMeshInfo(med, buffer, ref NbElements, ref MaxTypNo, ref MaxNumNod);
            FEABaseConfiguration.CloseMED(med);

            FEABaseConfiguration.OpenMED(aMEDFile, ref med);
            int NbNodes = 0, NodeTypNo = 0, NodeNumNod = 0;
            FEABaseConfiguration.ReadMeshInfo(med, buffer, ref NbNodes, ref NodeTypNo, ref NodeNumNod);

            //read nodes
            Byte[] aNodeName = new Byte[NbNodes * 16];
            double[] aCoordinates = new double[3 * NbNodes];
            FEABaseConfiguration.ReadMeshNodes(med, buffer.ToString(), NbNodes, aNodeName, aCoordinates);
            int[] anOrder = new int[NbNodes];

            Byte[] buf16 = new Byte[16];
            for (int i = 0; i < NbNodes; i++)
            {
                Array.Copy(aNodeName, i * 16, buf16, 0, 16);
                int nameNumber;
                int.TryParse(Encoding.UTF8.GetString(buf16).TrimEnd().Substring(1), out nameNumber);

                // A node number above the element count throws here, because it is used below as
                // an index into arrays of that length.
                if (nameNumber > NbElements)
                    throw new Exception(HiddenString(1024));

                anOrder[i] = nameNumber - 1;
            }

            others = new double[NbElements];
            displacements = new double[NbElements * 6];
            stresses = new double[NbElements];
            strains = new double[NbElements];

            // The displacement field holds six values per node in file order; each is scaled and
            // stored at its mapped index, and only the first three values count toward the
            // maximum.
            double[] localCoordinates = new double[NbNodes * 6];
            String Nom = HiddenString(1028);
            double dt = 0;
            FEABaseConfiguration.ReadFieldValues(med, Nom, 0, "", 1, ref dt, localCoordinates);
            double aMaxDisplacement = 0;

            for (int i = 0; i < NbNodes; i++)
            {
                int index = anOrder[i] * 6;

                for (int l = 0; l < 6; l++)
                {
                    displacements[index + l] = localCoordinates[i * 6 + l] * aDisplacementFactor;
                }

                // The maximum is the largest translation magnitude; for example, scaled values of
                // 3, 4 and 0 give 5.
                aMaxDisplacement = Math.Max(aMaxDisplacement,
                    Math.Sqrt(
                    Math.Pow(displacements[index], 2) +
                    Math.Pow(displacements[index + 1], 2) +
                    Math.Pow(displacements[index + 2], 2)
                    ));
            }

            Nom = HiddenString(1032);
            var aFieldBuffer = new StringBuilder(65);
            int MaxRow = 0, MaxCol = 0, MaxCoo = 0;
            FEABaseConfiguration.ReadFieldInfo(med, Nom, 0, ref MaxRow, ref MaxCol, ref MaxCoo, aFieldBuffer);
            // A non-empty profile name means the stress field covers only some nodes, and
            // ReadProfile then gives their 1-based positions.
            String aProfileName = aFieldBuffer.ToString();
            int[] aSects = null;
            bool bFoundSects = false;

            if (aProfileName != "")
            {
                bFoundSects = true;
                aSects = new int[MaxRow];
                FEABaseConfiguration.ReadProfile(med, aProfileName, aSects);
            }

            localCoordinates = new double[MaxRow];
            FEABaseConfiguration.ReadFieldValues(med, Nom, 0, aProfileName, 1, ref dt, localCoordinates);
            double aMaxStress = 0;

            for (int i = 0; i < MaxRow; i++)
            {
                // With a profile, row i goes to the node at position aSects[i]-1; without one, the
                // rows follow node order directly.
                int j = bFoundSects ? anOrder[aSects[i] - 1] : anOrder[i];
                stresses[j] = localCoordinates[i] * aStressFactor;
                // The maximum starts at 0, so if every stress is negative the reported maximum is
                // 0.
                aMaxStress = Math.Max(aMaxStress, stresses[j]);
            }

            Nom = HiddenString(1036);
            localCoordinates = new double[NbNodes];
            FEABaseConfiguration.ReadFieldValues(med, Nom, 0, "", 1, ref dt, localCoordinates);
            double aMaxStrain = 0;

            for (int i = 0; i < NbNodes; i++)
            {
                int j = anOrder[i];
                // Negative strains are clamped to 0 and the rest multiplied by 100; for example,
                // 0.0123 becomes 1.23.
                strains[j] = Math.Max(localCoordinates[i], 0) * 100;
                aMaxStrain = Math.Max(aMaxStrain, strains[j]);
            }

            // The stress cap is applied only when some strain is positive; with no strain the
            // stresses are left as read.
            if (aMaxStrain > 0)
            {
                Nom = HiddenString(1040);
                FEABaseConfiguration.ReadFieldInfo(med, Nom, 6, ref MaxRow, ref MaxCol, ref MaxCoo, aFieldBuffer);
                localCoordinates = new double[MaxRow * MaxCol * MaxCoo];
                FEABaseConfiguration.ReadFieldValues(med, Nom, 6, aFieldBuffer.ToString(), 1, ref dt, localCoordinates);
                // The limit is the largest value of the field read at 6, scaled like the stresses;
                // Enumerable.Max throws InvalidOperationException if the three sizes multiply to
                // zero.
                double aStressLimit = Enumerable.Max(localCoordinates) * aStressFactor;

                // For example, a maximum of 310 against a limit of 250 sets the maximum to 250,
                // and every stress above 250 is cut to 250.
                if (aMaxStress > aStressLimit)
                {
                    aMaxStress = aStressLimit;

                    for (int i = 0; i < stresses.Length; i++)
                    {
                        if (stresses[i] > aMaxStress)
                            stresses[i] = aMaxStress;
                    }
                }
            }

            FEABaseConfiguration.CloseMED(med);

            double aSize = 0;
            // Stays 1 unless the mesh page is the brick page; there a failed int.TryParse sets it
            // to 0.
            int numberOfQuadrature = 1;

            if (meshDefinitionPage is FEASimpleMeshDefinitionPage)
            {
                double.TryParse(((FEASimpleMeshDefinitionPage)meshDefinitionPage).SizeTextbox.Text, out aSize);
            }
            else if (meshDefinitionPage is FEABrickMeshDefinitionPage)
            {
                double.TryParse(((FEABrickMeshDefinitionPage)meshDefinitionPage).SizeTextbox.Text, out aSize);
                int.TryParse(((FEABrickMeshDefinitionPage)meshDefinitionPage).NumTextbox.Text, out numberOfQuadrature);
            }

            //fill basic results
            results.Add(HiddenString(120), owner.analyseName);
            results.Add(HiddenString(124), owner.studyName);
            results.Add(HiddenString(136), this.name);
            results.Add(HiddenString(892), aSize.ToString());
            // The 3D results add one key for the count read from the brick page, and the other
            // keys match Load2DResults.
            results.Add(HiddenString(1044), numberOfQuadrature.ToString());
            results.Add(HiddenString(156), FEAHelper.GetElementName(element));
            results.Add(HiddenString(160), owner.currentModeOrLoadCaseIndex.ToString());
            results.Add(HiddenString(140), StrUtils.Format(aStaticEquilibrium * 100, 1, 1));
            results.Add(HiddenString(164), StrUtils.Format(aMaxDisplacement, 1, 2));
            results.Add(HiddenString(128), StrUtils.Format(aMaxStress, 1, 2));
            results.Add(HiddenString(132), StrUtils.Format(aMaxStrain, 1, 2));
            results.Add(HiddenString(232), templateFilename);
            results.Add(HiddenString(236), tableFilename);
            results.Add(HiddenString(240), reportFilename);

            // The text boxes repeat the values stored in results, including the stress maximum
            // after any capping above.
            resultPage.tbStaticEquilibrium.Text = StrUtils.Format(aStaticEquilibrium * 100, 1, 1);
            resultPage.tbMaxDisplacement.Text = StrUtils.Format(aMaxDisplacement, 1, 2);
            resultPage.tbMaxStress.Text = StrUtils.Format(aMaxStress, 1, 2);
            resultPage.tbMaxStrain.Text = StrUtils.Format(aMaxStrain, 1, 2);
        }

    }
}
