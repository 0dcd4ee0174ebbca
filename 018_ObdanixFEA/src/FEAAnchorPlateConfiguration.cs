/*
 * Sets up a finite element analysis of an anchor plate: it keeps the plate, its fastener positions
 * shifted by the chosen hole offset, and one page per step (properties, mesh, analysis, results,
 * reporting), each wired to a callback of the template. The pages and plate data are filled only
 * by the four-argument constructor; the two shorter ones leave them unset. Report and template
 * paths are split in two: the file name goes to a field and a textbox's Text, and the folder goes
 * to that textbox's Tag.
 */
using Obdanix.MetaPiping.Core;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Aster.Core;
using LoadCaseList = System.Collections.Generic.List<System.Collections.Generic.List<double>>;
using System.Drawing;

namespace Obdanix.FEA
{
    public partial class FEAAnchorPlateConfiguration : FEABaseConfiguration
    {
        private AnchorPlate m_AnchorPlate;
        private HolePositionOffset m_HolePositionOffset;
        /// <summary>
        /// Fastener positions computed once at construction from the hole offset; they are not
        /// updated if the plate changes later.
        /// </summary>
        private List<System.Windows.Point> m_FastenerPositions;
        private FEAAnchorPlatePropertiesPage m_PropertiesPage;
        private FEASimpleMeshDefinitionPage m_MeshDefinitionPage;
        private FEAAnalysisPage m_AnalysisPage;
        private FEAAnchorPlateResultPage m_ResultPage;
        private FEAReportingPage m_ReportingPage;
        private int m_LastGroupId;
        private int m_LastEntityId;
        /// <summary>
        /// Both lists start empty in the full constructor; each entry is itself a list of doubles.
        /// </summary>
        private LoadCaseList m_Holes;
        private LoadCaseList m_StubEdges;
        private Point3D m_StubAxisPoint;
        private double m_ZSign;
        private FEAGeo m_Geo;
        private string m_ReportTemplateFilename;
        private string m_ReportTableDefinitionFilename;
        private string m_ReportFilename;
        private IMechanicalSolution m_Solution;
        private int m_ModeOrLoadCaseValue;
        private double m_ForceX;
        private double m_ForceY;
        private double m_ForceZ;
        private double m_MomentX;
        private double m_MomentY;
        private double m_MomentZ;
        private Model m_Model;
        private AnchorCode m_AnchorCode;
        private LoadCase m_LoadCase;

        public FEAAnchorPlateConfiguration(FEABaseTemplate aTemplate, string aName)
          : base(aTemplate, aName)
        {
        }

        /// <summary>A configuration that reads back the saved data of the template's analysis.</summary>
        public FEAAnchorPlateConfiguration(FEABaseTemplate aTemplate)
          : this(aTemplate, "")
        {
        }

        /// <summary>
        /// The plate with its fasteners centred, or pushed outwards or inwards by the tolerance,
        /// its pages joined to the window's callbacks. The plate keeps the restraint's Z.
        /// </summary>
        public FEAAnchorPlateConfiguration(FEABaseTemplate aTemplate, string aName, AnchorPlate aAnchorPlate, HolePositionOffset aHolePositionOffset)
          : base(aTemplate, aName)
        {
            m_AnchorPlate = aAnchorPlate;
            m_HolePositionOffset = aHolePositionOffset;
            twopassbuild = true;
            // Maps the offset to a sign: External gives 1, Internal gives -1, and any other value
            // gives 0.
            int side = aHolePositionOffset == HolePositionOffset.External ? 1 : aHolePositionOffset == HolePositionOffset.Internal ? -1 : 0;
            // The arguments are the sign negated twice and then the sign twice, so External passes
            // (-1, -1, 1, 1), Internal passes (1, 1, -1, -1), and any other offset passes all
            // zeros.
            m_FastenerPositions = aAnchorPlate.GetFastenerPositions(-side, -side, side, side);
            m_Holes = new LoadCaseList();
            m_StubEdges = new LoadCaseList();
            m_ZSign = -1.0;
            m_Model = aTemplate.selectionController.model;
            m_PropertiesPage = new FEAAnchorPlatePropertiesPage(aTemplate.onPropertyChanged);
            // The mesh page receives the plate's tp value as its starting input.
            m_MeshDefinitionPage = new FEASimpleMeshDefinitionPage(aTemplate.onMeshing, aAnchorPlate.tp);
            m_AnalysisPage = new FEAAnalysisPage(aTemplate.onAnalyzing);
            m_ResultPage = new FEAAnchorPlateResultPage(aTemplate.application, m_Model, aTemplate.onResultChanged, aTemplate.workingDirectory);
            m_ReportingPage = new FEAReportingPage(aTemplate.application, aTemplate.workingDirectory, aTemplate.OnReporting);
        }

        public override Page GetPropertiesPage()
        {
            return m_PropertiesPage;
        }

        public override Page GetMeshDefinitionPage()
        {
            return m_MeshDefinitionPage;
        }

        public override Page GetAnalysisPage()
        {
            return m_AnalysisPage;
        }

        public override Page GetResultPage()
        {
            return m_ResultPage;
        }

        public override Page GetReportPage()
        {
            return m_ReportingPage;
        }

        public override void SetReportFilename(string aFilename)
        {
            // Everything is cleared first, so a missing or nonexistent file leaves the field and
            // textbox empty rather than showing the previous report.
            m_ReportFilename = "";
            m_ReportingPage.ReportTextbox.Text = "";
            m_ReportingPage.ReportTextbox.Tag = null;

            if (!File.Exists(aFilename))
                return;

            // Only the bare name is stored in the field; the folder lives only in the textbox Tag,
            // so both are needed to rebuild the full path.
            m_ReportFilename = Path.GetFileName(aFilename);
            m_ReportingPage.ReportTextbox.Text = Path.GetFileName(aFilename);
            m_ReportingPage.ReportTextbox.Tag = Path.GetDirectoryName(aFilename);
        }

        public override void SetReportTemplates(string aTemplatefilename, string aTabledefinitionfilename)
        {
            // Both templates are reset together, and Tag is set to an empty string here, whereas
            // the report filename uses null.
            m_ReportTemplateFilename = "";
            m_ReportingPage.TemplateTextbox.Text = "";
            m_ReportingPage.TemplateTextbox.Tag = "";

            m_ReportTableDefinitionFilename = "";
            m_ReportingPage.TableTextbox.Text = "";
            m_ReportingPage.TableTextbox.Tag = "";

            // Both files must exist for either to be kept: if the table definition is missing, a
            // valid template file is also left cleared.
            if (File.Exists(aTemplatefilename) && System.IO.File.Exists(aTabledefinitionfilename))
            {
                m_ReportTemplateFilename = Path.GetFileName(aTemplatefilename);
                m_ReportingPage.TemplateTextbox.Text = Path.GetFileName(aTemplatefilename);
                m_ReportingPage.TemplateTextbox.Tag = Path.GetDirectoryName(aTemplatefilename);

                m_ReportTableDefinitionFilename = Path.GetFileName(aTabledefinitionfilename);
                m_ReportingPage.TableTextbox.Text = Path.GetFileName(aTabledefinitionfilename);
                m_ReportingPage.TableTextbox.Tag = Path.GetDirectoryName(aTabledefinitionfilename);
            }
        }

        /// <summary>
        /// Returns bare file names without folders; each is null until the matching Set method has
        /// run, and empty after a Set call whose file did not exist.
        /// </summary>
        public override void GetAllReportFilenames(out String aFilename, out String aTemplatefilename, out String aTabledefinitionfilename)
        {
            aFilename = m_ReportFilename;
            aTemplatefilename = m_ReportTemplateFilename;
            aTabledefinitionfilename = m_ReportTableDefinitionFilename;
        }

        public override void InitializeResultPage(PlotMode aPlotMode, double aFactor, Boolean aShowDimensions)
        {
            // Forwards the plot mode, factor and dimension flag unchanged to the result page built
            // in the full constructor.
            m_ResultPage.InitializeResultPage(aPlotMode, aFactor, aShowDimensions);
        }
    }
}
