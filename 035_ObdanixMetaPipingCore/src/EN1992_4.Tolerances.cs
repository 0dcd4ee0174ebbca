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
            _value1 = -_anchorPlate.bp / 2 - _anchorPlate.p1l;
            _value2 = _anchorPlate.bp / 2 + _anchorPlate.p1r;
            _value3 = -_anchorPlate.hp / 2 - _anchorPlate.p2b;
            _value4 = _anchorPlate.hp / 2 + _anchorPlate.p2t;

            // When a side's flag is set, that edge is unbounded, so it never limits the check.
            _value5 = _anchorPlate.v1l ? double.NegativeInfinity : -_anchorPlate.bp / 2 - _anchorPlate.p1l;
            _value6 = _anchorPlate.v1r ? double.PositiveInfinity : _anchorPlate.bp / 2 + _anchorPlate.p1r;
            _value7 = _anchorPlate.v2b ? double.NegativeInfinity : -_anchorPlate.hp / 2 - _anchorPlate.p2b;
            _value8 = _anchorPlate.v2t ? double.PositiveInfinity : _anchorPlate.hp / 2 + _anchorPlate.p2t;
            _value9 = 1;
            _value10 = 1;

            // Ratio fyk/fuk; zero when fuk is zero. With k of zero, 1.05/k and 1/k become
            // infinity, so Math.Max yields infinity for those default factors.
            double k = _fastener.fuk == 0 ? 0 : _fastener.fyk / _fastener.fuk;

            // Accidental design situations use lower default partial factors than normal ones. A
            // configured value of zero means the default is used.
            if (_flag1)
            {
                _value11 = _fastener.TensionAccidentalYms == 0 ? Math.Max(1.05 / k, 1.25) : _fastener.TensionAccidentalYms;
                _value12 = _fastener.ShearAccidentalYms == 0 ? (_fastener.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.3) : _fastener.ShearAccidentalYms;
                _value13 = _fastener.AccidentalYmc == 0 ? 1.2 * _fastener.Yinst : _fastener.AccidentalYmc;
                _value14 = _fastener.AccidentalYmsp == 0 ? _value13 : _fastener.AccidentalYmsp;
                _value15 = _fastener.AccidentalYmp == 0 ? _value13 : _fastener.AccidentalYmp;
            }
            else
            {
                _value11 = _fastener.TensionNormalYms == 0 ? Math.Max(1.2 / k, 1.4) : _fastener.TensionNormalYms;
                _value12 = _fastener.ShearNormalYms == 0 ? (_fastener.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.5) : _fastener.ShearNormalYms;
                _value13 = _fastener.NormalYmc == 0 ? 1.5 * _fastener.Yinst : _fastener.NormalYmc;
                _value14 = _fastener.NormalYmsp == 0 ? _value13 : _fastener.NormalYmsp;
                _value15 = _fastener.NormalYmp == 0 ? _value13 : _fastener.NormalYmp;
            }

            _value16 = _fastener.Hef;
            _value17 = _concrete.Strength;

            _forceCalculator.SetAnchorPlate(_anchorPlate);
            // The second model is updated only when it is a distinct object, so a shared instance
            // is not set twice.
            if (_secondaryForceCalculator != _forceCalculator) _secondaryForceCalculator.SetAnchorPlate(_anchorPlate);

            AnchorResult result = CancelStub(load1, load2, load3, load4, load5, load6, load7, load8, load9);
            if (result.error > 0)
            {
                result.ratioMax = double.PositiveInfinity;
            }

            // Tolerance layouts are checked only when tolerances are enabled and the nominal
            // layout gave no error.
            if (_anchorPlate.Tolerance == 0 || result.error > 0)
            {
                return result;
            }

            // Runs until GetFastenerPositions returns null, keeping the layout with the highest
            // ratio.
            for (int tolerance = 1; ; tolerance++)
            {
                List<Point> ps = _anchorPlate.GetFastenerPositions(tolerance);
                if (ps == null) return result;

                _forceCalculator.UpdateFastenerPositions(ps);
                if (_secondaryForceCalculator != _forceCalculator) _secondaryForceCalculator.UpdateFastenerPositions(ps);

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
