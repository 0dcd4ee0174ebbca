/*
 * A property page for viewing and changing the cross-section of the selected beams.
 * SelectionChanged gathers the beams from the selection controller, fills the combo box with the
 * section names of the out-of-spec specification, and preselects either the section the beams
 * share or a prompt entry. Choosing an entry runs CountField, which draws an MKS copy of that
 * section, looks up its material and shows the Modify button. ResolveField then turns the section
 * and material into a ModifyBeamSectionCommand, refreshes the property page and clears the
 * selection. The application and specification controller must be set before a selection
 * containing beams arrives, because SelectionChanged uses both without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BeamSectionPage.xaml
    /// </summary>
    public partial class BeamSectionPage : Page
    {
        IObdanixApplication m_app = null;
        private SpecController m_sSpecController = null;
        private SelectionController m_selectCtrl = null;
        private DrawController m_drawCtrl = null;
        private CommandController m_commandCtrl = null;
        IPropertyPageController m_propertyPage = null;
        private List<Beam> beamList = new List<Beam>();
        /// <summary>
        /// Stops a nested call to SelectionChanged from running while an earlier call is still
        /// rebuilding the combo box and beam list.
        /// </summary>
        bool isSelectionChanging = false;
        BeamSection beamSection = null;
        MaterialModel material = null;

        /// <summary>
        /// This text is appended as the last combo item when the selected beams have different
        /// sections, and it is recognised later only by string equality.
        /// </summary>
        String sectionSelectionPrompt = "";

        public BeamSectionPage()
        {
             InitializeComponent();
        }

        public BeamSectionPage(CommandController aCommandController, IPropertyPageController aPropertyPageController) : this()
        {
            m_commandCtrl = aCommandController;
            m_propertyPage = aPropertyPageController;
        }

        public void SetApplication(IObdanixApplication application)
        {
            this.m_app = application;
        }



        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.m_selectCtrl = aSelectionController;
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            this.m_sSpecController = aSpecController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            this.m_drawCtrl = aDrawController;
        }



        public void TranslateAll()
        {
            sectionSelectionPrompt = m_app.GetTranslated(ParamsDatabaseConfig.Beam_Section);
        }

        /// <summary>
        /// Clears the drawing, section and material and hides Modify, so ResolveField cannot apply
        /// a section left over from an earlier choice.
        /// </summary>
        private void ResetSection()
        {
            this.SectionCanvas.Children.Clear();

            this.MaterialValueText.Text = "";
            this.beamSection = null;

            this.ModifyButton.Visibility = System.Windows.Visibility.Hidden;

            this.material = null;
        }

        public void SelectionChanged()
        {
            if (null == m_selectCtrl) return;

            if (isSelectionChanging) return;

            isSelectionChanging = true;

            this.SectionCanvas.Children.Clear();

            beamList.Clear();

            foreach (var obj in m_selectCtrl.selectedList)
            {
                Beam beam = obj as Beam;
                if (null != beam)
                {
                    beamList.Add(beam);
                }
            }

            this.SectionComboBox.Items.Clear();

            this.ResetSection();

            if (beamList.Count > 0)
            {
                sectionSelectionPrompt = m_app.GetTranslated(ParamsDatabaseConfig.Beam_Section);

                // Items are added in the same order as Beams, so a combo index is also an index
                // into Beams, which CountField relies on.
                foreach (BeamSpecificationModel model in m_sSpecController.outofspecSpecification.Beams)
                {
                    this.SectionComboBox.Items.Add(model.SectionName);

                }

                // The first beam is the reference and sections are compared by Description. For
                // example, descriptions A, A, B give false, so the prompt is added and selected.
                var sectionDescription = beamList[0].Section.Description;

                bool haveSameSectionBeam = true;

                foreach (var beam in beamList)
                {
                    if (beam.Section.Description != sectionDescription)
                    {
                        haveSameSectionBeam = false;
                        break;
                    }
                }

                if (!haveSameSectionBeam)
                {
                    this.SectionComboBox.Items.Add(this.sectionSelectionPrompt);
                    this.SectionComboBox.SelectedIndex = this.SectionComboBox.Items.Count - 1;
                }
                else
                {
                    // If the shared description is not among the section names, IndexOf returns -1
                    // and nothing is selected.
                    this.SectionComboBox.SelectedIndex = SectionComboBox.Items.IndexOf(sectionDescription);
                }
            }

            isSelectionChanging = false;
        }

        private void CountField(object sender, SelectionChangedEventArgs e)
        {
            // The page is reset first, so every early return below leaves it empty with Modify
            // hidden.
            this.ResetSection();

            if (this.SectionComboBox.SelectedItem == null) { return; }

            // The prompt entry stands for mixed sections, so there is nothing to draw or apply.
            if ((string)this.SectionComboBox.SelectedItem == this.sectionSelectionPrompt) { return; }

            BeamSection section = m_sSpecController.outofspecBeamSectionLibrary.GetSectionByDescription((string)this.SectionComboBox.SelectedItem);
            // The section is cloned before it is converted to MKS, so the library's section keeps
            // its user units.
            this.beamSection = (BeamSection)section.DeepClone();
            this.beamSection.ConvertToMKS(m_sSpecController.outofspecBeamSectionLibrary.userUnits);

            m_drawCtrl.DrawBeamSectionOnCanvas(
                this.beamSection,
                this.SectionCanvas,
                Brushes.White,
                1,
                "");

            // The lookup is by string, so if two section names were equal, the first one's Beams
            // entry would be used.
            int selectedIndex = this.SectionComboBox.Items.IndexOf((string)this.SectionComboBox.SelectedItem);
            if (selectedIndex > -1)
            {
                BeamSpecificationModel model = m_sSpecController.outofspecSpecification.Beams[selectedIndex];
                this.material = m_sSpecController.GetMaterialWithSpecBeam(model);
                this.MaterialValueText.Text = this.material.Description;
            }

            // Once a real section is chosen, the prompt entry is removed so it cannot be picked
            // again for this selection.
            int lastIndex = this.SectionComboBox.Items.Count - 1;
            if ((string)this.SectionComboBox.Items[lastIndex] == this.sectionSelectionPrompt)
            {
                this.SectionComboBox.Items.RemoveAt(lastIndex);
            }

            this.ModifyButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void ResolveField(object sender, RoutedEventArgs e)
        {
            // All three checks must pass: beams, a section and a material are required, and
            // otherwise the click does nothing.
            if (this.beamList.Count <= 0)
            {
                return;
            }

            if (null == this.beamSection)
            {
                return;
            }

            if (null == this.material)
            {
                return;
            }

            // The command receives the MKS-converted clone from CountField together with its
            // material, and applies them to every beam in beamList.
            CurrentPipingValues curValue = new CurrentPipingValues();
            curValue.MKS_SpecBeamSection = this.beamSection;
            curValue.SpecMaterial = this.material;
            ModifyBeamSectionCommand command = new ModifyBeamSectionCommand(
                m_selectCtrl.model,
                this.beamList,
                curValue);
            this.m_commandCtrl.AddCommand(command);
            this.m_propertyPage.FillProperties(PropertyType.Section);

            // The selection is cleared after the command is queued and the properties are
            // refreshed, so those steps still see the modified beams.
            this.m_selectCtrl.UnselectList();

            // 직접변경시 Axis에 수정사항 반영안되는 문제
            m_selectCtrl.NotifyAllPluginsFromSelectionChanged();

            return;
        }
    }
}
