/*
 * Checks an anchor plate fastening and, when the plate has a nonzero tolerance, checks it again
 * for each alternative set of fastener positions, keeping the result with the highest ratio. Plate
 * bounds, edges and partial factors are first written to shared fields that CheckFastening reads.
 * Both force calculators get the plate before the base check and new positions before each
 * tolerance check. A separate helper turns a list of zero-based indices into text made of
 * one-based runs.
 */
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
        /// Expects at least one index, since the first element is read directly. Consecutive values
        /// are merged into runs, so [0, 1, 2, 5] gives a range 1 to 3 followed by a single 6. The
        /// final run uses different format strings from the earlier runs.
        /// </summary>
        private string FormatIndexRanges(List<int> indices)
        {
            string text = "";
            int start = indices[0];
            int end = start;
            for (int i = 1; i < indices.Count; i++)
            {
                int current = indices[i];
                // Only a step of exactly one extends the run, so duplicate or descending values
                // start a new run.
                if (current == end + 1)
                {
                    end = current;
                    continue;
                }
                text += end == start
                    ? string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(644), start + 1)
                    : string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(640), start + 1, end + 1);
                start = current;
                end = current;
            }
            text += end == start
                ? string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(652), start + 1)
                : string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(648), start + 1, end + 1);
            return text;
        }

        private AnchorResult CalculateWithTolerances(double shearX, double shearY, double axial, double momentX, double momentY, double torsion, double axialSus, double momentXSus, double momentYSus)
        {
            // Each bound is half the plate size plus the projection on that side.
            _boundLeft = -_anchorPlate.bp / 2 - _anchorPlate.p1l;
            _boundRight = _anchorPlate.bp / 2 + _anchorPlate.p1r;
            _boundBottom = -_anchorPlate.hp / 2 - _anchorPlate.p2b;
            _boundTop = _anchorPlate.hp / 2 + _anchorPlate.p2t;

            // A side with its v flag set has no edge, so the edge is pushed to infinity. Otherwise
            // the edge lies on the plate bound.
            _edgeLeft = _anchorPlate.v1l ? double.NegativeInfinity : -_anchorPlate.bp / 2 - _anchorPlate.p1l;
            _edgeRight = _anchorPlate.v1r ? double.PositiveInfinity : _anchorPlate.bp / 2 + _anchorPlate.p1r;
            _edgeBottom = _anchorPlate.v2b ? double.NegativeInfinity : -_anchorPlate.hp / 2 - _anchorPlate.p2b;
            _edgeTop = _anchorPlate.v2t ? double.PositiveInfinity : _anchorPlate.hp / 2 + _anchorPlate.p2t;
            _tensionFactor = 1;
            _shearFactor = 1;

            // k is fyk / fuk, and is set to 0 when fuk is zero.
            double k = _fastener.fuk == 0 ? 0 : _fastener.fyk / _fastener.fuk;

            if (_accidental)
            {
                // A stored factor of zero selects the computed default. For example, k = 0.8 gives
                // max(1.3125, 1.25) = 1.3125.
                _tensionYms = _fastener.TensionAccidentalYms == 0 ? Math.Max(1.05 / k, 1.25) : _fastener.TensionAccidentalYms;
                _shearYms = _fastener.ShearAccidentalYms == 0 ? (_fastener.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.3) : _fastener.ShearAccidentalYms;
                _ymc = _fastener.AccidentalYmc == 0 ? 1.2 * _fastener.Yinst : _fastener.AccidentalYmc;
                _ymsp = _fastener.AccidentalYmsp == 0 ? _ymc : _fastener.AccidentalYmsp;
                _ymp = _fastener.AccidentalYmp == 0 ? _ymc : _fastener.AccidentalYmp;
            }
            else
            {
                // The defaults mirror the accidental case but are larger. For example, k = 0.8
                // gives max(1.5, 1.4) = 1.5, and Yinst = 1.0 gives _ymc = 1.5.
                _tensionYms = _fastener.TensionNormalYms == 0 ? Math.Max(1.2 / k, 1.4) : _fastener.TensionNormalYms;
                _shearYms = _fastener.ShearNormalYms == 0 ? (_fastener.fuk <= 800 && k <= 0.8 ? Math.Max(1 / k, 1.25) : 1.5) : _fastener.ShearNormalYms;
                _ymc = _fastener.NormalYmc == 0 ? 1.5 * _fastener.Yinst : _fastener.NormalYmc;
                _ymsp = _fastener.NormalYmsp == 0 ? _ymc : _fastener.NormalYmsp;
                _ymp = _fastener.NormalYmp == 0 ? _ymc : _fastener.NormalYmp;
            }

            _hef = _fastener.Hef;
            _concreteStrength = _concrete.Strength;

            _forceCalculator.SetAnchorPlate(_anchorPlate);
            // The secondary calculator may be the same object as the primary one, so it is updated
            // only when it is a different object.
            if (_secondaryForceCalculator != _forceCalculator) _secondaryForceCalculator.SetAnchorPlate(_anchorPlate);

            AnchorResult result = CheckFastening(shearX, shearY, axial, momentX, momentY, torsion, axialSus, momentXSus, momentYSus);
            // A check that reports an error counts as infinitely utilised.
            if (result.error > 0)
            {
                result.ratioMax = double.PositiveInfinity;
            }

            // With no tolerance, or with a failed base check, the position variations are not
            // tried.
            if (_anchorPlate.Tolerance == 0 || result.error > 0)
            {
                return result;
            }

            // The loop ends only when GetFastenerPositions returns null or a check reports an
            // error.
            for (int tolerance = 1; ; tolerance++)
            {
                List<Point> ps = _anchorPlate.GetFastenerPositions(tolerance);
                if (ps == null) return result;

                _forceCalculator.UpdateFastenerPositions(ps);
                if (_secondaryForceCalculator != _forceCalculator) _secondaryForceCalculator.UpdateFastenerPositions(ps);

                AnchorResult res = CheckFastening(shearX, shearY, axial, momentX, momentY, torsion, axialSus, momentXSus, momentYSus);
                // Records which tolerance set produced this result.
                res.toleranceSet = tolerance;

                if (res.error > 0)
                {
                    res.ratioMax = double.PositiveInfinity;
                    return res;
                }

                // The comparison is strictly greater, so on a tie the earlier result, or the base
                // result, is kept.
                if (res.ratioMax > result.ratioMax)
                {
                    result = res;
                }
            }
        }
    }
}
