/*
 * Runs an anchor-plate analysis and handles its results. DoAnalysis takes the plate's six
 * restraint-force components from a mechanical solution and stores them in fields.
 * WriteCommandFile writes those fields into the solver's command file, then the solver runs.
 * DoAnalysis then reads the fastener, compression and tension results, computes an equilibrium
 * residual, optionally runs the anchor code check and writes a two-line summary. LoadResults later
 * reads the MED result file, using the unit multipliers of the m_Model that DoAnalysis assigns,
 * and fills the shared results dictionary and the result page. SaveData and LoadData keep that
 * dictionary as JSON beside the analysis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using devDept.Eyeshot;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    public partial class FEAAnchorPlateConfiguration : FEABaseConfiguration
    {
        /// <summary>
        /// Fills per-node result arrays from the MED file and rebuilds the results dictionary. If
        /// StrategyVisitorWrapper.CreateModel(124) returns true, every output is set to null and
        /// results is left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            double gapMultiplier, stressScale;
            IntPtr fileH;
            StringBuilder meshName;
            int nbNodes, nbMeshes, mesh;
            double maxDisplacement, maxStress, maxStrain;
            string fieldName;
            StringBuilder profileBuilder;
            int nbValues, entityType, geometryType;
            int[] profile;
            string profileDescription;
            double time;
            double[] values;
            double staticEquilibrium, maxFastener, height, meshSize;
            int i;
            System.IO.StreamReader stream;

            if (Obdanix.Wrappers.StrategyVisitorWrapper.CreateModel(124))
            {
                displacements = null;
                stresses = null;
                strains = null;
                others = null;
                return;
            }

            // Clearing first lets the Add calls below work on an empty dictionary; Dictionary.Add
            // throws if a key is already present.
            results.Clear();

            // Scales raw displacements into model units as 0.001 divided by the unit multiplier;
            // for example, a multiplier of 0.001 gives a factor of 1, and a multiplier of 1 gives
            // 0.001.
            gapMultiplier = 0.001 / m_Model.Units.GetUnitMultiplier(UNIT.Displacement);
            // Same idea for stresses with 1e6: a multiplier of 1e6 leaves values unchanged.
            stressScale = 1000000.0000 / m_Model.Units.GetUnitMultiplier(UNIT.Stress);
            fileH = IntPtr.Zero;

            FEABaseConfiguration.OpenMED(aMEDFile, ref fileH);

            meshName = new StringBuilder(65);
            nbNodes = 0;
            nbMeshes = 0;
            mesh = 0;
            // The node count read here sizes every output array, so it must be read before any
            // field values.
            ReadMeshInfo(fileH, meshName, ref nbNodes, ref nbMeshes, ref mesh);
            // Six displacement components are stored per node, so node n occupies slots 6n to
            // 6n+5.
            displacements = new double[nbNodes * 6];
            stresses = new double[nbNodes];
            strains = new double[nbNodes];

            // Fills the three arrays in place and returns their maxima, which are reported below.
            Load2DResults(fileH, null, gapMultiplier, stressScale, displacements, stresses, strains, out maxDisplacement, out maxStress, out maxStrain);
            // Nodes not written by the loop below keep the default 0.
            others = new double[nbNodes];

            fieldName = Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2052);
            profileBuilder = new StringBuilder(65);
            nbValues = 0;
            entityType = 0;
            geometryType = 0;
            // The field's value count sizes both the profile and the value buffers; the profile
            // name read here then selects which node numbers the values belong to.
            ReadFieldInfo(fileH, fieldName, 0, ref nbValues, ref entityType, ref geometryType, profileBuilder);
            profile = new int[nbValues];
            profileDescription = profileBuilder.ToString();
            ReadProfile(fileH, profileDescription, profile);
            time = 0.0;
            values = new double[nbValues];
            ReadFieldValues(fileH, fieldName, 0, profileDescription, 1, ref time, values);

            // Profile entries are 1-based node numbers, hence the -1. For example, profile[i] = 5,
            // values[i] = 2.0 and stressScale 1 store 2.0 at others[4]. Values that are zero or
            // negative are skipped and stay 0.
            for (i = 0; i < nbValues; i++)
            {
                if (values[i] > 0)
                {
                    others[profile[i] - 1] = values[i] * stressScale;
                }
            }

            CloseMED(fileH);

            // Reads a companion file with the same base name: the first line is the equilibrium
            // value and the second the fastener value. A missing or unparsable line leaves 0,
            // because TryParse fails on null or bad text.
            stream = new System.IO.StreamReader(Path.ChangeExtension(aMEDFile, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2056)));
            double.TryParse(stream.ReadLine(), out staticEquilibrium);
            double.TryParse(stream.ReadLine(), out maxFastener);
            stream.Close();

            // Height and mesh size come from the page text boxes, so unparsable text is reported
            // as 0.
            double.TryParse(m_PropertiesPage.HeightTextbox.Text, out height);
            double.TryParse(m_MeshDefinitionPage.SizeTextbox.Text, out meshSize);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(120), owner.analyseName);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(124), owner.studyName);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(136), name);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(148), height.ToString());
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(892), meshSize.ToString());
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(152), m_AnchorPlate.Node.Name);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(160), owner.currentModeOrLoadCaseIndex.ToString());
            // The equilibrium value is reported as a percentage; for example, 0.023 becomes 2.3
            // before formatting to one decimal place.
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(140), StrUtils.Format(staticEquilibrium * 100, 1, 1));
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(164), StrUtils.Format(maxDisplacement, 1, 2));
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(128), StrUtils.Format(maxStress, 1, 2));
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(132), StrUtils.Format(maxStrain, 1, 2));
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(144), StrUtils.Format(maxFastener, 1, 2));
            // The three report file names are stored here as well, so that SaveData and LoadData
            // can round-trip them.
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232), m_ReportTemplateFilename);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236), m_ReportTableDefinitionFilename);
            results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240), m_ReportFilename);

            // The result page shows the same formatted numbers that were just stored in results.
            m_ResultPage.tbStaticEquilibrium.Text = StrUtils.Format(staticEquilibrium * 100, 1, 1);
            m_ResultPage.tbMaxDisplacement.Text = StrUtils.Format(maxDisplacement, 1, 2);
            m_ResultPage.tbMaxStress.Text = StrUtils.Format(maxStress, 1, 2);
            m_ResultPage.tbMaxStrain.Text = StrUtils.Format(maxStrain, 1, 2);
            m_ResultPage.tbMaxFastener.Text = StrUtils.Format(maxFastener, 1, 2);
        }

        /// <summary>
        /// Writes the plate's command file, its restraint forces as the load (moments by 1000, as
        /// the shell models write them), and the solver's export file beside it.
        /// </summary>
        private bool WriteCommandFile(string aFilename)
        {
            // Passing false to the StreamWriter overwrites any previous command file instead of
            // appending to it.
            using (StreamWriter sw = new StreamWriter(aFilename, false))
            {
                Obdanix.Aster.Core.AsterCommand aData = new Obdanix.Aster.Core.AsterCommand(StrategyVisitorWrapper.HiddenString(560), StrategyVisitorWrapper.HiddenString(612), "");
                aData.AddField(StrategyVisitorWrapper.HiddenString(504), StrategyVisitorWrapper.HiddenString(416));
                aData.Add_Ffield(StrategyVisitorWrapper.HiddenString(616));
                aData.Add_FfieldField(StrategyVisitorWrapper.HiddenString(572), StrategyVisitorWrapper.HiddenString(396));
                aData.Add_FfieldField("", string.Format(StrategyVisitorWrapper.HiddenString(620), m_ForceX, m_ForceY, m_ForceZ, m_MomentX * 1000, m_MomentY * 1000, m_MomentZ * 1000));
                aData.Output(sw);
                // The closing line is written after the command block, inside the using block, so
                // it reaches the file before the export file is generated.
                sw.WriteLine(StrategyVisitorWrapper.HiddenString(884));
            }
            // The export file refers to the command file, to a file with the same base name and a
            // new extension, and to the command name with a suffix.
            WriteExportFile(aFilename, Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(888)), aFilename + StrategyVisitorWrapper.HiddenString(1168));
            // The method always returns true once both files are written; I/O errors surface as
            // exceptions instead.
            return true;
        }

        /// <summary>
        /// The steps must run in order. The restraint forces are stored in fields before
        /// WriteCommandFile reads them, and the solver must finish before its result file is
        /// parsed. The method returns false if the load case is missing, the plate is not a model
        /// restraint, or the solver returns a negative code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DoAnalysis(string aster, string workingDirectory, string analysisName, IMechanicalSolution solution, int modeOrLoadCaseValue)
        {
            string oldFilename;
            double[] restraintForces;
            int offset;
            string filename;
            System.IO.StreamReader reader;
            double[] fastenerTensions;
            double x, y, compressionForce, tensionForce, tensionValue, ignored;
            System.Windows.Point compressionCenter, tensionCenter;
            double sign, axialForce, momentX, momentY, equilibriumError, fastenerRatio;
            int i;
            AnchorPlate plate;
            bool isLevelCD, isDynamic;
            AnchorForceCalculator calculator;
            double[] stressResults = null;

            // Deletes the previous report; any failure, such as a locked file, is ignored so the
            // analysis still runs.
            oldFilename = Path.Combine(owner.workingDirectory, m_ReportFilename);

            if (File.Exists(oldFilename))
            {
                try { File.Delete(oldFilename); }
                catch (Exception) { }
            }

            SetReportFilename("");

            // These fields are shared with WriteCommandFile and LoadResults, which run later.
            m_Solution = solution;
            m_ModeOrLoadCaseValue = modeOrLoadCaseValue;
            m_Model = solution.GetAnalysisModel();
            m_AnchorCode = ((StructureCode)m_Model.CalculationCode).AnchorCode;
            m_LoadCase = m_Model.FindLoadCase(modeOrLoadCaseValue);
            // An unknown load case stops the analysis with a message before any file is written.
            if (m_LoadCase == null)
            {
                MessageBox.Show(string.Format(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2060), modeOrLoadCaseValue));
                return false;
            }

            // Restraint forces come as six values per restraint, ordered by index in
            // m_Model.Restraints.
            restraintForces = new double[m_Model.Restraints.Count * 6];
            solution.GetRestraintForces(modeOrLoadCaseValue, 0, ref restraintForces);
            if (m_Model.Restraints.IndexOf(m_AnchorPlate) == -1)
            {
                MessageBox.Show(string.Concat(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2064), m_AnchorPlate.Node.Name, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2068)));
                return false;
            }

            // The plate's block starts at its restraint index times six; for example, index 2
            // gives slots 12 to 17, which are three forces and then three moments.
            offset = m_Model.Restraints.IndexOf(m_AnchorPlate) * 6;
            m_ForceX = restraintForces[offset];
            m_ForceY = restraintForces[offset + 1];
            m_ForceZ = restraintForces[offset + 2];
            m_MomentX = restraintForces[offset + 3];
            m_MomentY = restraintForces[offset + 4];
            m_MomentZ = restraintForces[offset + 5];

            filename = Path.Combine(workingDirectory, string.Concat(analysisName, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2072)));
            if (!WriteCommandFile(filename))
                return false;
            if (RunAster(aster, workingDirectory, analysisName) < 0)
                return false;

            // Expected layout: one "tension,x,y" line per fastener, then a compression line
            // "force,x,y", then a tension line with at least six comma-separated fields.
            filename = Path.Combine(workingDirectory, string.Concat(analysisName, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2076)));
            reader = new System.IO.StreamReader(filename);
            fastenerTensions = new double[m_AnchorPlate.NbFasteners];
            for (i = 0; i < m_AnchorPlate.NbFasteners; i++)
            {
                string[] fastenerValues = reader.ReadLine().Split(new char[] { ',' });
                double.TryParse(fastenerValues[0], out fastenerTensions[i]);
                double.TryParse(fastenerValues[1], out x);
                double.TryParse(fastenerValues[2], out y);
            }

            string[] compressionValues = reader.ReadLine().Split(new char[] { ',' });
            double.TryParse(compressionValues[0], out compressionForce);
            double.TryParse(compressionValues[1], out x);
            double.TryParse(compressionValues[2], out y);
            // Coordinates are divided by 1000; for example, 250 becomes 0.25.
            compressionCenter = new System.Windows.Point(x / 1000.0, y / 1000.0);

            string[] tensionValues = reader.ReadLine().Split(new char[] { ',' });
            double.TryParse(tensionValues[0], out tensionForce);
            double.TryParse(tensionValues[1], out x);
            double.TryParse(tensionValues[2], out y);
            tensionCenter = new System.Windows.Point(x / 1000.0, y / 1000.0);
            double.TryParse(tensionValues[3], out tensionValue);
            double.TryParse(tensionValues[5], out ignored);
            reader.Close();

            // Sign is -1 only when m_ZSign is exactly 1.0 and the load case is not signed;
            // otherwise it is +1.
            sign = (m_ZSign != 1.0 || m_LoadCase.IsSigned) ? 1 : -1;
            axialForce = m_ForceZ * sign;
            // Shifts the moments to the attachment centre: momentX gains axial times CG.Y, and
            // momentY loses axial times CG.X. For example, axial 100 with CG.Y 0.2 adds 20 to
            // momentX.
            momentX = m_MomentX * sign + axialForce * m_AnchorPlate.AttachCG.Y;
            momentY = m_MomentY * sign - axialForce * m_AnchorPlate.AttachCG.X;

            // The error is the largest relative residual of the axial and two moment balances,
            // taking only components above 10 in magnitude; if none exceed 10 it stays 0. Example:
            // compression 1050, tension 0, m_ZSign -1 and axial 1000 give |1050 - 1000| / 1000 =
            // 0.05.
            equilibriumError = 0.0;
            if (Math.Abs(axialForce) > 10.0)
                equilibriumError = Math.Abs((compressionForce - tensionForce + m_ZSign * axialForce) / axialForce);
            if (Math.Abs(momentX) > 10.0)
                equilibriumError = Math.Max(equilibriumError, Math.Abs((compressionForce * compressionCenter.Y - tensionForce * tensionCenter.Y + m_ZSign * momentX) / momentX));
            if (Math.Abs(momentY) > 10.0)
                equilibriumError = Math.Max(equilibriumError, Math.Abs((-compressionForce * compressionCenter.X + tensionForce * tensionCenter.X + m_ZSign * momentY) / momentY));

            fastenerRatio = 0.0;

            // The code check runs only when the calculation code has an anchor code; otherwise the
            // fastener ratio is written as 0.
            if (m_AnchorCode != null)
            {
                filename = Path.Combine(workingDirectory, string.Concat(analysisName, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2080)));
                m_AnchorCode.Output = new TextReport(filename, m_Model, -1, 0);
                m_AnchorCode.Output.AddTitle(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2084));
                m_AnchorCode.Output.AddTitle(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2088));
                m_AnchorCode.Output.AddTitle("");
                m_AnchorCode.Output.WriteTitles();

                // Working on a deep clone lets the tolerance and position changes stay off
                // m_AnchorPlate.
                plate = m_AnchorPlate.DeepClone();
                plate.Tolerance = 0.0;
                plate.Positions = m_FastenerPositions;

                isLevelCD = m_LoadCase.Level == 'C' || m_LoadCase.Level == 'D';
                isDynamic = m_LoadCase.IsDynamic;

                calculator = new AnchorForceCalculator();
                calculator.SetAnchorPlate(plate);
                calculator.CalculateShear(m_ForceX, m_ForceY, m_MomentZ);
                // The tension value is scaled by 1e6, while the forces, fastener tensions and
                // centres are passed unchanged.
                calculator.SetTensionResults(tensionValue * 1000000.0, tensionForce, compressionForce, fastenerTensions, tensionCenter, compressionCenter);

                // This sign follows a different rule from the equilibrium check: it is -1 only
                // when m_ZSign is 1.0 and the load case is signed. It applies to Fz, Mx and My,
                // not to the shear terms or Mz.
                sign = (m_ZSign == 1.0 && m_LoadCase.IsSigned) ? -1 : 1;
                m_AnchorCode.CalculateStresses(plate, m_Model, calculator, isLevelCD, isDynamic, m_ForceX, m_ForceY, m_ForceZ * sign, m_MomentX * sign, m_MomentY * sign, m_MomentZ, 0.0, 0.0, 0.0, out stressResults);
                // The report is disposed once the stresses are computed; stressResults is filled
                // as an out parameter by then.
                m_AnchorCode.Output.Dispose();
                fastenerRatio = stressResults[0];
            }

            // Writes the equilibrium error and then the fastener ratio, one per line, with the
            // same format string for both.
            filename = Path.Combine(workingDirectory, string.Concat(analysisName, Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(2092)));
            System.IO.StreamWriter writer = new System.IO.StreamWriter(filename);
            writer.WriteLine(string.Format(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(460), equilibriumError));
            writer.WriteLine(string.Format(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(460), fastenerRatio));
            writer.Close();

            return true;
        }

        /// <summary>
        /// Returns a fixed Eyeshot viewType, given as the enum cast of 35.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override devDept.Eyeshot.viewType GetViewType()
        {
            return (viewType)35;
        }

        /// <summary>
        /// Z inversion is requested only when a plate is set and m_ZSign is exactly 1.0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedToZInvertEntities()
        {
            return (m_AnchorPlate != null) && (m_ZSign == 1.0);
        }

        /// <summary>
        /// Returns the live results dictionary rather than a copy, so later LoadResults, SaveData
        /// or LoadData changes are visible through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> GetReportValues()
        {
            return results;
        }

        /// <summary>
        /// Stores the three report file names in results, updating existing keys or adding new
        /// ones, then overwrites the JSON file with the whole dictionary. If
        /// StrategyVisitorWrapper.CreateModel(128) returns true, nothing is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveData()
        {
            if (Obdanix.Wrappers.StrategyVisitorWrapper.CreateModel(128))
                return;

            // The file path is built from the working directory, the analysis name and the owner's
            // file extension; LoadData builds the same path.
            string s = string.Format(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(56), Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);

            if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232)))
                results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232)] = m_ReportTemplateFilename;
            else
                results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232), m_ReportTemplateFilename);

            if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236)))
                results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236)] = m_ReportTableDefinitionFilename;
            else
                results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236), m_ReportTableDefinitionFilename);

            if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240)))
                results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240)] = m_ReportFilename;
            else
                results.Add(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240), m_ReportFilename);

            // Every entry in results is saved, including the values added by LoadResults, not only
            // the file names.
            string debugStr = Newtonsoft.Json.JsonConvert.SerializeObject(results);
            File.WriteAllText(s, debugStr);
        }

        /// <summary>
        /// If StrategyVisitorWrapper.CreateModel(132) returns true, the template name is taken from
        /// the current results, and the indexer throws if that key is absent. Otherwise results is
        /// replaced by the saved JSON. The method returns false, with loaded left false and results
        /// unchanged, when no file exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool LoadData()
        {
            string s;
            string debugStr;

            if (Obdanix.Wrappers.StrategyVisitorWrapper.CreateModel(132))
            {
                m_ReportTemplateFilename = results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232)];
            }
            else
            {
                loaded = false;

                s = string.Format(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(56), Path.Combine(owner.workingDirectory, owner.analyseName), owner.fileExtension);
                if (File.Exists(s) == false)
                    return false;
                debugStr = File.ReadAllText(s);

                results = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(debugStr);

                // loaded becomes true only after deserialization succeeds; an exception there
                // leaves it false.
                loaded = true;

                if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232)))
                    m_ReportTemplateFilename = results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(232)];
            }

            // In both branches, the table-definition and report file names are updated only when
            // their keys exist, so absent keys keep the current values.
            if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236)))
                m_ReportTableDefinitionFilename = results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(236)];
            if (results.ContainsKey(Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240)))
                m_ReportFilename = results[Obdanix.Wrappers.StrategyVisitorWrapper.HiddenString(240)];

            return true;
        }

        /// <summary>
        /// Returns a new empty dictionary on every call, so this configuration adds no report
        /// properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> GetReportProperties()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Delegates to the mesh definition page, so the values reflect that page's current state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> GetReportMeshSizeProperties()
        {
            return m_MeshDefinitionPage.GetReportMeshSizeProperties();
        }

        /// <summary>
        /// Returns a constant true that does not depend on any state; StartGetter below returns a
        /// constant false.
        /// </summary>
        internal static bool StopGetter()
        {
            return true;
        }

        internal static bool StartGetter()
        {
            return false;
        }
    }
}
