/*
 * Overrides three lookups of AnchorCode: the list of stress identifiers, the list of their units,
 * and the text for a numeric error code. Each label comes from AnnotationInterpreter.HiddenString,
 * called with a fixed integer key, so the wording itself is not held in this class. The identifier
 * list and the unit list are built anew on every call and are matched by position, so an entry
 * added to one needs a matching entry at the same index in the other. The fields hold calculation
 * state, and none of the methods here read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Obdanix.Helper;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obdanix.Controls;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using System.Windows.Controls.Primitives;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Connection configuration as per EN 1992-4
    /// </summary>
    ///<library_version>3.0.0.0</library_version>    
    public partial class EN1992_4 : AnchorCode
    {
        #region Fields
        private Model _model;
        private AnchorForceCalculator _forceCalculator;
        private AnchorForceCalculator _secondaryForceCalculator;
        private AnchorPlate _anchorPlate;
        private Fastener _fastener;
        private Concrete _concrete;
        private int _fastenerCount;
        /// <summary>
        /// The bound, edge, edge distance and fastener distance groups each hold four doubles, one
        /// per side, in left, right, bottom, top order.
        /// </summary>
        private double _boundLeft;
        private double _boundRight;
        private double _boundBottom;
        private double _boundTop;
        private double _edgeLeft;
        private double _edgeRight;
        private double _edgeBottom;
        private double _edgeTop;
        private double _tensionFactor;
        private double _shearFactor;
        private double _tensionYms;
        private double _shearYms;
        private double _ymc;
        private double _ymsp;
        private double _ymp;
        private double _hef;
        private double _concreteStrength;
        private double _spacingX;
        private bool _accidental;
        private bool _seismic;
        private double _spacingY;
        private double _edgeDistanceLeft;
        private double _edgeDistanceRight;
        private double _edgeDistanceBottom;
        private double _edgeDistanceTop;
        private double _fastenerDistanceLeft;
        private double _fastenerDistanceRight;
        private double _fastenerDistanceBottom;
        private double _fastenerDistanceTop;
        /// <summary>
        /// As a const, every use compiles to the literal 0.1, and the value cannot differ between
        /// instances.
        /// </summary>
        private const double ConstantFactor = 0.1;
        #endregion

        #region Public Methods
        /// <summary>
        /// Get all stresses id as per code
        /// </summary>
        /// <returns>Returns List of Stress id</returns>
        public override List<string> GetStressIDList()
        {
            // Keys run from 200 to 256 in steps of 4, giving 15 identifiers. Their order is the
            // order callers see, and it must line up index for index with GetStressUnitList.
            return new List<string>() {
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(200),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(204),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(208),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(212),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(216),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(220),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(224),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(228),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(232),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(236),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(240),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(244),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(248),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(252),
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(256)
            };
        }

        /// <summary>
        /// Get all stress units as per code
        /// </summary>
        /// <returns>Returns List of UNIT</returns>
        public override List<UNIT> GetStressUnitList()
        {
            // There are fifteen entries, one for each identifier of GetStressIDList at the same
            // index. All of them are Dimensionless, so every stress is reported as a unitless
            // value.
            return new List<UNIT>() { UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless };
        }

        /// <summary>
        /// Get description of code error based on error id
        /// </summary>
        /// <param name="error">Code Error</param>
        /// <returns>Returns Code error Description</returns>
        public override string GetErrorDescription(int error)
        {
            // Because topic starts empty, any code without a case, such as 7 or -2, returns an
            // empty string rather than null.
            string topic = String.Empty;
            switch (error)
            {
                // The cases are listed out of numeric order. For codes 1 to 6 the key is 260 plus
                // four times the code, so 5 gives 280 and 1 gives 264, while -1 takes 260 itself.
                case 5:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(280);
                    break;
                case 4:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(276);
                    break;
                case 6:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(284);
                    break;
                case 2:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(268);
                    break;
                case 1:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(264);
                    break;
                case 3:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(272);
                    break;
                // Code 0 returns an empty string explicitly, which is the same result as an
                // unmatched code.
                case 0:
                    topic = String.Empty;
                    break;
                case -1:
                    topic = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(260);
                    break;
            }

            return topic;
        }
        #endregion
    }
}
