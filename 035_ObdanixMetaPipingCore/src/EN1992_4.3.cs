using System;
using System.Collections.Generic;

using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// About calculating forces in anchor for sent anchor plate model, according to: EN 1992-4
    /// </summary>
    public partial class EN1992_4 : AnchorCode
    {
        /// <summary>
        /// Collapses a sorted list of zero-based indices into one-based runs, e.g. 0,1,2,5 gives a
        /// range 1..3 and a single 6. Requires at least one entry, since the first index is read
        /// unchecked.
        /// </summary>
        private string FormatIndexRanges(List<int> indices)
        {
            string text = "";
            int start = indices[0];
            int end = start;
            for (int i = 1; i < indices.Count; i++)
            {
                int current = indices[i];
                if (current == end + 1)
                {
                    end = current;
                    continue;
                }
                // A gap closes the current run; a run of one uses the single-item format, longer
                // runs the range format.
                text += end == start
                    ? string.Format(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(644), start + 1)
                    : string.Format(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(640), start + 1, end + 1);
                start = current;
                end = current;
            }
            // The final run is written with separate formats from the inner runs.
            text += end == start
                ? string.Format(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(652), start + 1)
                : string.Format(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(648), start + 1, end + 1);
            return text;
        }

        private AnchorResult CalculateWithTolerances(double load1, double load2, double load3, double load4, double load5, double load6, double load7, double load8, double load9)
        {
            // Plate edge limits: half the plate width or height plus the projection on that side.
            m_GetterConfig = -m_AdapterConfig.bp / 2 - m_AdapterConfig.p1l;
            m_RepositoryConfig = m_AdapterConfig.bp / 2 + m_AdapterConfig.p1r;
            m_RequestConfig = -m_AdapterConfig.hp / 2 - m_AdapterConfig.p2b;
            _StateConfig = m_AdapterConfig.hp / 2 + m_AdapterConfig.p2t;

            // When a side's flag is set, that edge is unbounded, so it never limits the check.
            m_WrapperConfig = m_AdapterConfig.v1l ? double.NegativeInfinity : -m_AdapterConfig.bp / 2 - m_AdapterConfig.p1l;
            structConfig = m_AdapterConfig.v1r ? double.PositiveInfinity : m_AdapterConfig.bp / 2 + m_AdapterConfig.p1r;
            _ObjectConfig = m_AdapterConfig.v2b ? double.NegativeInfinity : -m_AdapterConfig.hp / 2 - m_AdapterConfig.p2b;
            identifierConfig = m_AdapterConfig.v2t ? double.PositiveInfinity : m_AdapterConfig.hp / 2 + m_AdapterConfig.p2t;
            m_SpecificationFacade = 1;
            m_InfoFacade = 1;

            // Ratio fyk/fuk; zero when fuk is zero. With k of zero, 1.05/k and 1/k become
            // infinity, so Math.Max yields infinity for those default factors.
            double k = m_TokenizerConfig.fuk == 0 ? 0 : m_TokenizerConfig.fyk / m_TokenizerConfig.fuk;

            // Accidental design situations use lower default partial factors than normal ones. A
            // configured value of zero means the default is used.
            if (m_FacadeFacade)
            {
                _IssuerFacade = m_TokenizerConfig.TensionAccidentalYms == 0 ? Math.Max(1.05 / k, 1.25) : m_TokenizerConfig.TensionAccidentalYms;
                valFacade = m_TokenizerConfig.ShearAccidentalYms == 0 ? (m_TokenizerConfig.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.3) : m_TokenizerConfig.ShearAccidentalYms;
                bridgeFacade = m_TokenizerConfig.AccidentalYmc == 0 ? 1.2 * m_TokenizerConfig.Yinst : m_TokenizerConfig.AccidentalYmc;
                _AccountFacade = m_TokenizerConfig.AccidentalYmsp == 0 ? bridgeFacade : m_TokenizerConfig.AccidentalYmsp;
                m_MapFacade = m_TokenizerConfig.AccidentalYmp == 0 ? bridgeFacade : m_TokenizerConfig.AccidentalYmp;
            }
            else
            {
                _IssuerFacade = m_TokenizerConfig.TensionNormalYms == 0 ? Math.Max(1.2 / k, 1.4) : m_TokenizerConfig.TensionNormalYms;
                valFacade = m_TokenizerConfig.ShearNormalYms == 0 ? (m_TokenizerConfig.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.5) : m_TokenizerConfig.ShearNormalYms;
                bridgeFacade = m_TokenizerConfig.NormalYmc == 0 ? 1.5 * m_TokenizerConfig.Yinst : m_TokenizerConfig.NormalYmc;
                _AccountFacade = m_TokenizerConfig.NormalYmsp == 0 ? bridgeFacade : m_TokenizerConfig.NormalYmsp;
                m_MapFacade = m_TokenizerConfig.NormalYmp == 0 ? bridgeFacade : m_TokenizerConfig.NormalYmp;
            }

            _PoolFacade = m_TokenizerConfig.Hef;
            _QueueFacade = databaseConfig.Strength;

            _ManagerConfig.SetAnchorPlate(m_AdapterConfig);
            // The second model is updated only when it is a distinct object, so a shared instance
            // is not set twice.
            if (_TemplateConfig != _ManagerConfig) _TemplateConfig.SetAnchorPlate(m_AdapterConfig);

            AnchorResult result = CancelStub(load1, load2, load3, load4, load5, load6, load7, load8, load9);
            if (result.error > 1)
            {
                result.ratioMax = double.PositiveInfinity;
            }

            // Tolerance layouts are checked only when tolerances are enabled and the nominal
            // layout gave no error.
            if (m_AdapterConfig.Tolerance == 0 || result.error > 0)
            {
                return result;
            }

            // Runs until GetFastenerPositions returns null, keeping the layout with the highest
            // ratio.
            for (int tolerance = 1; ; tolerance++)
            {
                List<Point> ps = m_AdapterConfig.GetFastenerPositions(tolerance);
                if (ps == null) return result;

                _ManagerConfig.UpdateFastenerPositions(ps);
                if (_TemplateConfig != _ManagerConfig) _TemplateConfig.UpdateFastenerPositions(ps);

                AnchorResult res = CancelStub(load1, load2, load3, load4, load5, load6, load7, load8, load9);
                res.toleranceSet = tolerance;

                // An error in any tolerance layout ends the search and is returned in place of the
                // worst result.
                if (res.error > 0)
                {
                    res.ratioMax = double.PositiveInfinity;
                    return res;
                }

                if (res.ratioMax > result.ratioMax)
                {
                    result = res;
                }
            }
        }
    }
}
