/*
 * Code-behind for a WPF page that edits bend settings (short, long or user radius, miter options,
 * flange choice and flexibility) and reduces them to one radius value. The host sets the
 * application, spec controller and selection controller, then calls InitializePage; most handlers
 * return early while no spec controller is set. m_DefaultRadius is the shared state: the radio
 * buttons, key presses, miter logic and spacing edits all overwrite it in the model's length unit,
 * not MKS. Most of these paths report it through the optional callback given to the constructor.
 * SetPropertiesToCurrentPipingValues writes the page back into a CurrentPipingValues object in
 * MKS, and SetAngle supplies the angle that the miter and spacing formulas use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BendPage.xaml
    /// </summary>
    public partial class BendPage : Page
    {
        /// <summary>
        /// Used only by TranslateAll, so SetApplication must run before that call.
        /// </summary>
        private IObdanixApplication _application;

        private SpecController m_SpecController;

        private SelectionController m_SelectionController;

        /// <summary>
        /// Optional listener, null when none is given; it receives m_DefaultRadius each time a
        /// radius path recomputes it.
        /// </summary>
        private Action<double> RadiusChangedMethod;

        /// <summary>
        /// The current bend radius in the model's length unit. GetCurrentRadius returns it, and it
        /// is converted to MKS only in SetPropertiesToCurrentPipingValues.
        /// </summary>
        private double m_DefaultRadius;

        /// <summary>
        /// Bend angle in radians, because every formula passes it to Math.Tan. It stays 0 until
        /// SetAngle is called, and then 1 / Math.Tan(0) makes the single-element miter radius
        /// infinite.
        /// </summary>
        private double angle;

        /// <summary>
        /// Panel height as laid out in the XAML. It is restored whenever the panel is shown again
        /// after being collapsed to 0.
        /// </summary>
        private double m_DefaultHeight;

        /// <summary>
        /// The selected Bend only when exactly one object is selected and it is a Bend; otherwise
        /// null.
        /// </summary>
        private Bend m_SelectedBend;

        /// <summary>
        /// True when the current spec has no bend. In that case the short and long radius buttons
        /// are not re-enabled, so only a user radius can be chosen.
        /// </summary>
        public bool OnlyUserRadius;

        public BendPage(Action<double> aRadiusChangedMethod = null)
        {
            RadiusChangedMethod = aRadiusChangedMethod;
            InitializeComponent();
            // Read after InitializeComponent, because the panel does not exist before that call.
            m_DefaultHeight = ElbowRadiusPanel.Height;
        }

        public void SetApplication(IObdanixApplication application)
        {
            _application = application;
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void InitializePage()
        {
            if (m_SpecController == null)
            {
                return;
            }

            MiterType.Items.Clear();
            MiterType.Items.Add(ParamsDatabaseConfig.HiddenString(412));
            MiterType.Items.Add(ParamsDatabaseConfig.HiddenString(416));
            UserRadius.IsEnabled = false;
            // Unchecking first forces a fresh Checked transition, so the radio's Checked handling
            // runs even if RadioLR was already checked.
            RadioLR.IsChecked = false;
            RadioLR.IsChecked = true;
            OnlyUserRadius = false;
            Miter.IsChecked = false;
            // Applies the non-miter layout: the elements row is collapsed, the miter type is reset
            // to 0 and the radius panel is restored.
            Miter_Click(null, null);
            Elements.Text = ParamsDatabaseConfig.HiddenString(312);
            // A nonzero stored spacing selects the second miter type (spacing mode); zero selects
            // the first.
            MiterType.SelectedIndex = (m_SpecController.currentPipingValues.MKS_BendSpacing != 0.0) ? 1 : 0;
            Spacing.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Length, m_SpecController.currentPipingValues.MKS_BendSpacing, 20, false);
            Flange.SelectedIndex = m_SpecController.currentPipingValues.MKS_BendFlange;
            Flexibility.Text = m_SpecController.model.Units.ConvertFromMKSToString(UNIT.Dimensionless, m_SpecController.currentPipingValues.MKS_BendFlex, 20, false);
            SRadius.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            SRadius.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);
            LRadius.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            LRadius.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);
            UserRadius.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            UserRadius.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);
            Spacing.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Spacing.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);
            UserRadius2.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            UserRadius2.ToolTip = m_SpecController.model.Units.GetUnitLabel(UNIT.Length);
            // Selection is read before the values refresh, so the miter paths can use
            // m_SelectedBend.
            SelectionChanged();
            CurrentPipingValuesChanged();
        }

        /// <summary>
        /// Also runs while the XAML is still loading, before the controls or the controller exist;
        /// the null checks skip that case.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (m_SpecController == null || UserRadius == null)
            {
                return;
            }

            double shortRadius = 0.0;
            if (m_SpecController.currentPipingValues.SpecBend != null)
            {
                shortRadius = m_SpecController.currentPipingValues.SpecBend.SR;
            }

            double longRadius = 0.0;
            if (m_SpecController.currentPipingValues.SpecBend != null)
            {
                longRadius = m_SpecController.currentPipingValues.SpecBend.LR;
            }

            // Without a spec bend, both displayed radii fall back to 0 and only a user radius is
            // meaningful.
            OnlyUserRadius = m_SpecController.currentPipingValues.SpecBend == null;
            SRadius.Text = shortRadius.ToString();
            LRadius.Text = longRadius.ToString();

            // The sender chooses the source. For the user radio, an unparsable entry gives 0.
            // Otherwise the short or long spec radius is used, for example LR when RadioLR fires.
            if (sender == RadioUR)
            {
                UserRadius.IsEnabled = true;
                if (!double.TryParse(UserRadius.Text, out m_DefaultRadius))
                {
                    m_DefaultRadius = 0.0;
                }
            }
            else
            {
                m_DefaultRadius = (sender == RadioSR) ? shortRadius : longRadius;
                UserRadius.IsEnabled = false;
            }

            if (RadiusChangedMethod != null)
            {
                RadiusChangedMethod(m_DefaultRadius);
            }
        }

        private void UserRadius_KeyUp(object sender, KeyEventArgs e)
        {
            // Parses on every key release, so a partial entry such as "1." or "" immediately
            // reports 1 or 0.
            if (!double.TryParse(UserRadius.Text, out m_DefaultRadius))
            {
                m_DefaultRadius = 0.0;
            }

            if (RadiusChangedMethod != null)
            {
                RadiusChangedMethod(m_DefaultRadius);
            }
        }

        /// <summary>
        /// Same as UserRadius_KeyUp, but reads the second radius box shown in miter type 0.
        /// </summary>
        private void UserRadius2_KeyUp(object sender, KeyEventArgs e)
        {
            if (!double.TryParse(UserRadius2.Text, out m_DefaultRadius))
            {
                m_DefaultRadius = 0.0;
            }

            if (RadiusChangedMethod != null)
            {
                RadiusChangedMethod(m_DefaultRadius);
            }
        }

        public void SelectionChanged()
        {
            if (m_SelectionController == null)
            {
                return;
            }

            m_SelectedBend = null;
            // Zero selections or more than one leave the field null, so the miter code falls back
            // to the radius it already holds.
            if (m_SelectionController.selectedList.Count == 1)
            {
                Bend bend = m_SelectionController.selectedList[0] as Bend;
                if (bend != null)
                {
                    m_SelectedBend = bend;
                }
            }
        }

        /// <summary>
        /// Refreshes the short and long radius displays from the spec bend and picks a radius from
        /// the checked radio. An unparsable user radius gives 0.
        /// </summary>
        public void CurrentPipingValuesChanged()
        {
            if (UserRadius == null || m_SpecController == null)
            {
                return;
            }

            double shortRadius = 0.0;
            if (m_SpecController.currentPipingValues.SpecBend != null)
            {
                shortRadius = m_SpecController.currentPipingValues.SpecBend.SR;
            }

            double longRadius = 0.0;
            if (m_SpecController.currentPipingValues.SpecBend != null)
            {
                longRadius = m_SpecController.currentPipingValues.SpecBend.LR;
            }

            OnlyUserRadius = m_SpecController.currentPipingValues.SpecBend == null;
            SRadius.Text = shortRadius.ToString();
            LRadius.Text = longRadius.ToString();

            double radius = 0.0;
            if (RadioSR.IsChecked.Value)
            {
                if (m_SpecController.currentPipingValues.SpecBend != null)
                {
                    radius = m_SpecController.currentPipingValues.SpecBend.SR;
                }

                SRadius.Text = radius.ToString();
            }
            else if (RadioLR.IsChecked.Value)
            {
                if (m_SpecController.currentPipingValues.SpecBend != null)
                {
                    radius = m_SpecController.currentPipingValues.SpecBend.LR;
                }

                LRadius.Text = radius.ToString();
            }
            else if (!double.TryParse(UserRadius.Text, out radius))
            {
                radius = 0.0;
            }

            // While miter is checked, the miter paths own m_DefaultRadius and it is left
            // untouched; the callback still fires with that value.
            if (!Miter.IsChecked.Value)
            {
                m_DefaultRadius = radius;
            }

            if (RadiusChangedMethod != null)
            {
                RadiusChangedMethod(m_DefaultRadius);
            }
        }

        /// <summary>
        /// Rebuilds the flange list with three translated entries and selects the first. This
        /// overwrites any index set earlier, for example by InitializePage.
        /// </summary>
        public void TranslateAll()
        {
            Flange.Items.Clear();
            Flange.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(420)));
            Flange.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(424)));
            Flange.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(428)));
            Flange.SelectedIndex = 0;
        }

        private void Elements_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Any change to the element count re-runs the full miter layout, which recomputes the
            // radius and the enabled states.
            Miter_Click(null, null);
        }

        /// <summary>
        /// Switches the layout between miter and plain bend and always ends with
        /// CurrentPipingValuesChanged, so the callback fires on every call.
        /// </summary>
        public void Miter_Click(object sender, RoutedEventArgs e)
        {
            if (m_SpecController == null)
            {
                return;
            }

            if (Miter.IsChecked.Value)
            {
                ElementText.Visibility = Visibility.Visible;
                Elements.Visibility = Visibility.Visible;
                // Gives rows 1 and 2 nonzero heights so the element-count controls become visible;
                // the unchecked branch sets both back to 0.
                ElbowPropertiesGrid.RowDefinitions[1].Height = new GridLength(5.0);
                ElbowPropertiesGrid.RowDefinitions[2].Height = new GridLength(20.0);
                int elements;
                // An unparsable element count is treated as 1, and so is a missing count in
                // ComputeSpacing.
                if (!int.TryParse(Elements.Text, out elements))
                {
                    elements = 1;
                }

                // A single-element miter has a radius fixed by pipe geometry. The user cannot edit
                // it, and the radius is forced to the user option.
                if (elements == 1)
                {
                    // Without a pipe the radius keeps its previous value, as in
                    // MiterType_SelectionChanged.
                    bool hasPipe = m_SpecController.currentPipingValues.SpecPipe != null;
                    double outsideDiameter = hasPipe ? m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter) : 0.0;
                    double thickness = hasPipe ? m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness) : 0.0;
                    // Mean radius from the pipe dimensions in MKS. For example, OD 0.2 and
                    // thickness 0.01 give (0.2 - 0.01) / 2 = 0.095.
                    double meanRadius = (outsideDiameter - thickness) / 2.0;
                    MiterType.Visibility = Visibility.Hidden;
                    Spacing.Text = ParamsDatabaseConfig.HiddenString(140);
                    if (hasPipe)
                    {
                        // Radius = 0.5 * r * (1 + cot(angle / 2)). With r = 0.095 and angle π/2,
                        // tan(π/4) = 1, so 0.5 * 0.095 * 2 = 0.095 in MKS, then converted to model
                        // units.
                        m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, 0.5 * meanRadius * (1.0 + 1.0 / Math.Tan(angle / 2.0)));
                    }
                    RadioUR.IsChecked = true;
                    UserRadius.IsEnabled = false;
                    UserRadius2.IsEnabled = false;
                    Spacing.IsEnabled = false;
                    RadioSR.IsEnabled = false;
                    RadioLR.IsEnabled = false;
                    UserRadius.Text = m_DefaultRadius.ToString();
                    UserRadius2.Text = m_DefaultRadius.ToString();
                    if (hasPipe)
                    {
                        m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, 0.5 * meanRadius * (1.0 + 1.0 / Math.Tan(angle / 2.0)));
                    }
                    UserRadius.Text = m_DefaultRadius.ToString();
                    UserRadius2.Text = m_DefaultRadius.ToString();
                }
                else
                {
                    // With several elements the user may type a radius or spacing. If the spec has
                    // a bend, the long radius is reselected as the starting choice.
                    MiterType.Visibility = Visibility.Visible;
                    UserRadius.IsEnabled = true;
                    UserRadius2.IsEnabled = true;
                    Spacing.IsEnabled = true;
                    if (!OnlyUserRadius)
                    {
                        RadioSR.IsEnabled = true;
                        RadioLR.IsEnabled = true;
                        RadioLR.IsChecked = true;
                    }

                    // A single selected bend provides the starting radius; otherwise the previous
                    // m_DefaultRadius stays.
                    if (m_SelectedBend != null)
                    {
                        m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, m_SelectedBend.Radius);
                    }

                    UserRadius.Text = m_DefaultRadius.ToString();
                    UserRadius2.Text = m_DefaultRadius.ToString();
                }

                // An infinite radius, produced when the angle is 0, hides both value boxes because
                // no finite value can be shown.
                UserRadius2.Visibility = (MiterType.SelectedIndex == 0 && !double.IsInfinity(m_DefaultRadius)) ? Visibility.Visible : Visibility.Hidden;
                Spacing.Visibility = (MiterType.SelectedIndex == 1 && !double.IsInfinity(m_DefaultRadius)) ? Visibility.Visible : Visibility.Hidden;
                // In miter mode the radius panel collapses to height 0; the other branch restores
                // the height saved in the constructor.
                ElbowRadiusPanel.Height = 0.0;
            }
            else
            {
                ElementText.Visibility = Visibility.Hidden;
                Elements.Visibility = Visibility.Hidden;
                ElbowPropertiesGrid.RowDefinitions[1].Height = new GridLength(0.0);
                ElbowPropertiesGrid.RowDefinitions[2].Height = new GridLength(0.0);
                MiterType.SelectedIndex = 0;
                Elements.Text = ParamsDatabaseConfig.HiddenString(312);
                // If the user radius was chosen, for example by the single-element miter path, the
                // radios are re-enabled and the long radius is selected again when the spec has a
                // bend.
                if (RadioUR.IsChecked.Value)
                {
                    UserRadius.IsEnabled = true;
                    if (!OnlyUserRadius)
                    {
                        RadioSR.IsEnabled = true;
                        RadioLR.IsEnabled = true;
                        RadioLR.IsChecked = true;
                    }

                    if (m_SelectedBend != null)
                    {
                        double bendRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, m_SelectedBend.Radius);
                        UserRadius.Text = bendRadius.ToString();
                        UserRadius2.Text = bendRadius.ToString();
                    }
                }

                ElbowRadiusPanel.Height = m_DefaultHeight;
            }

            CurrentPipingValuesChanged();
        }

        public void SpecificationChanged()
        {
            CurrentPipingValuesChanged();
        }

        /// <summary>
        /// In the model's length unit; the caller converts it if MKS is needed.
        /// </summary>
        public double GetCurrentRadius()
        {
            return m_DefaultRadius;
        }

        /// <summary>
        /// Index 0 shows the radius inputs. Index 1 hides them and shows a spacing derived from the
        /// current radius.
        /// </summary>
        private void MiterType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_SpecController == null)
            {
                return;
            }

            int elements;
            if (!int.TryParse(Elements.Text, out elements))
            {
                elements = 1;
            }

            if (MiterType.SelectedIndex == 0)
            {
                UserRadius2.Visibility = Visibility.Visible;
                // With one element the second radius box shows the geometry-derived value but
                // cannot be edited.
                UserRadius2.IsEnabled = elements != 1;
                Spacing.Visibility = Visibility.Hidden;
                SpacingText.Text = ParamsDatabaseConfig.HiddenString(412);
                Spacing.Text = ParamsDatabaseConfig.HiddenString(140);
                if (m_SelectedBend != null)
                {
                    m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, m_SelectedBend.Radius);
                }

                // The single-element formula takes priority over a selected bend's radius when a
                // pipe is available.
                if (elements == 1 && m_SpecController.currentPipingValues.SpecPipe != null)
                {
                    double outsideDiameter = m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.OutsideDiameter);
                    double thickness = m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, m_SpecController.currentPipingValues.SpecPipe.Thickness);
                    double meanRadius = (outsideDiameter - thickness) / 2.0;
                    m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, 0.5 * meanRadius * (1.0 + 1.0 / Math.Tan(angle / 2.0)));
                }

                UserRadius.Text = m_DefaultRadius.ToString();
                UserRadius2.Text = m_DefaultRadius.ToString();
                if (double.IsInfinity(m_DefaultRadius))
                {
                    UserRadius2.Visibility = Visibility.Hidden;
                }

                RadioSR.Visibility = Visibility.Visible;
                RadioLR.Visibility = Visibility.Visible;
                RadioUR.Visibility = Visibility.Visible;
                UserRadius.Visibility = Visibility.Visible;
                D3Text.Visibility = Visibility.Visible;
            }
            else
            {
                UserRadius2.Visibility = Visibility.Hidden;
                Spacing.Visibility = Visibility.Visible;
                SpacingText.Text = ParamsDatabaseConfig.HiddenString(416);
                // Computed before the text is written. A NaN result hides the box instead of
                // showing an unusable value.
                double spacing = ComputeSpacing();
                Spacing.IsEnabled = elements != 1;
                Spacing.Text = spacing.ToString();
                if (double.IsNaN(spacing))
                {
                    Spacing.Visibility = Visibility.Hidden;
                }

                RadioSR.Visibility = Visibility.Hidden;
                RadioLR.Visibility = Visibility.Hidden;
                RadioUR.Visibility = Visibility.Hidden;
                UserRadius.Visibility = Visibility.Hidden;
                D3Text.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Writes the page state into the given values in MKS. The order matters: a single-element
        /// miter radius is computed first, then a nonzero spacing replaces it with the
        /// spacing-derived radius.
        /// </summary>
        public void SetPropertiesToCurrentPipingValues(CurrentPipingValues aCurrentPipingValues)
        {
            if (m_SpecController == null)
            {
                return;
            }

            int elements;
            if (!int.TryParse(Elements.Text, out elements))
            {
                elements = 1;
            }

            aCurrentPipingValues.MKS_BendElements = elements;
            aCurrentPipingValues.MKS_BendMiter = Miter.IsChecked.Value;
            // Only a single-element miter with a pipe resets the spacing text here, and the
            // spacing parse below then decides whether the radius is recomputed.
            if (elements == 1 && aCurrentPipingValues.MKS_BendMiter && aCurrentPipingValues.SpecPipe != null)
            {
                double outsideDiameter = m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, aCurrentPipingValues.SpecPipe.OutsideDiameter);
                double thickness = m_SpecController.model.Units.ConvertToMKS(UNIT.Diameter, aCurrentPipingValues.SpecPipe.Thickness);
                double meanRadius = (outsideDiameter - thickness) / 2.0;
                Spacing.Text = ParamsDatabaseConfig.HiddenString(140);
                m_DefaultRadius = m_SpecController.model.Units.ConvertFromMKS(UNIT.Length, 0.5 * meanRadius * (1.0 + 1.0 / Math.Tan(angle / 2.0)));
            }

            double spacing;
            if (!double.TryParse(Spacing.Text, out spacing))
            {
                spacing = 0.0;
            }

            // A spacing of 0 keeps the radius as it is; a nonzero spacing means the radius is
            // derived from spacing and the element count.
            if (spacing != 0.0)
            {
                m_DefaultRadius = ComputeRadiusFromSpacing();
            }

            // Radius and spacing are held in model units on the page and are converted to MKS only
            // here.
            aCurrentPipingValues.MKS_BendRadius = m_SpecController.model.Units.ConvertToMKS(UNIT.Length, m_DefaultRadius);
            aCurrentPipingValues.MKS_BendSpacing = m_SpecController.model.Units.ConvertToMKS(UNIT.Length, spacing);
            aCurrentPipingValues.MKS_BendFlange = Flange.SelectedIndex;

            double flexibility;
            if (!double.TryParse(Flexibility.Text, out flexibility))
            {
                flexibility = 0.0;
            }

            aCurrentPipingValues.MKS_BendFlex = m_SpecController.model.Units.ConvertToMKS(UNIT.Dimensionless, flexibility);
        }

        /// <summary>
        /// Only spacing mode shows a value derived from the angle, so only that text is refreshed.
        /// The stored radius is not recomputed.
        /// </summary>
        public void SetAngle(double aAngle)
        {
            angle = aAngle;
            if (MiterType.SelectedIndex == 1)
            {
                Spacing.Text = ComputeSpacing().ToString();
            }
        }

        /// <summary>
        /// Spacing = 2 * R * tan(angle / n / 2). For example, R = 1, angle π/2 and n = 2 give 2 *
        /// tan(π/8) ≈ 0.828. A count of 0 is treated as 1 to avoid dividing by zero.
        /// </summary>
        private double ComputeSpacing()
        {
            int elements;
            if (!int.TryParse(Elements.Text, out elements))
            {
                elements = 1;
            }

            if (elements == 0)
            {
                elements = 1;
            }

            // An infinite R with angle 0 gives infinity * 0 = NaN, which is the case
            // MiterType_SelectionChanged hides.
            return 2.0 * m_DefaultRadius * Math.Tan(angle / elements / 2.0);
        }

        /// <summary>
        /// Inverse of ComputeSpacing: R = 0.5 * s / tan(angle / n / 2). For example, s ≈ 0.828, n =
        /// 2 and angle π/2 give 1. With angle 0, a nonzero spacing gives an infinite radius.
        /// </summary>
        private double ComputeRadiusFromSpacing()
        {
            int elements;
            if (!int.TryParse(Elements.Text, out elements))
            {
                elements = 1;
            }

            if (elements == 0)
            {
                elements = 1;
            }

            double spacing;
            if (!double.TryParse(Spacing.Text, out spacing))
            {
                spacing = 0.0;
            }

            return 0.5 * spacing / Math.Tan(angle / elements / 2.0);
        }

        private void Spacing_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The text written by the single-element and radius-mode paths is skipped, so writing
            // it does not trigger a radius recomputation from spacing.
            if (Spacing.Text == ParamsDatabaseConfig.HiddenString(140))
            {
                return;
            }

            m_DefaultRadius = ComputeRadiusFromSpacing();
        }

        /// <summary>
        /// Lets the host show or collapse the radius panel. Showing it restores the height saved in
        /// the constructor.
        /// </summary>
        public void ShowElbowRadiusPanel(bool aValue)
        {
            ElbowRadiusPanel.Height = aValue ? m_DefaultHeight : 0.0;
        }
    }
}
