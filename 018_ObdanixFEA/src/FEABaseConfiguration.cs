using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Obdanix.MetaPiping.Core;
using Obdanix.Reporting;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    /// <summary>
    /// Base of every configuration of a template: its name and picture, the groups of the mesh,
    /// the result values of the last analysis, the solver run and the reading of its results file.
    /// The derived configurations override the geometry, the files and the pages; the defaults here
    /// build nothing and write nothing.
    /// </summary>
    public class FEABaseConfiguration
    {
        /// <summary>Keys of the options a script hands to the anchor-plate template.</summary>
        public const string strPRESSURE_STRESS_INPUTKEY = "PressureStress";
        public const string strALLOWABLE_STRESS_INPUTKEY = "AllowableStress";
        public const string strHOLE_OPTION_INPUTKEY = "HoleOption";

        public FEABaseTemplate owner;
        public string name;
        public ImageSource image;
        public string description;
        /// <summary>Groups of the geometry, named for the mesh and the layer tree.</summary>
        public List<FEAGroup> groups = new List<FEAGroup>();
        /// <summary>Result values of the last analysis, for the report and the saved data.</summary>
        public Dictionary<string, string> results = new Dictionary<string, string>();
        /// <summary>Set when the results were read back from the saved data.</summary>
        public bool loaded;
        /// <summary>Set while the window renders the pictures of the report.</summary>
        public bool screenShoting;
        /// <summary>The mesh is made in two passes (geometry first, then the mesh).</summary>
        public bool twopassbuild;

        public FEABaseConfiguration(FEABaseTemplate aOwner, string aName)
        {
            owner = aOwner;
            name = aName;
        }

        /// <summary>Whether the model's vertical axis is Z (else Y).</summary>
        protected bool ZVertical
        {
            get { return owner?.selectionController?.model?.ZVertical ?? true; }
        }

        #region Results file (the solver's MED library)

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "OpenMED", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenMED(string filename_, ref IntPtr MEDfile_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "CloseMED", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CloseMED(IntPtr MEDfile_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadMeshInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadMeshInfo(IntPtr MEDfile_, StringBuilder meshname_, ref int spacedim_, ref int meshdim_, ref int meshtype_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadMeshNodes", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadMeshNodes(IntPtr MEDfile_, string meshname_, int spacedim_, byte[] coordname_, double[] coordinates_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadFieldInfo(IntPtr MEDfile_, string fieldname_, int rank_, ref int components_, ref int fieldtype_, ref int meshentity_, StringBuilder meshname_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadProfile", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadProfile(IntPtr MEDfile_, string profilename_, int[] profile_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldValues", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadFieldValues(IntPtr MEDfile_, string fieldname_, int rank_, string profilename_, int pflsize_, ref double s_, double[] values_);

        #endregion

        #region Groups

        /// <summary>A group of entities of the geometry, with the properties shown for it.</summary>
        public FEAGroup AddGroup(string aType, string aName, Dictionary<string, string> aProperties, int[] aEntities)
        {
            FEAGroup group = new FEAGroup(aType, aName, aProperties ?? new Dictionary<string, string>(), aEntities ?? new int[0]);
            groups.Add(group);
            return group;
        }

        /// <summary>A group shown in the layer tree or not.</summary>
        public FEAGroup AddGroup(string aType, string aName, Dictionary<string, string> aProperties, bool aVisible, int[] aEntities)
        {
            FEAGroup group = AddGroup(aType, aName, aProperties, aEntities);
            group.visible = aVisible;
            return group;
        }

        /// <summary>A group made of other groups, named in the order given.</summary>
        public FEAGroup AddGroupContainer(string aName, string[] aSubGroups)
        {
            FEAGroup group = AddGroup("", aName, null, null);
            group.subGroups.AddRange(aSubGroups);
            return group;
        }

        /// <summary>A group of other groups drawn in one colour.</summary>
        public FEAGroup AddGroupColorContainer(string aName, string[] aSubGroups)
        {
            FEAGroup group = AddGroup("", aName, null, null);
            group.subGroupsColor.AddRange(aSubGroups);
            return group;
        }

        /// <summary>Marks the faces of a solid with the entity they come from, for its group.</summary>
        protected void FillEntityDataToBrep(Brep aSolid, int aEntityId)
        {
            aSolid.EntityData = aEntityId;
        }

        /// <summary>
        /// Reads the displacement, stress and strain fields of a shell model from an open results
        /// file into the slots anOrder gives each node (the node's own index without it), scaled
        /// to the model's units, with their maxima (displacement by magnitude).
        /// </summary>
        protected void Load2DResults(IntPtr med, int[] anOrder, double aDisplacementFactor, double aStressFactor,
            double[] displacements, double[] stresses, double[] strains, out double aMaxDisplacement, out double aMaxStress, out double aMaxStrain)
        {
            aMaxDisplacement = aMaxStress = aMaxStrain = 0;
            int count = stresses.Length;
            double dt = 0;
            double[] values = new double[count * 6];
            ReadFieldValues(med, StrategyVisitorWrapper.HiddenString(1028), 0, "", 1, ref dt, values);
            for (int i = 0; i < count; i++)
            {
                int index = (anOrder == null ? i : anOrder[i]) * 6;
                for (int l = 0; l < 6; l++)
                    displacements[index + l] = values[i * 6 + l] * aDisplacementFactor;
                aMaxDisplacement = Math.Max(aMaxDisplacement, Math.Sqrt(Math.Pow(displacements[index], 2) + Math.Pow(displacements[index + 1], 2) + Math.Pow(displacements[index + 2], 2)));
            }
            values = new double[count];
            ReadFieldValues(med, StrategyVisitorWrapper.HiddenString(1032), 0, "", 1, ref dt, values);
            for (int i = 0; i < count; i++)
            {
                int j = anOrder == null ? i : anOrder[i];
                stresses[j] = values[i] * aStressFactor;
                aMaxStress = Math.Max(aMaxStress, stresses[j]);
            }
            values = new double[count];
            ReadFieldValues(med, StrategyVisitorWrapper.HiddenString(1036), 0, "", 1, ref dt, values);
            for (int i = 0; i < count; i++)
            {
                int j = anOrder == null ? i : anOrder[i];
                strains[j] = Math.Max(values[i], 0) * 100;
                aMaxStrain = Math.Max(aMaxStrain, strains[j]);
            }
        }

        #endregion

        #region Solver run

        /// <summary>
        /// The solver's export file (analysis name and .export): the command file, the mesh and the
        /// results file, in the solver's export layout.
        /// </summary>
        protected void WriteExportFile(string aCommandFile, string aMeshFile, string aResultFile)
        {
            using (var writer = new StreamWriter(Path.ChangeExtension(aCommandFile, ".export"), false))
            {
                writer.WriteLine("P actions make_etude");
                writer.WriteLine("P mode interactif");
                writer.WriteLine("F comm " + aCommandFile + " D 1");
                writer.WriteLine("F mmed " + aMeshFile + " D 20");
                writer.WriteLine("F rmed " + aResultFile + " R 80");
            }
        }

        /// <summary>
        /// Runs the solver on the export file of the analysis in its folder, and waits for it under
        /// the progress window. Returns 0 when the run ended, -1 when it could not start or was
        /// stopped.
        /// </summary>
        protected int RunAster(string aAster, string aWorkingDirectory, string aAnalysisName)
        {
            string exportFile = Path.Combine(aWorkingDirectory, aAnalysisName + ".export");
            ProcessStartInfo start = new ProcessStartInfo(aAster, "\"" + exportFile + "\"")
            {
                WorkingDirectory = aWorkingDirectory,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Process process;
            try
            {
                process = Process.Start(start);
            }
            catch (Exception)
            {
                return -1;
            }
            ExecutionMonitor monitor = new ExecutionMonitor(process);
            return monitor.ShowDialog() == true ? 0 : -1;
        }

        /// <summary>
        /// Writes the command and export files of the analysis, runs the solver and keeps the
        /// result values. Returns false when a file could not be written or the run failed.
        /// </summary>
        public virtual bool DoAnalysis(string aster, string workingDirectory, string analysisName, IMechanicalSolution solution, int modeOrLoadCaseValue)
        {
            results.Clear();
            if (!WriteAsterExportFiles(Path.Combine(workingDirectory, analysisName), solution, modeOrLoadCaseValue))
            {
                return false;
            }
            return RunAster(aster, workingDirectory, analysisName) >= 0;
        }

        #endregion

        #region Overridden by the configurations

        public virtual bool Build(bool aFirstPass)
        {
            return false;
        }

        public virtual void FillDimensions(EntityList aEntityList)
        {
        }

        public virtual void FillExtraVisualObjects(EntityList aEntityList)
        {
        }

        public virtual bool NeedToZInvertEntities()
        {
            return false;
        }

        public virtual viewType GetViewType()
        {
            return viewType.Isometric;
        }

        public virtual bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            return false;
        }

        public virtual bool WriteAsterExportFiles(string aFilename, IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            return false;
        }

        public virtual void SetSolutionAndLoadCase(IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
        }

        public virtual void LoadResults(string aMEDFile, out double[] displacements, out double[] stresses, out double[] strains, out double[] others)
        {
            displacements = stresses = strains = others = new double[0];
        }

        public virtual void InitializeResultPage(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
        }

        public virtual Page GetPropertiesPage()
        {
            return null;
        }

        public virtual Page GetMeshDefinitionPage()
        {
            return null;
        }

        public virtual Page GetAnalysisPage()
        {
            return null;
        }

        public virtual Page GetResultPage()
        {
            return null;
        }

        public virtual Page GetReportPage()
        {
            return null;
        }

        public virtual Dictionary<string, string> GetReportValues()
        {
            return results;
        }

        public virtual Dictionary<string, string> GetReportProperties()
        {
            return new Dictionary<string, string>();
        }

        public virtual Dictionary<string, string> GetReportMeshSizeProperties()
        {
            return new Dictionary<string, string>();
        }

        public virtual void SetReportFilename(string aFilename)
        {
        }

        public virtual void SetReportTemplates(string aTemplatefilename, string aTabledefinitionfilename)
        {
        }

        public virtual void GetAllReportFilenames(out string aFilename, out string aTemplatefilename, out string aTabledefinitionfilename)
        {
            aFilename = aTemplatefilename = aTabledefinitionfilename = "";
        }

        public virtual void SaveData()
        {
        }

        public virtual bool LoadData()
        {
            return false;
        }

        /// <summary>
        /// Options of a scripted analysis: the report's template and table files, else those the
        /// configuration already has.
        /// </summary>
        public virtual void SetExternalOptions(Dictionary<string, string> aOptions, ReportController aReportController)
        {
            GetAllReportFilenames(out string _, out string template, out string table);
            if (aOptions != null)
            {
                aOptions.TryGetValue(CommonConstants.KEY_TEMPLATE_FILENAME, out template);
                aOptions.TryGetValue(CommonConstants.KEY_TABLE_FILENAME, out table);
            }
            SetReportTemplates(template ?? "", table ?? "");
        }

        #endregion
    }
}
