/*
 * Shows a modal dialog for editing a beam joint, which is either a plain, welded or bolted joint,
 * and hands the edited joint and any chosen materials back to the caller. ShowModal stores its
 * arguments, creates a joint of the requested type when none is given, sizes the window and then
 * blocks in ShowDialog. During that call Window_Loaded runs LoadJoint, which fills the controls
 * from the joint and converts stored MKS values into the model's display units. While the user
 * edits, JointParameter_Changed writes the text boxes back into the working joint and redraws a
 * bolted plate; isLoading stops it from doing so while LoadJoint is filling the boxes.
 * OKButton_Click writes the six stiffnesses and closes with a true result, after which the caller
 * reads the public joint and material fields.
 */
using System;
using System.Windows;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using System.Windows.Controls;
using Obdanix.MetaPiping.Draw;
using System.Windows.Media;
using Obdanix.SDK;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour JointDefinitionWindow.xaml
    /// </summary>
    public partial class JointDefinitionWindow : Window
    {
        /// <summary>
        /// Only stores the two controllers: specController goes to the material selection windows
        /// and drawController draws the bolted plate preview. All other state is set later by
        /// ShowModal.
        /// </summary>
        public JointDefinitionWindow(SpecController aSpecController, DrawController aDrawController)
        {
            InitializeComponent();
            specController = aSpecController;
            drawController = aDrawController;
        }

        /// <summary>
        /// Set only by ShowModal. It is used for translated messages and is passed to child
        /// windows, so ShowModal must run before any handler that uses it.
        /// </summary>
        private IObdanixApplication application;
        /// <summary>
        /// Working joint that the dialog edits; it is public so the caller can read the result
        /// after ShowModal returns true.
        /// </summary>
        public Joint joint;
        private SpecController specController;
        private DrawController drawController;
        /// <summary>
        /// Supplies the unit system (Units) and the stiffness conversions used by every text box in
        /// the dialog.
        /// </summary>
        private Model model;
        private BeamSection beamSection;
        /// <summary>
        /// Multipliers applied to the section's B and H when a bolted plate has no size yet; they
        /// are also passed to the drawing call.
        /// </summary>
        private double scaleX;
        private double scaleY;
        /// <summary>
        /// Holds -1 when ShowModal was called with aXMirrored true and 1 otherwise; DrawJoint
        /// passes it on as the mirror factor.
        /// </summary>
        private double mirrorX;
        /// <summary>
        /// True only while LoadJoint fills the controls, so that JointParameter_Changed ignores the
        /// change events raised by that filling.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Materials picked in this dialog, null until the user picks one; when null, the joint's
        /// own material is shown instead. OKButton_Click does not write them into the joint, so the
        /// caller reads them from these public fields.
        /// </summary>
        public MaterialModel plateMaterial;
        public MaterialModel boltMaterial;
        public MaterialModel weldMaterial;

        /// <summary>
        /// Returns true only when the user confirms with OK. Every field that LoadJoint needs is
        /// assigned before ShowDialog is called, because the Loaded event fires inside that call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShowModal(IObdanixApplication aApplication, Model aModel, BeamSection aBeamSection, BeamJointType aJointType, Joint aJoint, MaterialModel aPlateMaterial, MaterialModel aBoltMaterial, MaterialModel aWeldMaterial, double aScaleX, double aScaleY, bool aXMirrored)
        {
            this.application = aApplication;

            // The dialog works on the result of Joint.DeepClone rather than on aJoint itself.
            this.joint = aJoint != null ? Joint.DeepClone(aJoint) : null;

            if (this.joint == null)
            {
                // No joint was passed in, so a new one of the requested type is created. A type
                // outside these three cases leaves joint null.
                switch(aJointType)
                {
                    case BeamJointType.WeldedJoint:
                        this.joint = new WeldedJoint();
                        break;

                    case BeamJointType.BoltedJoint:
                        this.joint = new BoltedJoint();
                        break;

                    case BeamJointType.Joint:
                        this.joint = new Joint();
                        break;
                }
            }

            // The window height follows aJointType, while LoadJoint decides which panels to
            // collapse from the joint's own type. The bolted layout is the tallest because it
            // shows the plate, bolt rows and drawing.
            switch (aJointType)
            {
                case BeamJointType.WeldedJoint:
                    this.Height = 260;
                    break;

                case BeamJointType.BoltedJoint:
                    this.Height = 640;
                    break;

                case BeamJointType.Joint:
                    this.Height = 180;
                    break;
            }

            this.model = aModel;
            this.beamSection = aBeamSection;

            this.plateMaterial = aPlateMaterial;
            this.boltMaterial = aBoltMaterial;
            this.weldMaterial = aWeldMaterial;

            this.scaleX = aScaleX;
            this.scaleY = aScaleY;
            // Stored as a multiplier so that DrawJoint can scale the x axis by it directly.
            this.mirrorX = aXMirrored ? -1 : 1;

            // Blocks until the window closes; DialogResult is set to true by OK and to false by
            // Cancel.
            Nullable<bool> vResult = ShowDialog();

            return vResult.Value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadJoint()
        {
            BoltedJoint vBoltedJoint;
            WeldedJoint vWeldedJoint;

            this.isLoading = true;

            // Tooltips show each box's unit label and stay visible even when the box is disabled,
            // for example for an anchored stiffness.
            foreach (TextBox vTextbox in new TextBox[] { this.KxTextbox, this.KyTextbox, this.KzTextbox })
            {
                vTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                vTextbox.ToolTip = this.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            }

            foreach (TextBox vTextbox in new TextBox[] { this.KrxTextbox, this.KryTextbox, this.KrzTextbox })
            {
                vTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                vTextbox.ToolTip = this.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            }

            // Stiffnesses are stored in MKS and converted to display strings through the model,
            // using the same configured key as the reverse conversion in OKButton_Click.
            this.KxTextbox.Text = this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kx);
            this.KyTextbox.Text = this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Ky);
            this.KzTextbox.Text = this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kz);
            this.KrxTextbox.Text = this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Krx);
            this.KryTextbox.Text = this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kry);
            this.KrzTextbox.Text = this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Krz);

            // A stiffness equal to the model's anchor constant marks that direction as anchored.
            // Translation stiffnesses are checked against ANCH_TSTIFF and rotation stiffnesses
            // against ANCH_RSTIFF.
            this.KxCheckbox.IsChecked = (this.joint.Kx == Model.ANCH_TSTIFF);
            this.KyCheckbox.IsChecked = (this.joint.Ky == Model.ANCH_TSTIFF);
            this.KzCheckbox.IsChecked = (this.joint.Kz == Model.ANCH_TSTIFF);
            this.KrxCheckbox.IsChecked = (this.joint.Krx == Model.ANCH_RSTIFF);
            this.KryCheckbox.IsChecked = (this.joint.Kry == Model.ANCH_RSTIFF);
            this.KrzCheckbox.IsChecked = (this.joint.Krz == Model.ANCH_RSTIFF);

            // An anchored direction's value cannot be typed; StiffnessCheckbox_Click keeps this
            // rule when the box is toggled.
            this.KxTextbox.IsEnabled = !this.KxCheckbox.IsChecked.Value;
            this.KyTextbox.IsEnabled = !this.KyCheckbox.IsChecked.Value;
            this.KzTextbox.IsEnabled = !this.KzCheckbox.IsChecked.Value;
            this.KrxTextbox.IsEnabled = !this.KrxCheckbox.IsChecked.Value;
            this.KryTextbox.IsEnabled = !this.KryCheckbox.IsChecked.Value;
            this.KrzTextbox.IsEnabled = !this.KrzCheckbox.IsChecked.Value;

            // All length inputs, whichever panel holds them, get the length unit label as their
            // tooltip.
            foreach (TextBox vTextbox in new TextBox[] { this.WidthTextbox, this.HeightTextbox, this.ThicknessTextbox, this.CenterXTextbox, this.CenterYTextbox,
                                                          this.WebSpaceTextbox, this.SupSpaceTextbox, this.IntSpaceTextbox, this.InfSpaceTextbox,
                                                          this.SupDecalTextbox, this.InfDecalTextbox, this.BoltDiameterTextbox, this.BoltPitchTextbox,
                                                          this.WeldFlangeTextbox, this.WeldWebTextbox })
            {
                vTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                vTextbox.ToolTip = this.model.Units.GetUnitLabel(UNIT.Length);
            }

            this.BoltAreaTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.BoltAreaTextbox.ToolTip = this.model.Units.GetUnitLabel(UNIT.Area);

            switch (this.beamSection.Type)
            {
                case BeamSectionType.I:
                    this.NbInfTextblock.Visibility = Visibility.Collapsed;
                    this.NbInfTextbox.Visibility = Visibility.Collapsed;
                    this.InfSpaceTextblock.Visibility = Visibility.Collapsed;
                    this.InfSpaceTextbox.Visibility = Visibility.Collapsed;
                    this.InfDecalTextblock.Text = ParamsDatabaseConfig.HiddenString(1852);
                    break;
            }

            // Panels not used by the joint's type are hidden by setting their height to zero; a
            // plain joint shows only the stiffness inputs.
            BeamJointType vType = joint.GetJoinType();

            switch (vType)
            {
                case BeamJointType.Joint:
                    BoltPanel.Height = 0.0;
                    WeldPanel.Height = 0.0;
                    break;

                // Loads the two weld values af and aw in length units and the double flange weld
                // flag.
                case BeamJointType.WeldedJoint:
                    BoltPanel.Height = 0.0;
                    vWeldedJoint = (WeldedJoint)this.joint;
                    this.WeldFlangeTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vWeldedJoint.af, 20, false);
                    this.WeldWebTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vWeldedJoint.aw, 20, false);
                    this.WeldFlangeCheckbox.IsChecked = vWeldedJoint.DoubleFlangeWeld;

                    // A material picked in the dialog takes precedence over the joint's stored
                    // one; when both are null the box keeps its XAML content.
                    if (this.weldMaterial != null)
                    {
                        this.WeldMaterialTextbox.Text = this.weldMaterial.Description;
                    }
                    else if (vWeldedJoint.WeldMaterial != null)
                    {
                        this.WeldMaterialTextbox.Text = vWeldedJoint.WeldMaterial.Description;
                    }
                    break;

                case BeamJointType.BoltedJoint:
                    vBoltedJoint = (BoltedJoint)this.joint;
                    WeldPanel.Height = 0.0;

                    if (this.plateMaterial != null)
                    {
                        this.MaterialTextbox.Text = this.plateMaterial.Description;
                    }
                    else if (vBoltedJoint.PlateMaterial != null)
                    {
                        this.MaterialTextbox.Text = vBoltedJoint.PlateMaterial.Description;
                    }

                    // A zero value means the size is unset, so a default is written into the joint
                    // itself. For example, with B = 0.2 and scaleX = 1.5, bp becomes 0.3 and sWeb
                    // below becomes 0.15.
                    if (vBoltedJoint.bp == 0)
                    {
                        vBoltedJoint.bp = this.beamSection.B * this.scaleX;
                    }

                    if (vBoltedJoint.hp == 0)
                    {
                        vBoltedJoint.hp = this.beamSection.H * this.scaleY;
                    }

                    if (vBoltedJoint.tp == 0)
                    {
                        // The default plate thickness is 0.01 in MKS length units.
                        vBoltedJoint.tp = 0.01;
                    }

                    if (vBoltedJoint.Bolt == null)
                    {
                        // Gives the joint a bolt with an empty name and diameter 0.01, so the bolt
                        // fields read below are never on a null Bolt.
                        vBoltedJoint.Bolt = new Bolt("", 0.01, 0.0, 0.0, null);
                    }

                    if (vBoltedJoint.sWeb == 0)
                    {
                        vBoltedJoint.sWeb = this.beamSection.B * this.scaleX / 2.0;
                    }

                    this.WidthTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.bp, 20, false);
                    this.HeightTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.hp, 20, false);
                    this.ThicknessTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.tp, 20, false);

                    // The attachment centre is shown as its X and Y coordinates in length units.
                    this.CenterXTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.AttachCG.X, 20, false);
                    this.CenterYTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.AttachCG.Y, 20, false);

                    // Bolt counts per row are plain integers and need no unit conversion.
                    this.NbSupTextbox.Text = vBoltedJoint.nSup.ToString();
                    this.NbIntTextbox.Text = vBoltedJoint.nInt.ToString();
                    this.NbInfTextbox.Text = vBoltedJoint.nInf.ToString();

                    this.WebSpaceTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.sWeb, 20, false);
                    this.SupSpaceTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.sSup, 20, false);
                    this.IntSpaceTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.sInt, 20, false);
                    this.InfSpaceTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.sInf, 20, false);
                    this.SupDecalTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.aSup, 20, false);
                    this.InfDecalTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.aInf, 20, false);

                    this.BoltNameTextbox.Text = vBoltedJoint.Bolt.Name;
                    this.BoltDiameterTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.Bolt.Diameter, 20, false);
                    this.BoltPitchTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vBoltedJoint.Bolt.Pitch, 20, false);
                    // A zero resistant area is shown as an empty box rather than as 0.
                    this.BoltAreaTextbox.Text = vBoltedJoint.Bolt.ResistantArea == 0 ? "" : this.model.Units.ConvertFromMKSToString(UNIT.Area, vBoltedJoint.Bolt.ResistantArea, 20, false);

                    if (this.boltMaterial != null)
                    {
                        this.BoltMaterialTextbox.Text = this.boltMaterial.Description;
                    }
                    else if (vBoltedJoint.Bolt.Material != null)
                    {
                        this.BoltMaterialTextbox.Text = vBoltedJoint.Bolt.Material.Description;
                    }

                    // Only bolted joints have a preview, so this is the only branch that draws.
                    this.DrawJoint(this.mirrorX);
                    break;
            }

            this.isLoading = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawJoint(double aMirror)
        {
            this.BoltedPlateCanvas.Children.Clear();
            this.drawController.DrawBeamBoltedJoint(this.beamSection, (BoltedJoint)this.joint, this.BoltedPlateCanvas, System.Windows.Media.Brushes.Black, 1.0, this.scaleX, this.scaleY, aMirror);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            BeamJointType vType = joint.GetJoinType();

            if (vType == BeamJointType.BoltedJoint)
            {
                BoltedJoint vBoltedJoint = (BoltedJoint)this.joint;
                if (this.BoltMaterialTextbox.Text == ParamsDatabaseConfig.HiddenString(1424))
                {
                    MessageBox.Show(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(1856)));
                    return;
                }
            }
            else if (vType == BeamJointType.WeldedJoint)
            {
                ((WeldedJoint)this.joint).DoubleFlangeWeld = WeldFlangeCheckbox.IsChecked.Value;
            }

            // All joint types save their six stiffnesses here, converting each box's text back to
            // MKS with the same key used in LoadJoint.
            this.joint.Kx = this.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KxTextbox.Text);
            this.joint.Ky = this.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KyTextbox.Text);
            this.joint.Kz = this.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KzTextbox.Text);
            this.joint.Krx = this.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KrxTextbox.Text);
            this.joint.Kry = this.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KryTextbox.Text);
            this.joint.Krz = this.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), this.KrzTextbox.Text);

            this.DialogResult = true;
            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Controls exist only after loading, so filling them is deferred to this event, which
            // fires while ShowModal is blocked in ShowDialog.
            LoadJoint();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectPlateMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            SelectMaterialWindow vMaterialWindow = new SelectMaterialWindow(MaterialLibraryType.Standard);
            vMaterialWindow.ShowModal(this.application, this.specController);

            if (vMaterialWindow.material != null)
            {
                this.plateMaterial = vMaterialWindow.material;
                this.MaterialTextbox.Text = this.plateMaterial.Description;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectBoltButton_Click(object sender, RoutedEventArgs e)
        {
            BoltModel vModel;
            double oArea;

            SelectBoltWindow vWindow = new SelectBoltWindow(this.application);

            Bolt vBolt = null;

            // When a bolt name is already filled in, the current values are sent as the starting
            // selection; otherwise the bolt window gets null.
            if (this.BoltNameTextbox.Text != "")
            {
                double vDiameter = this.model.Units.ConvertToMKS(UNIT.Length, this.BoltDiameterTextbox.Text);
                double vPitch = this.model.Units.ConvertToMKS(UNIT.Length, this.BoltPitchTextbox.Text);
                double vResistantArea = this.model.Units.ConvertToMKS(UNIT.Area, this.BoltAreaTextbox.Text);
                vBolt = new Bolt(this.BoltNameTextbox.Text, vDiameter, vPitch, vResistantArea, null);
            }

            vModel = vWindow.ShowModal(true, vBolt);

            // A null result means no bolt was chosen, and the boxes stay as they are.
            if (vModel == null)
            {
                return;
            }

            this.BoltNameTextbox.Text = vModel.Name;
            this.BoltDiameterTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vModel.Diameter, 20, false);
            this.BoltPitchTextbox.Text = this.model.Units.ConvertFromMKSToString(UNIT.Length, vModel.Pitch, 20, false);

            // A zero area is shown as empty, the same way LoadJoint shows it.
            oArea = this.model.Units.ConvertFromMKS(UNIT.Area, vModel.ResistantArea);
            this.BoltAreaTextbox.Text = oArea == 0.0 ? "" : oArea.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPlateMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            BoltedJoint vBoltedJoint = (BoltedJoint)this.joint;

            if (plateMaterial != null)
            {
                ShowMaterialWindow vShowMaterialWindow = new ShowMaterialWindow(this.application, plateMaterial, this.model.Units.UnitSystem);
                vShowMaterialWindow.Show();
            }
            else if (vBoltedJoint.PlateMaterial != null)
            {
                ShowMaterialWindow vShowMaterialWindow = new ShowMaterialWindow(this.application, vBoltedJoint.PlateMaterial, this.model.Units.UnitSystem);
                vShowMaterialWindow.Show();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowBoltMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            BoltedJoint vBoltedJoint = (BoltedJoint)this.joint;

            if (this.boltMaterial == null)
            {
                if (vBoltedJoint.Bolt.Material != null)
                {
                    ShowMaterialWindow vShowMaterialWindow = new ShowMaterialWindow(this.application, vBoltedJoint.Bolt.Material, this.model.Units.UnitSystem);
                    vShowMaterialWindow.Show();
                }

                return;
            }

            ShowMaterialWindow vWindow = new ShowMaterialWindow(this.application, this.boltMaterial, this.model.Units.UnitSystem);
            vWindow.Show();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowWeldMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            WeldedJoint vWeldedJoint = (WeldedJoint)this.joint;

            if(this.weldMaterial != null)
            {
                ShowMaterialWindow vShowMaterialWindow = new ShowMaterialWindow(this.application, this.weldMaterial, this.model.Units.UnitSystem);
                vShowMaterialWindow.Show();
            }
            else if (vWeldedJoint.WeldMaterial != null)
            {
                ShowMaterialWindow vShowMaterialWindow = new ShowMaterialWindow(this.application, vWeldedJoint.WeldMaterial, this.model.Units.UnitSystem);
                vShowMaterialWindow.Show();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectWeldMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            SelectMaterialWindow vMaterialWindow = new SelectMaterialWindow(MaterialLibraryType.Welding);

            vMaterialWindow.ShowModal(this.application, this.specController);
            if (vMaterialWindow.material != null)
            {
                this.weldMaterial = vMaterialWindow.material;
                this.WeldMaterialTextbox.Text = this.weldMaterial.Description;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void JointParameter_Changed(object sender, RoutedEventArgs e)
        {
            BoltedJoint vBoltedJoint;
            WeldedJoint vWeldedJoint;
            double oCenterX;
            double oCenterY;

            if (this.isLoading)
            {
                return;
            }

            BeamJointType vType = this.joint.GetJoinType();

            // Welded joints update only af and aw and have no preview to redraw.
            if (vType == BeamJointType.WeldedJoint)
            {
                BoltPanel.Height = 0.0;
                vWeldedJoint = (WeldedJoint)this.joint;
                vWeldedJoint.af = this.model.Units.ConvertToMKS(UNIT.Length, this.WeldFlangeTextbox.Text);
                vWeldedJoint.aw = this.model.Units.ConvertToMKS(UNIT.Length, this.WeldWebTextbox.Text);
                return;
            }

            if(vType != BeamJointType.BoltedJoint)
            {
                return;
            }

            WeldPanel.Height = 0.0;
            vBoltedJoint = (BoltedJoint)joint;

            // int.TryParse writes 0 when the text is not a whole number, so for example "abc" or
            // an empty box sets that row count to 0.
            int.TryParse(NbSupTextbox.Text, out vBoltedJoint.nSup);
            int.TryParse(NbIntTextbox.Text, out vBoltedJoint.nInt);
            int.TryParse(NbInfTextbox.Text, out vBoltedJoint.nInf);

            vBoltedJoint.bp = this.model.Units.ConvertToMKS(UNIT.Length, this.WidthTextbox.Text);
            vBoltedJoint.hp = this.model.Units.ConvertToMKS(UNIT.Length, this.HeightTextbox.Text);
            vBoltedJoint.tp = this.model.Units.ConvertToMKS(UNIT.Length, this.ThicknessTextbox.Text);

            oCenterX = this.model.Units.ConvertToMKS(UNIT.Length, this.CenterXTextbox.Text);
            oCenterY = this.model.Units.ConvertToMKS(UNIT.Length, this.CenterYTextbox.Text);

            // The attachment centre is replaced with a new Point built from the two boxes, not
            // modified in place.
            vBoltedJoint.AttachCG = new Point(oCenterX, oCenterY);

            vBoltedJoint.aSup = this.model.Units.ConvertToMKS(UNIT.Length, this.SupDecalTextbox.Text);
            vBoltedJoint.aInt = this.model.Units.ConvertToMKS(UNIT.Length, this.InfDecalTextbox.Text);
            vBoltedJoint.aInf = this.model.Units.ConvertToMKS(UNIT.Length, this.InfDecalTextbox.Text);

            vBoltedJoint.sWeb = this.model.Units.ConvertToMKS(UNIT.Length, this.WebSpaceTextbox.Text);
            vBoltedJoint.sSup = this.model.Units.ConvertToMKS(UNIT.Length, this.SupSpaceTextbox.Text);
            vBoltedJoint.sInt = this.model.Units.ConvertToMKS(UNIT.Length, this.IntSpaceTextbox.Text);
            vBoltedJoint.sInf = this.model.Units.ConvertToMKS(UNIT.Length, this.InfSpaceTextbox.Text);
            // Bolt values go into the joint's existing Bolt, which LoadJoint made sure is not
            // null.
            vBoltedJoint.Bolt.Name = this.BoltNameTextbox.Text;
            vBoltedJoint.Bolt.Diameter = this.model.Units.ConvertToMKS(UNIT.Length, this.BoltDiameterTextbox.Text);
            vBoltedJoint.Bolt.Pitch = this.model.Units.ConvertToMKS(UNIT.Length, this.BoltPitchTextbox.Text);
            vBoltedJoint.Bolt.ResistantArea = this.model.Units.ConvertToMKS(UNIT.Area, this.BoltAreaTextbox.Text);

            // The preview is redrawn after every accepted change, using the mirror factor chosen
            // in ShowModal.
            this.DrawJoint(this.mirrorX);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectBoltMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            SelectMaterialWindow vMaterialWindow = new SelectMaterialWindow(MaterialLibraryType.Bolting);

            vMaterialWindow.ShowModal(this.application, this.specController);

            if (vMaterialWindow.material != null)
            {
                this.boltMaterial = vMaterialWindow.material;
                this.BoltMaterialTextbox.Text = this.boltMaterial.Description;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StiffnessCheckbox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox vCheckbox;
            string vTag;

            // Guards against a click arriving before ShowModal has set the joint.
            if (joint == null)
            {
                return;
            }

            vCheckbox = (CheckBox)sender;
            vTag = vCheckbox.Tag as string;

            if (vTag == null)
            {
                return;
            }

            // Each branch follows the same steps, first for the three translation directions and
            // then for the three rotation directions, which use the rotation conversion.
            if (vTag == ParamsDatabaseConfig.HiddenString(1860))
            {
                KxTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kx);
                this.KxTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                // Unchecking can give an empty text when the stored value was the anchor constant,
                // so a default text is put in to leave the enabled box with content.
                if (this.KxTextbox.IsEnabled && this.KxTextbox.Text == "")
                {
                    this.KxTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
            else if (vTag == ParamsDatabaseConfig.HiddenString(1864))
            {
                KyTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Ky);
                this.KyTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                if (this.KyTextbox.IsEnabled && this.KyTextbox.Text == "")
                {
                    this.KyTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
            else if(vTag == ParamsDatabaseConfig.HiddenString(1868))
            {
                KzTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kz);
                this.KzTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                if (this.KzTextbox.IsEnabled && this.KzTextbox.Text == "")
                {
                    this.KzTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
            else if (vTag == ParamsDatabaseConfig.HiddenString(1872))
            {
                KrxTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Krx);
                KrxTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                if (this.KrxTextbox.IsEnabled && this.KrxTextbox.Text == "")
                {
                    this.KrxTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
            else if (vTag == ParamsDatabaseConfig.HiddenString(1876))
            {
                this.KryTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Kry);
                this.KryTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                if (this.KryTextbox.IsEnabled && this.KryTextbox.Text == "")
                {
                    this.KryTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
            else if (vTag == ParamsDatabaseConfig.HiddenString(1880))
            {
                KrzTextbox.Text = vCheckbox.IsChecked.Value ? "" : this.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), this.joint.Krz);
                KrzTextbox.IsEnabled = !vCheckbox.IsChecked.Value;
                if (this.KrzTextbox.IsEnabled && this.KrzTextbox.Text == "")
                {
                    this.KrzTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
        }
    }
}
