/*
 * Links one StaticCase to the controls of a StaticCaseDefinition view, in both directions.
 * SetLoadCase stores the case and fills the controls, turning MKS values into display units
 * through _Model.Units. Save reads the controls back into that same case, converts the text to MKS
 * and checks the number, the reference case and the duration, returning false after showing a
 * message when one is rejected. Save relies on SetLoadCase having set _StaticCase first.
 * GetEquation maps a category and level to an equation letter and finds it in _Equations, which
 * SetLoadCase uses too.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using Obdanix.SDK;
using Obdanix.SDK.Contracts.Views;
using Obdanix.SDK.UI;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load;

using Obdanix.MetaPiping.Load.Workers;


namespace Obdanix.MetaPiping.Load
{
    public class StaticCaseDefinitionViewModel
    {
        /// <summary>
        /// Holds the view, the model and the module, and starts every lookup list empty, so index
        /// lookups give -1 until the lists hold entries.
        /// </summary>
        public StaticCaseDefinitionViewModel(StaticCaseDefinition aView, Model aModel, ObdanixModule aModule)
        {
            _View = aView;
            _Model = aModel;
            _Module = aModule;
            _Categories = new List<string>();
            _Equations = new List<string>();
            _Levels = new List<string>();
            _Weights = new List<string>();
            _DistributedLoadTypes = new List<string>();
            _RefCases = new List<StaticCase>();
        }

        /// <summary>
        /// The view whose controls SetLoadCase writes and Save reads; all control access goes
        /// through this reference.
        /// </summary>
        private StaticCaseDefinition _View;
        /// <summary>
        /// a dedicated model is set to this view model
        /// in order to recover the Units and check the usage of case numbers
        /// </summary>
        private Model _Model = null;

        /// <summary>
        /// The case being edited. SetLoadCase sets it and Save writes into it in place, so it is
        /// null until SetLoadCase gets a non-null case.
        /// </summary>
        private StaticCase _StaticCase;

        private List<string> _Categories;

        /// <summary>
        /// Equation entries are matched only by their first character, in both GetEquation and
        /// SetLoadCase.
        /// </summary>
        private List<string> _Equations;

        private List<string> _Levels;

        private List<string> _Weights;

        private List<string> _DistributedLoadTypes;

        /// <summary>
        /// Read by position: entry i is taken to match item i of cbRefCases, in both SetLoadCase
        /// and Save.
        /// </summary>
        private List<StaticCase> _RefCases;

        /// <summary>
        /// Save picks the weight handling and decides whether to show the operating-condition
        /// warning based on this value.
        /// </summary>
        private ObdanixModule _Module;

        /// <summary>
        /// Returns the index in _Equations of the first entry whose first character is the chosen
        /// letter, or -1 if no letter is chosen or nothing matches. For example, category 5 with
        /// level 3 picks '4', and level 1 picks '3'.
        /// </summary>
        public int GetEquation(int category, int level)
        {
            char eq = ' ';

            switch (category)
            {
                case 0:
                case 2:
                case 3:
                    eq = '2';
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    // Levels up to 2 share '3', level 3 gives '4', and every higher level gives
                    // '5'.
                    eq = level <= 2 ? '3' : (level == 3 ? '4' : '5');
                    break;
                case 9:
                    // Categories 9 and 10 get a letter only below level 3; from level 3 up the
                    // letter stays blank and the method returns -1.
                    if (level < 3)
                        eq = '7';
                    break;
                case 10:
                    if (level < 3)
                        eq = 'S';
                    break;
                case 1:
                    eq = '6';
                    break;
            }

            // A blank letter means the category and level pair has no mapping; this covers
            // categories outside 0 to 10 as well.
            if (eq == ' ')
                return -1;

            return _Equations.FindIndex(equation => equation[0] == eq);
        }

        public void SetLoadCase(StaticCase scase)
        {
            // A null case changes nothing, and the previously stored case stays in place.
            if (scase == null)
                return;

            _StaticCase = scase;

            // The category enum value is used directly as the combo index, and Save casts it back
            // the same way.
            _View.cbCategory.SelectedIndex = (int)scase.Category;

            _View.txtNumber.Text = scase.Number.ToString();

            _View.txtTitle.Text = scase.Title;

            _View.cbLevel.Text = scase.Level.ToString();

            int index = _Equations.FindIndex(eq => eq[0] == scase.Equation);
            // When no list entry starts with the stored letter, the letter is put into the combo's
            // text, so a value outside the list still shows.
            if (index == -1)
                _View.cbEquations.Text = scase.Equation.ToString();
            else
                _View.cbEquations.SelectedIndex = index;

            // This box and the ones below are only ticked when the case has a value; otherwise
            // they keep whatever state they already had.
            if (scase.NbCycles != 0)
            {
                _View.chkOccurences.IsChecked = true;
                _View.txtOccurences.Text = scase.NbCycles.ToString();
            }

            if (scase.RefCase != null)
            {
                _View.chkRefCase.IsChecked = true;
                // IndexOf gives -1 when the reference case is not in _RefCases, and that clears
                // the combo selection.
                _View.cbRefCases.SelectedIndex = _RefCases.IndexOf(scase.RefCase);
            }

            if (scase.Weight != WeightOption.None)
            {
                _View.chkWeight.IsChecked = true;
                // The combo has no entry for None, so enum value n sits at index n-1, and Save
                // adds 1 back.
                _View.cbWeight.SelectedIndex = (int)scase.Weight - 1;
            }

            _View.chkThermal.IsChecked = scase.ThermalExpansion;

            _View.chkBourdon.IsChecked = scase.PressureElongation;

            // When the model itself uses the cold modulus, the box is shown unticked whatever the
            // case holds.
            _View.chkColdModulus.IsChecked = (!_Model.ColdModulus ? scase.ColdModulus : false);

            _View.chkSecondary.IsChecked = scase.IsSecondary;

            _View.chkDynamic.IsChecked = scase.IsDynamic;

            _View.chkSpringHangers.IsChecked = scase.DisableHangers;

            // A non-null dictionary means the option is on, even when it has no entries; the same
            // rule holds for the similar boxes below.
            _View.chkOperatingConditions.IsChecked = scase.OperatingConditions != null;

            if (scase.DefaultOperatingCondition != null)
            {
                _View.chkDefaultOperatingCondition.IsChecked = true;
                // Values are kept in MKS and turned into display units here, and Save turns them
                // back with ConvertToMKS.
                _View.txtDefaultPressure.Text = _Model.Units.ConvertFromMKSToString(UNIT.Pressure, scase.DefaultOperatingCondition.Pressure, 20, false);
                _View.txtDefaultTemperature.Text = _Model.Units.ConvertTemperatureFromMKSToString(scase.DefaultOperatingCondition.Temperature, 20);
            }

            _View.chkDensities.IsChecked = scase.ContentDensities != null;

            if (scase.DefaultContentDensity != null)
            {
                _View.chkDefaultDensity.IsChecked = true;
                // Density is shown as stored, with no unit conversion; Save reads it back the same
                // way.
                _View.txtDefaultDensity.Text = scase.DefaultContentDensity.Density.ToString();
            }

            _View.chkAccelerations.IsChecked = scase.StaticAccelerations != null;

            if (scase.DefaultStaticAcceleration != null)
            {
                _View.chkDefaultAcceleration.IsChecked = true;
                _View.txtDefaultGX.Text = _Model.Units.ConvertFromMKSToString(UNIT.Acceleration, scase.DefaultStaticAcceleration.Acceleration.X, 20, false);
                _View.txtDefaultGY.Text = _Model.Units.ConvertFromMKSToString(UNIT.Acceleration, scase.DefaultStaticAcceleration.Acceleration.Y, 20, false);
                _View.txtDefaultGZ.Text = _Model.Units.ConvertFromMKSToString(UNIT.Acceleration, scase.DefaultStaticAcceleration.Acceleration.Z, 20, false);
            }

            _View.chkDistributedLoads.IsChecked = scase.DistributedLoads != null;

            // A None type is shown as the third entry, and any other type as its enum value minus
            // 1, the reverse of Save's +1.
            _View.cbDistributedLoads.SelectedIndex = (scase.DistributedLoadType == DistributedLoadType.None) ? 2 : (int)scase.DistributedLoadType - 1;

            if (scase.DefaultDistributedLoad != null)
            {
                _View.chkDefaultDistributedLoad.IsChecked = true;
                // For wind, the stored vector is split into a pressure (its length) and a
                // direction (the vector divided by that length).
                double l = scase.DefaultDistributedLoad.Load.Length;

                switch (scase.DistributedLoadType)
                {
                    case DistributedLoadType.WIND:
                        _View.txtDefaultWindPressure.Text = _Model.Units.ConvertFromMKSToString(UNIT.SurficialForce, l, 20, false);
                        // A zero load would divide by zero, so the length is replaced by 1 and the
                        // direction comes out as 0, 0, 0. For example, (0, 300, 400) has length
                        // 500 and shows direction 0, 0.6, 0.8.
                        if (l == 0)
                            l = 1;
                        _View.txtDefaultWindDX.Text = (scase.DefaultDistributedLoad.Load.X / l).ToString();
                        _View.txtDefaultWindDY.Text = (scase.DefaultDistributedLoad.Load.Y / l).ToString();
                        _View.txtDefaultWindDZ.Text = (scase.DefaultDistributedLoad.Load.Z / l).ToString();
                        break;
                    case DistributedLoadType.SNOW:
                        // For snow, only the vector length is shown, and Save rebuilds the vector
                        // pointing down the vertical axis.
                        _View.txtDefaultSnowPressure.Text = _Model.Units.ConvertFromMKSToString(UNIT.SurficialForce, l, 20, false);
                        break;
                    case DistributedLoadType.FDIS:
                        // A plain distributed force shows each component on its own, in linear
                        // force units.
                        _View.txtDefaultFX.Text = _Model.Units.ConvertFromMKSToString(UNIT.LinearForce, scase.DefaultDistributedLoad.Load.X, 20, false);
                        _View.txtDefaultFY.Text = _Model.Units.ConvertFromMKSToString(UNIT.LinearForce, scase.DefaultDistributedLoad.Load.Y, 20, false);
                        _View.txtDefaultFZ.Text = _Model.Units.ConvertFromMKSToString(UNIT.LinearForce, scase.DefaultDistributedLoad.Load.Z, 20, false);
                        break;
                }
            }

            _View.chkStratifications.IsChecked = scase.Stratifications != null;
            _View.chkColdSprings.IsChecked = scase.ColdSprings != null;
            _View.chkNodeLoads.IsChecked = scase.NodeLoads != null;
            _View.chkSupportMovements.IsChecked = scase.RestraintMovements != null;
            _View.chkFastener.IsChecked = scase.CheckFasteners;

            {
                _View.DurationTextBox.Text = scase.Duration.ToString();
                _View.RelPrecision.Text = scase.RelPrecision.ToString();
                // The absolute precision is a force and is converted, while the relative precision
                // and the duration are shown as they are.
                _View.AbsPrecision.Text = _Model.Units.ConvertFromMKSToString(UNIT.Force, scase.AbsPrecision, 20, false);
            }

            _View.chkIsNonLinear.IsChecked = scase.IsNonLinear;
        }

        /// <summary>
        /// Writes the controls into the stored case and returns true. A false return can come after
        /// some fields, such as the category, the number and the title, have already been written,
        /// since each step writes as it goes.
        /// </summary>
        public bool Save()
        {
            _StaticCase.Category = (LoadCategory)_View.cbCategory.SelectedIndex;

            int Number = 0;

            // The number must parse as a whole number above zero; otherwise the message is shown
            // and nothing after this point is saved.
            if (!int.TryParse(_View.txtNumber.Text, out Number) || Number <= 0)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                return false;
            }

            // A number already used by another case is refused, but keeping the case's own current
            // number is allowed.
            if (Number != _StaticCase.Number && _Model.IsCaseNumberUsed(Number))
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                return false;
            }

            _StaticCase.Number = Number;

            _StaticCase.Title = _View.txtTitle.Text;

            // The level and the equation keep only the first character of the combo text, with ' '
            // or '1' used when nothing is selected.
            if (_View.cbLevel.SelectedIndex != -1)
                _StaticCase.Level = _View.cbLevel.Text[0];
            else
                _StaticCase.Level = ' ';

            if (_View.cbEquations.SelectedIndex != -1)
                _StaticCase.Equation = _View.cbEquations.Text[0];
            else
                _StaticCase.Equation = '1';

            // Number is reused here. A box that is unticked, or text that does not parse, both
            // give 0 cycles.
            _StaticCase.NbCycles = (_View.chkOccurences.IsChecked == true && int.TryParse(_View.txtOccurences.Text, out Number)) ? Number : 0;

            if (_View.chkRefCase.IsChecked == true)
            {
                // A ticked reference case needs a selected entry; otherwise save stops with the
                // message.
                if (_RefCases.Count == 0 || _View.cbRefCases.SelectedIndex == -1)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(632));
                    return false;
                }

                _StaticCase.RefCase = _RefCases[_View.cbRefCases.SelectedIndex];
                // Unticking the operating conditions here makes the block below set
                // OperatingConditions to null, so a case with a reference never keeps its own.
                _View.chkOperatingConditions.IsChecked = false;
            }
            else
                _StaticCase.RefCase = null;

            // The memo is always cleared on save.
            _StaticCase.Memo = "";

            // Piping maps the combo back with +1, Basic only switches between Operating and None,
            // and any other module leaves Weight unchanged.
            if (_Module == ObdanixModule.Piping)
                _StaticCase.Weight = _View.chkWeight.IsChecked == true ? (WeightOption)(_View.cbWeight.SelectedIndex + 1) : WeightOption.None;
            else if (_Module == ObdanixModule.Basic)
                _StaticCase.Weight = _View.chkWeight.IsChecked == true ? WeightOption.Operating : WeightOption.None;

            _StaticCase.ThermalExpansion = _View.chkThermal.IsChecked == true;
            _StaticCase.PressureElongation = _View.chkBourdon.IsChecked == true;
            _StaticCase.ColdModulus = _View.chkColdModulus.IsChecked == true;
            _StaticCase.IsSecondary = _View.chkSecondary.IsChecked == true;
            _StaticCase.IsDynamic = _View.chkDynamic.IsChecked == true;

            _StaticCase.DisableHangers = _View.chkSpringHangers.IsChecked == true;
            _StaticCase.IsNonLinear = _View.chkIsNonLinear.IsChecked == true;

            double Precision;
            // Text that does not parse falls back to 0.00001 for the relative precision and to
            // 0.01 N for the absolute one, which is already MKS and is not converted.
            if (!double.TryParse(_View.RelPrecision.Text, out Precision))
                Precision = 0.00001;
            _StaticCase.RelPrecision = Precision;
            if (!double.TryParse(_View.AbsPrecision.Text, out Precision))
                _StaticCase.AbsPrecision = 0.01;
            else
                _StaticCase.AbsPrecision = _Model.Units.ConvertToMKS(UNIT.Force, Precision);

            // The Line of the old default is kept in Number before the default is cleared, so a
            // rebuilt default keeps its line, or gets -1 if it is new. Clearing first means
            // unticking the default box removes it.
            Number = _StaticCase.DefaultOperatingCondition != null ? _StaticCase.DefaultOperatingCondition.Line : -1;
            _StaticCase.DefaultOperatingCondition = null;

            if (_View.chkOperatingConditions.IsChecked == true)
            {
                // The dictionary is only created when missing, so per-element entries already
                // there survive a save, while unticking the option drops them all.
                if (_StaticCase.OperatingConditions == null)
                    _StaticCase.OperatingConditions = new Dictionary<Element, OperatingCondition>();

                if (_View.chkDefaultOperatingCondition.IsChecked == true)
                {
                    double Temperature = _Model.Units.ConvertTemperatureToMKS(_View.txtDefaultTemperature.Text);
                    double Pressure = _Model.Units.ConvertToMKS(UNIT.Pressure, _View.txtDefaultPressure.Text);
                    _StaticCase.DefaultOperatingCondition = new OperatingCondition(Number, Temperature, Pressure);
                }
            }
            else
                _StaticCase.OperatingConditions = null;

            // The message is only a warning: it shows for a Piping case with no reference case and
            // no operating conditions when the model does not use the cold modulus, and saving
            // goes on.
            if (!_Model.ColdModulus && _StaticCase.OperatingConditions == null)
            {
                if (_StaticCase.RefCase == null && _Module == ObdanixModule.Piping)
                    MessageBox.Show(StateIdentifierWorker.HiddenString(636));
            }

            // The same rule of keeping the Line and clearing the default applies to the content
            // density.
            Number = _StaticCase.DefaultContentDensity != null ? _StaticCase.DefaultContentDensity.Line : -1;
            _StaticCase.DefaultContentDensity = null;

            if (_View.chkDensities.IsChecked == true)
            {
                if (_StaticCase.ContentDensities == null)
                    _StaticCase.ContentDensities = new Dictionary<Element, ContentDensity>();

                if (_View.chkDefaultDensity.IsChecked == true)
                {
                    double Density;
                    // Density text that does not parse is stored as 0.
                    if (!double.TryParse(_View.txtDefaultDensity.Text, out Density))
                        Density = 0;
                    _StaticCase.DefaultContentDensity = new ContentDensity(Number, Density);
                }
            }
            else
                _StaticCase.ContentDensities = null;

            // The same rule of keeping the Line and clearing the default applies to the static
            // acceleration, whose three parts are converted from acceleration units.
            Number = _StaticCase.DefaultStaticAcceleration != null ? _StaticCase.DefaultStaticAcceleration.Line : -1;
            _StaticCase.DefaultStaticAcceleration = null;

            if (_View.chkAccelerations.IsChecked == true)
            {
                if (_StaticCase.StaticAccelerations == null)
                    _StaticCase.StaticAccelerations = new Dictionary<Element, StaticAcceleration>();

                if (_View.chkDefaultAcceleration.IsChecked == true)
                {
                    double GX, GY, GZ;

                    GX = _Model.Units.ConvertToMKS(UNIT.Acceleration, _View.txtDefaultGX.Text);
                    GY = _Model.Units.ConvertToMKS(UNIT.Acceleration, _View.txtDefaultGY.Text);
                    GZ = _Model.Units.ConvertToMKS(UNIT.Acceleration, _View.txtDefaultGZ.Text);

                    _StaticCase.DefaultStaticAcceleration = new StaticAcceleration(Number, new Vector3D(GX, GY, GZ));
                }
            }
            else
                _StaticCase.StaticAccelerations = null;

            // The same rule of keeping the Line and clearing the default applies to the
            // distributed load.
            Number = _StaticCase.DefaultDistributedLoad != null ? _StaticCase.DefaultDistributedLoad.Line : -1;
            _StaticCase.DefaultDistributedLoad = null;

            if (_View.chkDistributedLoads.IsChecked == true)
            {
                if (_StaticCase.DistributedLoads == null)
                    _StaticCase.DistributedLoads = new Dictionary<Element, DistributedLoad>();

                // The type is taken from the combo only while distributed loads are ticked;
                // otherwise the old type stays. Index i maps to enum value i+1.
                _StaticCase.DistributedLoadType = (DistributedLoadType)(_View.cbDistributedLoads.SelectedIndex + 1);

                if (_View.chkDefaultDistributedLoad.IsChecked == true)
                {
                    double X = 0.0, Y = 0.0, Z = 0.0;
                    double l = 0.0;

                    switch (_StaticCase.DistributedLoadType)
                    {
                        case DistributedLoadType.WIND:
                            l = _Model.Units.ConvertToMKS(UNIT.SurficialForce, _View.txtDefaultWindPressure.Text);
                            // Direction parts that do not parse stay 0. The direction is scaled by
                            // the pressure, so pressure 500 with direction 0, 0.6, 0.8 gives (0,
                            // 300, 400).
                            double.TryParse(_View.txtDefaultWindDX.Text, out X);
                            double.TryParse(_View.txtDefaultWindDY.Text, out Y);
                            double.TryParse(_View.txtDefaultWindDZ.Text, out Z);
                            X *= l;
                            Y *= l;
                            Z *= l;
                            break;
                        case DistributedLoadType.SNOW:
                            l = _Model.Units.ConvertToMKS(UNIT.SurficialForce, _View.txtDefaultSnowPressure.Text);
                            // Snow pushes down along Z when the model's Z axis is vertical, and
                            // along Y otherwise.
                            if (_Model.ZVertical)
                                Z = -l;
                            else
                                Y = -l;
                            break;
                        case DistributedLoadType.FDIS:
                            X = _Model.Units.ConvertToMKS(UNIT.LinearForce, _View.txtDefaultFX.Text);
                            Y = _Model.Units.ConvertToMKS(UNIT.LinearForce, _View.txtDefaultFY.Text);
                            Z = _Model.Units.ConvertToMKS(UNIT.LinearForce, _View.txtDefaultFZ.Text);
                            break;
                    }

                    _StaticCase.DefaultDistributedLoad = new DistributedLoad(Number, _StaticCase.DistributedLoadType, new Vector3D(X, Y, Z));
                }
            }
            else
                _StaticCase.DistributedLoads = null;

            // These options have no default value: ticking one keeps or creates its dictionary,
            // and unticking it discards the dictionary.
            if (_View.chkStratifications.IsChecked == true)
            {
                if (_StaticCase.Stratifications == null)
                    _StaticCase.Stratifications = new Dictionary<Element, Stratification>();
            }
            else
                _StaticCase.Stratifications = null;

            if (_View.chkColdSprings.IsChecked == true)
            {
                if (_StaticCase.ColdSprings == null)
                    _StaticCase.ColdSprings = new Dictionary<Element, ColdSpring>();
            }
            else
                _StaticCase.ColdSprings = null;

            if (_View.chkNodeLoads.IsChecked == true)
            {
                if (_StaticCase.NodeLoads == null)
                    _StaticCase.NodeLoads = new Dictionary<Node, NodeLoad>();
            }
            else
                _StaticCase.NodeLoads = null;

            if (_View.chkSupportMovements.IsChecked == true)
            {
                if (_StaticCase.RestraintMovements == null)
                    _StaticCase.RestraintMovements = new Dictionary<Restraint, RestraintMovement>();
            }
            else
                _StaticCase.RestraintMovements = null;

            _StaticCase.CheckFasteners = _View.chkFastener.IsChecked == true;

            double Duration = 0;
            // Empty text means a duration of 0. Text that does not parse, or a negative value,
            // shows the message and stops after every other field has already been written.
            if (!string.IsNullOrEmpty(_View.DurationTextBox.Text))
            {
                if (!double.TryParse(_View.DurationTextBox.Text, out Duration) || Duration < 0)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(72));
                    return false;
                }
            }
            _StaticCase.Duration = Duration;

            return true;
        }
    }
}
