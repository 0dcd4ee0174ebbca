/*
 * Runs a modal WPF dialog that edits a working copy of an AnchorPlate for one beam: plate
 * geometry, edge distances, fastener grid, concrete and grouting, welds and stiffeners. ShowModal
 * stores the inputs and opens the window, whose Loaded event calls LoadValues to seed empty sizes
 * from the beam outline and fill every box from anchorPlate. While the dialog is open, the
 * *_Changed handlers copy geometry, fastener-layout and stiffener boxes back into anchorPlate and
 * redraw the preview on PlateCanvas through the shared DrawController, with _isLoading muting them
 * during the initial fill. OKButton_Click validates, copies the remaining concrete, grouting and
 * weld boxes, and closes with DialogResult true, after which the caller reads the public
 * anchorPlate, plateMaterial and weldMaterial fields.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Configurations = Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour AnchorPlateDefinitionWindow.xaml
    /// </summary>
    public partial class AnchorPlateDefinitionWindow : Window

    {
        /// <summary>
        /// Host application, used here to translate the validation messages and passed on to the
        /// material, fastener, hole-position and stiffener dialogs.
        /// </summary>
        private IObdanixApplication _application;

        /// <summary>
        /// Model whose Units object converts every text box between display units and the MKS
        /// values stored on anchorPlate.
        /// </summary>
        private Model _model;

        /// <summary>
        /// Beam the plate is attached to; its outline projected on the plate sizes a new plate and
        /// appears in every preview drawing.
        /// </summary>
        private Beam _beam;

        /// <summary>
        /// True only while LoadValues fills the controls; every change handler returns at once
        /// while it is set, so boxes that are only partly filled are never read back into
        /// anchorPlate.
        /// </summary>
        private Boolean _isLoading;

        private SpecController _specController;

        private DrawController _drawController;

        /// <summary>
        /// Working plate edited by the dialog. ShowModal sets it to a deep clone of the caller's
        /// plate, or to a new plate, so changes made before Cancel do not reach the caller's
        /// object.
        /// </summary>
        public AnchorPlate anchorPlate;

        /// <summary>
        /// Plate material picked in this dialog. When set, it takes precedence over
        /// anchorPlate.PlateMaterial for display, and it is kept in this field rather than written
        /// into anchorPlate.
        /// </summary>
        public MaterialModel plateMaterial;

        /// <summary>
        /// Weld material picked in this dialog; like plateMaterial, it wins over
        /// anchorPlate.WeldMaterial for display and is not written into anchorPlate here.
        /// </summary>
        public MaterialModel weldMaterial;

        /// <summary>
        /// Keeps the controllers only; no values are loaded until ShowModal has set the model and
        /// plate and the window's Loaded event runs LoadValues.
        /// </summary>
        public AnchorPlateDefinitionWindow(SpecController aSpecController, DrawController aDrawController)
        {
            InitializeComponent();
            _specController = aSpecController;
            _drawController = aDrawController;
        }

        /// <summary>
        /// Entry point for callers. The fields must be assigned before ShowDialog, because the
        /// Loaded event raised inside ShowDialog runs LoadValues, which reads all of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShowModal(IObdanixApplication aApplication, Model aModel, AnchorPlate aAnchorPlate, Beam aBeam, MaterialModel aPlateMaterial, MaterialModel aWeldMaterial)
        {
            _application = aApplication;
            _model = aModel;
            anchorPlate = new AnchorPlate();
            if (aAnchorPlate != null)
            {
                // A deep clone keeps edits isolated: the caller's plate is changed only if the
                // caller copies anchorPlate back after a true result.
                anchorPlate = aAnchorPlate.DeepClone();
            }
            _beam = aBeam;
            // LoadValues and OKButton_Click both read and write anchorPlate.Concrete without a
            // null check, so a Concrete object is created here if the plate has none.
            if (anchorPlate.Concrete == null)
            {
                anchorPlate.Concrete = new Concrete();
            }
            plateMaterial = aPlateMaterial;
            weldMaterial = aWeldMaterial;
            // ShowDialog blocks until Close. A close through the title bar leaves DialogResult
            // unset, and WPF then returns false, so Value yields false rather than throwing.
            return ShowDialog().Value;
        }

        /// <summary>
        /// Fills every control from anchorPlate. Along the way it seeds a zero width, height or
        /// thickness on the plate itself, then draws the preview and selects the stiffener type
        /// last so that its visibility handler runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadValues()
        {
            // Raised first so the change events fired by the Text and IsChecked assignments below
            // return without reading any box.
            _isLoading = true;

            // Each length box gets the model's length unit label as its tooltip; ShowOnDisabled
            // keeps that tooltip visible when the box is disabled.
            WidthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WidthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            HeightTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            HeightTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            ThicknessTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            ThicknessTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            CenterXTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            CenterXTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            CenterYTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            CenterYTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            HoleDiameterTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            HoleDiameterTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            ToleranceTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            ToleranceTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            LDistTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            LDistTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            RDistTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            RDistTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            TDistTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TDistTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            BDistTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            BDistTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            ConcreteThicknessTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            ConcreteThicknessTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            GroutingThicknessTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            GroutingThicknessTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);

            // The item positions matter: the selected index is cast directly to ConcreteClass in
            // both directions, so the nine entries must follow the enum's numeric order.
            ClassCombobox.Items.Clear();
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1700));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1704));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1708));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1712));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1716));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1720));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1724));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1728));
            ClassCombobox.Items.Add(Configurations.ParamsDatabaseConfig.HiddenString(1732));
            // A temporary selection; it is replaced by the plate's concrete class further down.
            ClassCombobox.SelectedIndex = 0;

            GroutingStrengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            GroutingStrengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Stress);
            WeldFlangeTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WeldFlangeTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WeldWebTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WeldWebTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            HorizSpaceTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            HorizSpaceTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            VerticSpaceTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            VerticSpaceTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            EccentricityXTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            EccentricityXTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            EccentricityYTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            EccentricityYTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);

            // Only configurations that anchorPlate.IsStiffenerConfigurationPossible accepts for
            // this model are listed, as their enum names, which StiffenerType_SelectionChanged
            // parses back with Enum.TryParse.
            StiffenerType.Items.Clear();
            foreach (StiffenerConfiguration type in Enum.GetValues(typeof(StiffenerConfiguration)))
            {
                if (anchorPlate.IsStiffenerConfigurationPossible(_model, type))
                {
                    StiffenerType.Items.Add(type.ToString());
                }
            }

            WebStiffenerThicknessTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebStiffenerThicknessTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            StiffenerHeightTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            StiffenerHeightTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangeStiffenerThicknessTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangeStiffenerThicknessTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WebPositiveXBottomLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebPositiveXBottomLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangePositiveYBottomLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangePositiveYBottomLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WebPositiveXTopLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebPositiveXTopLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangePositiveYTopLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangePositiveYTopLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WebNegativeXBottomLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebNegativeXBottomLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangeNegativeYBottomLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangeNegativeYBottomLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WebNegativeXTopLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebNegativeXTopLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangeNegativeYTopLengthTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangeNegativeYTopLengthTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            WebBottomHeightTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            WebBottomHeightTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);
            FlangeBottomHeightTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FlangeBottomHeightTextbox.ToolTip = _model.Units.GetUnitLabel(UNIT.Length);

            // The beam outline projected onto the plate is reduced to its bounding box. Only the
            // box is used below; the shapes list is filled because the method requires the out
            // argument.
            List<Shape> shapes = null;
            var bounds = _drawController.GetBeamShapeProjectedOnAnchorPlate(_model, anchorPlate, _beam, out shapes).CalculateBounds();
            // Height uses Top minus Bottom, so it is positive for bounds whose Top is the larger
            // coordinate.
            double beamWidth = bounds.Right - bounds.Left;
            double beamHeight = bounds.Top - bounds.Bottom;
            // A zero-size outline falls back to 0.3 in MKS length units (metres), so a plate
            // created for such a beam still gets a drawable size.
            if (beamWidth == 0d)
                beamWidth = 0.3;
            if (beamHeight == 0d)
                beamHeight = 0.3;
            // Zero plate sizes are seeded from the beam outline. For example, beam bounds from
            // -0.1 to 0.1 across and -0.15 to 0.15 up give bp = 0.2 and hp = 0.3, while tp falls
            // back to 0.01. This writes to anchorPlate directly, which is why OK's zero check can
            // pass without any edit.
            if (anchorPlate.bp == 0d)
                anchorPlate.bp = beamWidth;
            if (anchorPlate.hp == 0d)
                anchorPlate.hp = beamHeight;
            if (anchorPlate.tp == 0d)
                anchorPlate.tp = 0.01;

            // The material chosen in this dialog or passed in by the caller wins; the plate's own
            // material is shown only when no such material exists. ShowMaterialButton_Click uses
            // the same order.
            if (plateMaterial != null)
                MaterialTextbox.Text = plateMaterial.Description;
            else if (anchorPlate.PlateMaterial != null)
                MaterialTextbox.Text = anchorPlate.PlateMaterial.Description;
            if (weldMaterial != null)
                WeldMaterialTextbox.Text = weldMaterial.Description;
            else if (anchorPlate.WeldMaterial != null)
                WeldMaterialTextbox.Text = anchorPlate.WeldMaterial.Description;
            // The fastener box stays empty when the plate has no fastener, and OK refuses to close
            // until one is chosen.
            if (anchorPlate.Fastener != null)
                FastenerTextbox.Text = anchorPlate.Fastener.Name;

            WidthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.bp, 20, false);
            HeightTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.hp, 20, false);
            ThicknessTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.tp, 20, false);
            CenterXTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.AttachCG.X, 20, false);
            CenterYTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.AttachCG.Y, 20, false);
            HoleDiameterTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Dh, 20, false);
            ToleranceTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Tolerance, 20, false);
            // Positive infinity on the four p1l/p1r/p2t/p2b values is shown as an empty box;
            // PlateGeometry_Changed maps an empty box back to infinity, so the round trip keeps
            // the value.
            LDistTextbox.Text = anchorPlate.p1l == double.PositiveInfinity ? "" : _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.p1l, 20, false);
            RDistTextbox.Text = anchorPlate.p1r == double.PositiveInfinity ? "" : _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.p1r, 20, false);
            TDistTextbox.Text = anchorPlate.p2t == double.PositiveInfinity ? "" : _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.p2t, 20, false);
            BDistTextbox.Text = anchorPlate.p2b == double.PositiveInfinity ? "" : _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.p2b, 20, false);
            LVirtualCheckbox.IsChecked = anchorPlate.v1l;
            RVirtualCheckbox.IsChecked = anchorPlate.v1r;
            TVirtualCheckbox.IsChecked = anchorPlate.v2t;
            BVirtualCheckbox.IsChecked = anchorPlate.v2b;
            // Direct enum-to-index cast; it relies on the combobox order set above.
            ClassCombobox.SelectedIndex = (int)anchorPlate.Concrete.Class;
            CrackedCheckbox.IsChecked = anchorPlate.Concrete.IsCracked;
            ConcreteThicknessTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Concrete.Thickness, 20, false);
            DenseCheckbox.IsChecked = anchorPlate.Concrete.DenseReinforcement;
            SplittingCheckbox.IsChecked = anchorPlate.Concrete.SplittingReinforcement;
            EdgeCheckbox.IsChecked = anchorPlate.Concrete.EdgeReinforcement;
            GroutingThicknessTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.tgrout, 20, false);
            ShearlugCheckbox.IsChecked = anchorPlate.ShearLug;
            WashernutCheckbox.IsChecked = anchorPlate.WasherNut;
            CantrotateCheckbox.IsChecked = anchorPlate.CantRotate;
            GroutingStrengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Stress, anchorPlate.fgrout, 20, false);
            WeldFlangeTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.af, 20, false);
            WeldWebTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.aw, 20, false);
            WeldFlangeCheckbox.IsChecked = anchorPlate.DoubleFlangeWeld;
            RegularCheckbox.IsChecked = anchorPlate.IsRegular;
            // The n1 and n2 counts are shown as plain integers with no unit conversion, and
            // FastenerLayout_Changed parses them back with int.TryParse.
            NbHorizTextbox.Text = anchorPlate.n1.ToString();
            NbVerticTextbox.Text = anchorPlate.n2.ToString();
            HorizSpaceTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.s1, 20, false);
            VerticSpaceTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.s2, 20, false);
            EccentricityXTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.e1, 20, false);
            EccentricityYTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.e2, 20, false);
            InternalCheckbox.IsChecked = anchorPlate.InternalFasteners;
            WebStiffenerThicknessTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebThickness, 20, false);
            StiffenerHeightTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.Height, 20, false);
            FlangeStiffenerThicknessTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangeThickness, 20, false);
            WebPositiveXBottomLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebPositiveXBottomLength, 20, false);
            FlangePositiveYBottomLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangePositiveYBottomLength, 20, false);
            WebPositiveXTopLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebPositiveXTopLength, 20, false);
            FlangePositiveYTopLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangePositiveYTopLength, 20, false);
            WebNegativeXBottomLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebNegativeXBottomLength, 20, false);
            FlangeNegativeYBottomLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangeNegativeYBottomLength, 20, false);
            WebNegativeXTopLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebNegativeXTopLength, 20, false);
            FlangeNegativeYTopLengthTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangeNegativeYTopLength, 20, false);
            WebBottomHeightTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.WebBottomHeight, 20, false);
            FlangeBottomHeightTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Stiffener.FlangeBottomHeight, 20, false);

            // The preview is drawn while the flag is still set. Clearing the flag before the
            // stiffener selection lets that selection run StiffenerType_SelectionChanged.
            DrawPlate();
            _isLoading = false;
            // Done after the flag is cleared, so the SelectionChanged handler applies the web and
            // flange visibility for the loaded configuration and redraws. If the configuration was
            // filtered out of the list above, nothing gets selected.
            StiffenerType.SelectedItem = anchorPlate.Stiffener.Configuration.ToString();
        }

        /// <summary>
        /// Loaded is raised from inside ShowDialog, after ShowModal has set all fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            LoadValues();
        }

        /// <summary>
        /// Validates in order: a required material and fastener, non-zero plate sizes, then
        /// stiffener fields. Any failure shows a translated message and leaves the dialog open. On
        /// success it copies the fields that no change handler tracks and closes with a true
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OKButton_Click(Object sender, RoutedEventArgs e)
        {
            // Only the displayed text is checked, so a material or fastener shown from the
            // incoming plate counts as present.
            if (MaterialTextbox.Text == "" || FastenerTextbox.Text == "")
            {
                MessageBox.Show(_application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1736)));
                return;
            }
            // These values come from anchorPlate, which PlateGeometry_Changed keeps in step with
            // the boxes, and not from the text boxes themselves.
            if (anchorPlate.bp == 0d || anchorPlate.hp == 0d || anchorPlate.tp == 0d)
            {
                MessageBox.Show(_application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1740)));
                return;
            }

            // The stiffener checks read the text boxes directly rather than anchorPlate.Stiffener.
            // Height must be strictly positive whenever any stiffener configuration other than
            // None is selected.
            Boolean HasStiffener = anchorPlate.Stiffener.Configuration != StiffenerConfiguration.None;
            double StiffenerHeight = _model.Units.ConvertToMKS(UNIT.Length, StiffenerHeightTextbox.Text);
            if (HasStiffener)
            {
                if (StiffenerHeight <= 0d)
                {
                    MessageBox.Show(_application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1744)));
                    return;
                }
                // Web fields are required for every configuration except Flange, and flange fields
                // only for Flange, WebFlange and Complete. For example, WebFlange needs both sets,
                // and Flange needs only the flange thickness and its two bottom lengths. Top
                // lengths and bottom heights are not checked.
                Boolean HasWebStiffener = anchorPlate.Stiffener.Configuration != StiffenerConfiguration.Flange;
                Boolean IsHasFlangeStiffenerConfig = anchorPlate.Stiffener.Configuration == StiffenerConfiguration.Flange
                    || anchorPlate.Stiffener.Configuration == StiffenerConfiguration.WebFlange
                    || anchorPlate.Stiffener.Configuration == StiffenerConfiguration.Complete;
                Double WebStiffenerThickness = _model.Units.ConvertToMKS(UNIT.Length, WebStiffenerThicknessTextbox.Text);
                Double WebPositiveXBottomLength = _model.Units.ConvertToMKS(UNIT.Length, WebPositiveXBottomLengthTextbox.Text);
                Double WebNegativeXBottomLength = _model.Units.ConvertToMKS(UNIT.Length, WebNegativeXBottomLengthTextbox.Text);
                Double FlangeStiffenerThickness = _model.Units.ConvertToMKS(UNIT.Length, FlangeStiffenerThicknessTextbox.Text);
                Double FlangePositiveYBottomLength = _model.Units.ConvertToMKS(UNIT.Length, FlangePositiveYBottomLengthTextbox.Text);
                Double FlangeNegativeYBottomLength = _model.Units.ConvertToMKS(UNIT.Length, FlangeNegativeYBottomLengthTextbox.Text);
                if (HasWebStiffener && (WebStiffenerThickness == 0d || WebPositiveXBottomLength == 0d || WebNegativeXBottomLength == 0d))
                {
                    MessageBox.Show(_application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1748)));
                    return;
                }
                if (IsHasFlangeStiffenerConfig && (FlangeStiffenerThickness == 0d || FlangePositiveYBottomLength == 0d || FlangeNegativeYBottomLength == 0d))
                {
                    MessageBox.Show(_application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1748)));
                    return;
                }
            }

            // Concrete, grouting, weld and flag values are written to anchorPlate only here, so
            // they change nothing until OK succeeds. An unchecked or indeterminate checkbox is
            // stored as false.
            anchorPlate.Concrete.Class = (ConcreteClass)ClassCombobox.SelectedIndex;
            anchorPlate.Concrete.IsCracked = CrackedCheckbox.IsChecked ?? false;
            anchorPlate.Concrete.Thickness = _model.Units.ConvertToMKS(UNIT.Length, ConcreteThicknessTextbox.Text);
            anchorPlate.Concrete.DenseReinforcement = DenseCheckbox.IsChecked ?? false;
            anchorPlate.Concrete.SplittingReinforcement = SplittingCheckbox.IsChecked ?? false;
            anchorPlate.Concrete.EdgeReinforcement = EdgeCheckbox.IsChecked ?? false;
            anchorPlate.tgrout = _model.Units.ConvertToMKS(UNIT.Length, GroutingThicknessTextbox.Text);
            anchorPlate.ShearLug = ShearlugCheckbox.IsChecked ?? false;
            anchorPlate.WasherNut = WashernutCheckbox.IsChecked ?? false;
            anchorPlate.CantRotate = CantrotateCheckbox.IsChecked ?? false;
            anchorPlate.fgrout = _model.Units.ConvertToMKS(UNIT.Stress, GroutingStrengthTextbox.Text);
            anchorPlate.af = _model.Units.ConvertToMKS(UNIT.Length, WeldFlangeTextbox.Text);
            anchorPlate.aw = _model.Units.ConvertToMKS(UNIT.Length, WeldWebTextbox.Text);
            anchorPlate.DoubleFlangeWeld = WeldFlangeCheckbox.IsChecked ?? false;
            anchorPlate.IsRegular = RegularCheckbox.IsChecked ?? false;
            // Setting DialogResult makes ShowDialog in ShowModal return true once the window
            // closes.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes with a false result. The edited clone is left in anchorPlate, but the caller's
        /// original plate was never touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Clears the canvas first so each redraw replaces the previous preview instead of stacking
        /// on it. It then draws the beam and plate in black with a 1.0 value passed to
        /// DrawAnchorPlate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawPlate()
        {
            PlateCanvas.Children.Clear();
            _drawController.DrawAnchorPlate(_model, anchorPlate, _beam, PlateCanvas, Brushes.Black, 1.0d, null);
        }

        /// <summary>
        /// Opens the structural material library. Only a non-null pick replaces plateMaterial and
        /// the shown description, so dismissing the picker keeps the current choice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectPlateMaterialButton_Click(Object sender, RoutedEventArgs e)
        {
            SelectMaterialWindow r = new SelectMaterialWindow(MaterialLibraryType.Structure);
            r.ShowModal(_application, _specController);
            if (r.material != null)
            {
                plateMaterial = r.material;
                MaterialTextbox.Text = plateMaterial.Description;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectWeldMaterialButton_Click(Object sender, RoutedEventArgs e)
        {
            // Same flow as the plate material, but using the welding library and the weldMaterial
            // field.
            SelectMaterialWindow materialWindow = new SelectMaterialWindow(MaterialLibraryType.Welding);
            materialWindow.ShowModal(_application, _specController);
            if (materialWindow.material != null)
            {
                weldMaterial = materialWindow.material;
                WeldMaterialTextbox.Text = weldMaterial.Description;
            }
        }

        /// <summary>
        /// Lets the user choose a fastener in the model's unit system, starting from the current
        /// one. A null result means no choice was made, and the plate is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectFastenerButton_Click(Object sender, RoutedEventArgs e)
        {
            SelectFastenerWindow r = new SelectFastenerWindow(_application);
            // The picker receives a clone, so edits made inside it cannot alter the plate's
            // current fastener unless a result is returned.
            Fastener _Fastener = anchorPlate.Fastener?.DeepClone();
            Fastener f = r.ShowModal(_model.Units.UnitSystem, _Fastener);
            if (f == null)
            {
                return;
            }
            anchorPlate.Fastener = f;
            FastenerTextbox.Text = anchorPlate.Fastener.Name;
            // Only the box text is set here from the fastener's D; anchorPlate.Dh is read from
            // this box by PlateGeometry_Changed.
            HoleDiameterTextbox.Text = _model.Units.ConvertFromMKSToString(UNIT.Length, anchorPlate.Fastener.D, 20, false);
        }

        /// <summary>
        /// Keeps the IsRegular flag in step with the checkbox immediately rather than waiting for
        /// OK, which also copies it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegularCheckbox_Click(Object sender, RoutedEventArgs e)
        {
            anchorPlate.IsRegular = RegularCheckbox.IsChecked.Value;
        }

        /// <summary>
        /// Opens the hole-position editor on the working plate. On acceptance, the returned
        /// positions replace anchorPlate.Positions and the plate is marked irregular, with the
        /// checkbox updated to match before the redraw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HolePositionsButton_Click(Object sender, RoutedEventArgs e)
        {
            AnchorPlateHolePositionWindow r = new AnchorPlateHolePositionWindow(_drawController);
            if (r.ShowModal(_application, _model, anchorPlate, _beam))
            {
                anchorPlate.Positions = r.GetNewPositions();
                anchorPlate.IsRegular = false;
                RegularCheckbox.IsChecked = anchorPlate.IsRegular;
                DrawPlate();
            }
        }

        /// <summary>
        /// Rebuilds the fastener grid from the count, spacing and eccentricity boxes, then
        /// regenerates positions and redraws. All inputs are read first because GeneratePositions
        /// works from the values on anchorPlate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FastenerLayout_Changed(Object sender, RoutedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            // int.TryParse sets the out field to 0 when the text is not an integer, so an empty or
            // invalid count box makes that count 0.
            int.TryParse(NbHorizTextbox.Text, out anchorPlate.n1);
            int.TryParse(NbVerticTextbox.Text, out anchorPlate.n2);
            anchorPlate.s1 = _model.Units.ConvertToMKS(UNIT.Length, HorizSpaceTextbox.Text);
            anchorPlate.s2 = _model.Units.ConvertToMKS(UNIT.Length, VerticSpaceTextbox.Text);
            anchorPlate.e1 = _model.Units.ConvertToMKS(UNIT.Length, EccentricityXTextbox.Text);
            anchorPlate.e2 = _model.Units.ConvertToMKS(UNIT.Length, EccentricityYTextbox.Text);
            anchorPlate.InternalFasteners = InternalCheckbox.IsChecked ?? false;
            anchorPlate.GeneratePositions();
            DrawPlate();
        }

        /// <summary>
        /// Copies plate size, attachment centre, hole diameter, tolerance, edge distances and their
        /// virtual flags into anchorPlate, then redraws. OK's zero-size check depends on this
        /// handler keeping bp, hp and tp current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlateGeometry_Changed(Object sender, RoutedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            Double l, t;
            anchorPlate.bp = _model.Units.ConvertToMKS(UNIT.Length, WidthTextbox.Text);
            anchorPlate.hp = _model.Units.ConvertToMKS(UNIT.Length, HeightTextbox.Text);
            anchorPlate.tp = _model.Units.ConvertToMKS(UNIT.Length, ThicknessTextbox.Text);
            l = _model.Units.ConvertToMKS(UNIT.Length, CenterXTextbox.Text);
            t = _model.Units.ConvertToMKS(UNIT.Length, CenterYTextbox.Text);
            // The two centre boxes are combined into a new Point because AttachCG is assigned as a
            // whole.
            anchorPlate.AttachCG = new System.Windows.Point(l, t);
            anchorPlate.Dh = _model.Units.ConvertToMKS(UNIT.Length, HoleDiameterTextbox.Text);
            anchorPlate.Tolerance = _model.Units.ConvertToMKS(UNIT.Length, ToleranceTextbox.Text);
            // An empty edge-distance box becomes positive infinity, matching how LoadValues
            // displays infinity as empty.
            anchorPlate.p1l = LDistTextbox.Text == "" ? double.PositiveInfinity : _model.Units.ConvertToMKS(UNIT.Length, LDistTextbox.Text);
            anchorPlate.p1r = RDistTextbox.Text == "" ? double.PositiveInfinity : _model.Units.ConvertToMKS(UNIT.Length, RDistTextbox.Text);
            anchorPlate.p2t = TDistTextbox.Text == "" ? double.PositiveInfinity : _model.Units.ConvertToMKS(UNIT.Length, TDistTextbox.Text);
            anchorPlate.p2b = BDistTextbox.Text == "" ? double.PositiveInfinity : _model.Units.ConvertToMKS(UNIT.Length, BDistTextbox.Text);
            anchorPlate.v1l = LVirtualCheckbox.IsChecked.Value;
            anchorPlate.v1r = RVirtualCheckbox.IsChecked.Value;
            anchorPlate.v2t = TVirtualCheckbox.IsChecked.Value;
            anchorPlate.v2b = BVirtualCheckbox.IsChecked.Value;
            DrawPlate();
        }

        /// <summary>
        /// Parses the selected name back into the stiffener configuration, then shows or hides the
        /// web and flange input groups and redraws. During loading it returns early; LoadValues
        /// selects the item only after clearing the flag, so it runs once at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StiffenerType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            // Enum.TryParse writes the enum's default value into the configuration when the parse
            // fails, for instance when no item is selected.
            System.Enum.TryParse((string)StiffenerType.SelectedItem, out anchorPlate.Stiffener.Configuration);
            // Web inputs are hidden for None and Flange and shown for every other configuration.
            // Hidden, unlike Collapsed, keeps the layout space, so the remaining controls do not
            // move.
            Visibility webStiffenerVisibility;
            switch (anchorPlate.Stiffener.Configuration)
            {
                case StiffenerConfiguration.None:
                case StiffenerConfiguration.Flange:
                    webStiffenerVisibility = Visibility.Hidden;
                    break;
                default:
                    webStiffenerVisibility = Visibility.Visible;
                    break;
            }
            // Flange inputs are shown only for Flange, WebFlange and Complete; these are the same
            // configurations whose flange fields OK validates.
            Visibility flangeStiffenerVisibility;
            switch (anchorPlate.Stiffener.Configuration)
            {
                case StiffenerConfiguration.Flange:
                case StiffenerConfiguration.WebFlange:
                case StiffenerConfiguration.Complete:
                    flangeStiffenerVisibility = Visibility.Visible;
                    break;
                default:
                    flangeStiffenerVisibility = Visibility.Hidden;
                    break;
            }
            // The height input is shared by all stiffener types, so it is hidden only for None.
            HeightTextBlock.Visibility = anchorPlate.Stiffener.Configuration == StiffenerConfiguration.None ? Visibility.Hidden : Visibility.Visible;
            StiffenerHeightTextbox.Visibility = anchorPlate.Stiffener.Configuration == StiffenerConfiguration.None ? Visibility.Hidden : Visibility.Visible;
            WebThicknessTextBlock.Visibility = webStiffenerVisibility;
            WebStiffenerThicknessTextbox.Visibility = webStiffenerVisibility;
            WebPositiveXBottomLengthTextblock.Visibility = webStiffenerVisibility;
            WebPositiveXBottomLengthTextbox.Visibility = webStiffenerVisibility;
            WebPositiveXTopLengthTextblock.Visibility = webStiffenerVisibility;
            WebPositiveXTopLengthTextbox.Visibility = webStiffenerVisibility;
            WebNegativeXBottomLengthTextblock.Visibility = webStiffenerVisibility;
            WebNegativeXBottomLengthTextbox.Visibility = webStiffenerVisibility;
            WebNegativeXTopLengthTextblock.Visibility = webStiffenerVisibility;
            WebNegativeXTopLengthTextbox.Visibility = webStiffenerVisibility;
            WebBottomHeightTextblock.Visibility = webStiffenerVisibility;
            WebBottomHeightTextbox.Visibility = webStiffenerVisibility;
            FlangeThicknessTextBlock.Visibility = flangeStiffenerVisibility;
            FlangeStiffenerThicknessTextbox.Visibility = flangeStiffenerVisibility;
            FlangePositiveYBottomLengthTextblock.Visibility = flangeStiffenerVisibility;
            FlangePositiveYBottomLengthTextbox.Visibility = flangeStiffenerVisibility;
            FlangePositiveYTopLengthTextblock.Visibility = flangeStiffenerVisibility;
            FlangePositiveYTopLengthTextbox.Visibility = flangeStiffenerVisibility;
            FlangeNegativeYBottomLengthTextblock.Visibility = flangeStiffenerVisibility;
            FlangeNegativeYBottomLengthTextbox.Visibility = flangeStiffenerVisibility;
            FlangeNegativeYTopLengthTextblock.Visibility = flangeStiffenerVisibility;
            FlangeNegativeYTopLengthTextbox.Visibility = flangeStiffenerVisibility;
            FlangeBottomHeightTextblock.Visibility = flangeStiffenerVisibility;
            FlangeBottomHeightTextbox.Visibility = flangeStiffenerVisibility;
            DrawPlate();
        }

        /// <summary>
        /// Copies every stiffener dimension box, visible or hidden, into anchorPlate.Stiffener and
        /// redraws, so hidden fields keep whatever values their boxes hold.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Stiffener_Changed(Object sender, RoutedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            anchorPlate.Stiffener.Height = _model.Units.ConvertToMKS(UNIT.Length, StiffenerHeightTextbox.Text);
            anchorPlate.Stiffener.WebThickness = _model.Units.ConvertToMKS(UNIT.Length, WebStiffenerThicknessTextbox.Text);
            anchorPlate.Stiffener.WebPositiveXBottomLength = _model.Units.ConvertToMKS(UNIT.Length, WebPositiveXBottomLengthTextbox.Text);
            anchorPlate.Stiffener.WebPositiveXTopLength = _model.Units.ConvertToMKS(UNIT.Length, WebPositiveXTopLengthTextbox.Text);
            anchorPlate.Stiffener.WebNegativeXBottomLength = _model.Units.ConvertToMKS(UNIT.Length, WebNegativeXBottomLengthTextbox.Text);
            anchorPlate.Stiffener.WebNegativeXTopLength = _model.Units.ConvertToMKS(UNIT.Length, WebNegativeXTopLengthTextbox.Text);
            anchorPlate.Stiffener.WebBottomHeight = _model.Units.ConvertToMKS(UNIT.Length, WebBottomHeightTextbox.Text);
            anchorPlate.Stiffener.FlangeThickness = _model.Units.ConvertToMKS(UNIT.Length, FlangeStiffenerThicknessTextbox.Text);
            anchorPlate.Stiffener.FlangePositiveYBottomLength = _model.Units.ConvertToMKS(UNIT.Length, FlangePositiveYBottomLengthTextbox.Text);
            anchorPlate.Stiffener.FlangePositiveYTopLength = _model.Units.ConvertToMKS(UNIT.Length, FlangePositiveYTopLengthTextbox.Text);
            anchorPlate.Stiffener.FlangeNegativeYBottomLength = _model.Units.ConvertToMKS(UNIT.Length, FlangeNegativeYBottomLengthTextbox.Text);
            anchorPlate.Stiffener.FlangeNegativeYTopLength = _model.Units.ConvertToMKS(UNIT.Length, FlangeNegativeYTopLengthTextbox.Text);
            anchorPlate.Stiffener.FlangeBottomHeight = _model.Units.ConvertToMKS(UNIT.Length, FlangeBottomHeightTextbox.Text);
            DrawPlate();
        }

        /// <summary>
        /// Opens the stiffener-plate editor for the working plate. Only when it is accepted does it
        /// replace Stiffener.StiffenerPlates and redraw; with no Stiffener object it does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StiffenerPlatesButton_Click(Object sender, RoutedEventArgs e)
        {
            if (anchorPlate.Stiffener == null)
            {
                return;
            }
            AnchorPlateStiffenerWindow stiffWindow = new AnchorPlateStiffenerWindow();
            if (stiffWindow.ShowModal(_application, _model, anchorPlate, _beam, _drawController))
            {
                anchorPlate.Stiffener.StiffenerPlates = stiffWindow.GetStiffenerPlates();
                DrawPlate();
            }
        }

        /// <summary>
        /// Opens a non-modal viewer for the material currently shown, using the same precedence as
        /// LoadValues: the dialog's plateMaterial first, then the plate's own material, and nothing
        /// if neither exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMaterialButton_Click(Object sender, RoutedEventArgs e)
        {
            if (plateMaterial != null)
            {
                new ShowMaterialWindow(_application, plateMaterial, _model.Units.UnitSystem).Show();
                return;
            }
            if (anchorPlate.PlateMaterial != null)
            {
                new ShowMaterialWindow(_application, anchorPlate.PlateMaterial, _model.Units.UnitSystem).Show();
            }
        }

        /// <summary>
        /// Redraws whenever the canvas is resized, because DrawPlate draws into PlateCanvas as it
        /// is at the time of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlateCanvas_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            DrawPlate();
        }
    }
}
