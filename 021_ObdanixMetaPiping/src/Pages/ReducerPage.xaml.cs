/*
 * Shows a reducer's values as text in display units and converts typed text back into model (MKS)
 * units. The host hands in the application and specification controller first; InitializePage then
 * sets unit-label tooltips, loads length and angle from the controller's current piping values
 * into the public fields, and clears the boxes. SelectionChanged fills every box from a chosen
 * Reducer, while CurrentPipingValuesChanged and SpecificationChanged refresh only length and
 * angle. The Getcurrent methods read the boxes back, converting all values except the angle to
 * MKS.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdanix.MetaPiping.Core;
using Update = Obdanix.MetaPiping.Specification;
using Define = Obdanix.MetaPiping.Selection;
using Visual = Obdanix.MetaPiping.Draw;
using Commons = Obdanix.SDK;
using Persistence = Obdanix.MetaPiping.Project;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Layers;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Page for displaying and registering Reducer
    /// </summary>
    public partial class ReducerPage : Page
    {

        public ReducerPage()
        {
            InitializeComponent();
        }
        #region Variables
        /// <summary>
        /// Application reference
        /// </summary>
        private Commons.IObdanixApplication m_Application = null;

        /// <summary>
        /// SpecControler reference
        /// </summary>
        private Update.SpecController m_SpecController = null;

        /// <summary>
        /// Held in display units: InitializePage converts it from MKS, and UserLength_KeyUp parses
        /// it from the box text.
        /// </summary>
        public double currentReducerLength = 0.0;

        /// <summary>
        /// Unlike the length, the angle is never unit-converted.
        /// </summary>
        public double currentReducerAngle = 0.0;

        #endregion Variables

        #region Initialization

        /// <summary>
        /// Connect It With The Model
        /// </summary>
        /// <param name="application">Main Application refrenece</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(Commons.IObdanixApplication application)
        {
            m_Application = application;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecificationController(Update.SpecController aSpecController)
        {
            // SelectionChanged, CurrentPipingValuesChanged and the getters use this controller
            // without a null check, so it must be set before they run.
            m_SpecController = aSpecController;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UserLength_KeyUp(object sender, KeyEventArgs e)
        {
            // TryParse writes 0 on failure, so non-numeric text such as "abc" resets the field to
            // 0.0. Both fields are refreshed together from their boxes.
            double.TryParse(UserLength.Text, out currentReducerLength);
            double.TryParse(Angle.Text, out currentReducerAngle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            if (m_SpecController != null)
            {
                // Lets the unit tooltips appear on boxes that are disabled, such as UserLength
                // after SelectionChanged.
                Angle.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                UserLength.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                R12.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                L12.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Flexibility.SetValue(ToolTipService.ShowOnDisabledProperty, true);

                // The boxes hold bare numbers, so the unit label is shown through the tooltip.
                UserLength.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);

                currentReducerLength = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length,
                    m_SpecController.currentPipingValues.MKS_ReducerLength);

                R12.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Diameter);

                L12.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);

                Flexibility.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Moment);

                currentReducerAngle = m_SpecController.currentPipingValues.MKS_ReducerAngle;
                // The angle has no unit label.
                Angle.ToolTip = "";

                // The boxes are emptied even though the fields above were just loaded, so the
                // getters read an empty box until new text arrives.
                Angle.Text = "";
                Flexibility.Text = "";
                R12.Text = "";
                L12.Text = "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {

        }

        #endregion Initialization

        #region Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged(Reducer aReducer)
        {
            // The length is calculated from the reducer by ModelHelper rather than read from a
            // stored property.
            UserLength.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Length,
                ModelHelper.CalculateReducerLength(aReducer), 20, false);

            // The box stays disabled afterwards; its tooltip still shows because of the
            // ShowOnDisabled setting.
            UserLength.IsEnabled = false;

            R12.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Diameter,
                aReducer.R12, 20, false);

            L12.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Length,
                aReducer.L12, 20, false);

            // Raw value with no unit conversion, matching GetcurrentMKSReducerAngle, which parses
            // it back unchanged.
            Angle.Text = aReducer.Angle.ToString();

            Flexibility.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Moment,
                aReducer.FF, 20, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CurrentPipingValuesChanged()
        {
            // Only the boxes are updated here; currentReducerLength and currentReducerAngle keep
            // their earlier values.
            UserLength.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Length,
                    m_SpecController.currentPipingValues.MKS_ReducerLength, 20, false);

            Angle.Text = m_SpecController.currentPipingValues.MKS_ReducerAngle.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
            // A specification change refreshes just length and angle from the piping values.
            CurrentPipingValuesChanged();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetcurrentMKSReducerLength()
        {
            // The raw text goes to the string overload, which handles the parsing itself.
            return m_SpecController.model.Units.ConvertToMKS(UNIT.Length, UserLength.Text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetcurrentMKSReducerAngle()
        {
            double aValue;

            // For example, an empty Angle box returns 0.0.
            if (!double.TryParse(Angle.Text, out aValue))
                aValue = 0.0;

            return aValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetcurrentMKSReducerR12()
        {
            double aValue;

            // An unparsable box becomes 0.0 before it is converted from diameter units.
            if (!double.TryParse(R12.Text, out aValue))
                aValue = 0.0;

            return m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, aValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetcurrentMKSReducerL12()
        {
            // Same string-overload conversion as the length.
            return m_SpecController.model.Units.ConvertToMKS(UNIT.Length, L12.Text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetcurrentMKSReducerFlexibility()
        {
            double aValue;

            // Converted from moment units, the same unit SelectionChanged uses to display FF.
            if (!double.TryParse(Flexibility.Text, out aValue))
                aValue = 0.0;

            return m_SpecController.model.Units.ConvertToMKS(UNIT.Moment, aValue);
        }

        #endregion Events
    }
}
