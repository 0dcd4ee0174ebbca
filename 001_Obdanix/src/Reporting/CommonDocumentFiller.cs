using System.Collections.Generic;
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
        List<ReportCaseComponent> listenerAlgo;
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
