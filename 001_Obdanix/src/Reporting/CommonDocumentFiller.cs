using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Threading;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;
using Telerik.Windows.Documents.Flow.Model.Styles;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using devDept.Geometry;
using devDept.Eyeshot;
using Obdanix.MetaPiping.Draw;

namespace Obdanix.Reporting
{
    public partial class CommonDocumentFiller : BaseDocumentFiller
    {
        Design m_Design;
        DrawController m_DrawController;
        IObdanixSolver m_Solver;
        string m_StudyDirectory;
        Model m_Model;
        Model m_AnalysisModel;
        IMechanicalSolution m_Solution;
        List<ReportCaseComponent> m_ReportCases = new List<ReportCaseComponent>();

        /// <summary>
        /// A filler for one report of the current study: the 3D scene and design model of the draw
        /// controller, and the study's solution when a solver is given. The cases are listed as the
        /// analysis tab lists them: modes first, then load cases.
        /// </summary>
        public CommonDocumentFiller(Dispatcher aDispatcher, string aStudyName, string aAnalysisName, string aStudyDirectory,
            IObdanixSolver aSolver, DrawController aDrawController)
        {
            dispatcher = aDispatcher;
            studyName = aStudyName;
            analysisName = aAnalysisName;
            m_StudyDirectory = aStudyDirectory;
            m_Solver = aSolver;
            m_DrawController = aDrawController;
            m_Design = aDrawController.GetMainScene();
            m_Model = aDrawController.GetModel();
            if (m_Solver == null)
                return;
            LoadSolution();
            if (m_Solution == null)
                return;
            m_AnalysisModel = m_Solution.GetAnalysisModel();
            IReadOnlyList<double> frequencies = m_Solution.GetFrequencies();
            for (int i = 0; frequencies != null && i < frequencies.Count; i++)
                m_ReportCases.Add(new ReportCaseComponent { Id = i, Title = (i + 1).ToString() });
            IReadOnlyList<LoadCase> loadCases = m_Solution.GetLoadCases();
            for (int i = 0; loadCases != null && i < loadCases.Count; i++)
                m_ReportCases.Add(new ReportCaseComponent { Id = loadCases[i].Number, Title = loadCases[i].Number + " - " + loadCases[i].Title });
        }

        /// <summary>
        /// True when a solution is loaded, so that result tables and load-case numbers refer to it.
        /// </summary>
        private bool HasSolution()
        {
            return m_Solution != null;
        }

        public override IEnumerable<BlockBase> FillBlock(BlockBase aBlock, PlaceHolder aPlaceHolder, ReportSection aReportSection)
        {
            return FillBlocks(aBlock, aReportSection, aPlaceHolder);
        }

        /// <summary>
        /// Writes a row into a run of the table document: each "@name@" in the text takes the value
        /// of the row's public field or property of that name (the node or element of a row by its
        /// name). Header and footer runs (no row) stay as they are.
        /// </summary>
        public override void FillRun(Run aRun, object aObject)
        {
            if (aObject == null || aRun.Text == null || aRun.Text.IndexOf('@') < 0)
                return;
            string text = aRun.Text;
            foreach (MemberInfo member in aObject.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                string token = "@" + member.Name + "@";
                if (text.IndexOf(token, StringComparison.Ordinal) < 0)
                    continue;
                object value = null;
                if (member is FieldInfo field)
                    value = field.GetValue(aObject);
                else if (member is PropertyInfo property && property.GetIndexParameters().Length == 0)
                    value = property.GetValue(aObject);
                else
                    continue;
                PropertyInfo name = value is PSObject ? value.GetType().GetProperty("Name") : null;
                if (name != null)
                    value = name.GetValue(value);
                text = text.Replace(token, Convert.ToString(value, CultureInfo.CurrentCulture));
            }
            aRun.Text = text;
        }
        private void LoadSolution()
        {
            // The solver's current solution is released before reloading, so a fresh load never
            // sits beside an older one.
            m_Solver.DisposeSolution();
            if (HasSolution())
            {
                m_Solution = null;
            }
            if (m_Solver.LoadSolution(m_Model, m_StudyDirectory))
            {
                // The solution is cached only when the load succeeds.
                m_Solution = m_Solver.Solution;
            }
        }

        /// <summary>
        /// Releases the solver's loaded solution once the report is done.
        /// </summary>
        public override void Dispose()
        {
            m_Solver.DisposeSolution();
        }

        /// <summary>
        /// Returns the position of the first case whose Id equals aLoadCaseNumber, or -1 when no
        /// case matches; when HasSolution() is false it returns 0 without searching the list.
        /// </summary>
        public int GetLoadCaseIndex(int aLoadCaseNumber)
        {
            if (HasSolution())
            {
                for (int lIndex = 0; lIndex < m_ReportCases.Count; lIndex++)
                {
                    if (m_ReportCases[lIndex].Id != aLoadCaseNumber)
                        continue;
                    return lIndex;
                }
                return -1;
            }
            return 0;
        }
    }
}
