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
        Design mapperAlgo;
        DrawController _PolicyAlgo;
        IObdanixSolver instanceAlgo;
        string _InvocationAlgo;
        Model m_TemplateAlgo;
        Model m_ServiceAlgo;
        IMechanicalSolution _IndexerAlgo;
        List<ReportCaseComponent> listenerAlgo = new List<ReportCaseComponent>();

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
            _InvocationAlgo = aStudyDirectory;
            instanceAlgo = aSolver;
            _PolicyAlgo = aDrawController;
            mapperAlgo = aDrawController.GetMainScene();
            m_TemplateAlgo = aDrawController.GetModel();
            if (instanceAlgo == null)
                return;
            FillInterpreter();
            if (_IndexerAlgo == null)
                return;
            m_ServiceAlgo = _IndexerAlgo.GetAnalysisModel();
            IReadOnlyList<double> frequencies = _IndexerAlgo.GetFrequencies();
            for (int i = 0; frequencies != null && i < frequencies.Count; i++)
                listenerAlgo.Add(new ReportCaseComponent { Id = i, Title = (i + 1).ToString() });
            IReadOnlyList<LoadCase> loadCases = _IndexerAlgo.GetLoadCases();
            for (int i = 0; loadCases != null && i < loadCases.Count; i++)
                listenerAlgo.Add(new ReportCaseComponent { Id = loadCases[i].Number, Title = loadCases[i].Number + " - " + loadCases[i].Title });
        }

        /// <summary>
        /// True when a solution is loaded, so that result tables and load-case numbers refer to it.
        /// </summary>
        private bool MapInstance()
        {
            return _IndexerAlgo != null;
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
        private void FillInterpreter()
        {
            // The solver's current solution is released before reloading, so a fresh load never
            // sits beside an older one.
            instanceAlgo.DisposeSolution();
            if (MapInstance())
            {
                _IndexerAlgo = null;
            }
            if (instanceAlgo.LoadSolution(m_TemplateAlgo, _InvocationAlgo))
            {
                // The solution is cached only when the load succeeds.
                _IndexerAlgo = instanceAlgo.Solution;
            }
        }

        /// <summary>
        /// Releases the solver's loaded solution once the report is done.
        /// </summary>
        public override void Dispose()
        {
            instanceAlgo.DisposeSolution();
        }

        /// <summary>
        /// Returns the position of the first case whose Id equals aLoadCaseNumber, or -1 when no
        /// case matches; when MapInstance() is false it returns 0 without searching the list.
        /// </summary>
        public int GetLoadCaseIndex(int aLoadCaseNumber)
        {
            if (MapInstance())
            {
                for (int lIndex = 0; lIndex < listenerAlgo.Count; lIndex++)
                {
                    if (listenerAlgo[lIndex].Id != aLoadCaseNumber)
                        continue;
                    return lIndex;
                }
                return -1;
            }
            return 0;
        }
    }
}
