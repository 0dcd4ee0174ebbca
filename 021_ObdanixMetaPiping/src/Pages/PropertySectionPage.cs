/*
 * Lets the user change the section and material of the selected piping objects through a nested
 * SectionPage shown in SectionFrame. The setters pass the application and the selection and
 * specification controllers on to that nested page. SelectionChanged rebuilds the list of selected
 * Piping objects and sets up the nested page from the first one. ModifyButton_Click reads the
 * chosen section and material back from the nested page. It then issues one command for every
 * selected piping, refreshes the section properties, clears the selection and notifies plugins.
 */
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;

namespace Obdanix.MetaPiping.Pages
{
    public partial class PropertySectionPage : Page
    {

        public PropertySectionPage(CommandController aCommandController, Obdanix.MetaPiping.Conception.IPropertyPageController aPropertyPageController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
            m_SectionPage = new SectionPage();
            // The frame shows this one SectionPage instance, and each setter below forwards to
            // that same instance.
            SectionFrame.NavigationService.Navigate(m_SectionPage);
        }
        private CommandController m_CommandController;

        private IObdanixApplication m_Application;

        private SelectionController m_SelectionController;

        private SpecController m_SpecController;

        private Obdanix.MetaPiping.Conception.IPropertyPageController m_PropertyPageController;

        private SectionPage m_SectionPage;

        private List<Piping> m_SelectedPipings = new List<Piping>();

        /// <summary>
        /// Set while the selection list is being rebuilt, so that a nested SelectionChanged call
        /// returns at once instead of clearing the list partway through.
        /// </summary>
        private bool m_IsUpdating = false;

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_SectionPage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_SectionPage.SetSelectionController(m_SelectionController);
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
            m_SectionPage.SetSpecificationController(aSpecController);
        }

        public void TranslateAll()
        {
            m_SectionPage.TranslateAll();
        }

        public void SelectionChanged()
        {
            if (m_SelectionController == null)
            {
                return;
            }

            if (m_IsUpdating)
            {
                return;
            }

            m_IsUpdating = true;
            // The list is rebuilt from scratch, and selected items that are not Piping are
            // dropped.
            m_SelectedPipings.Clear();
            foreach (object item in m_SelectionController.selectedList)
            {
                Piping piping = item as Piping;
                if (piping != null)
                {
                    m_SelectedPipings.Add(piping);
                }
            }

            // With no Piping selected, the nested page keeps its previous state, and
            // ModifyButton_Click returns early because the list is empty.
            if (m_SelectedPipings.Count > 0)
            {
                // Only the first selected item decides the mode: if it is a Reducer the page gets
                // 1, and any other Piping gives 0.
                m_SectionPage.InitializePage(m_SelectedPipings[0] is Reducer ? 1 : 0);
            }

            m_IsUpdating = false;
        }

        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectedPipings.Count <= 0)
            {
                return;
            }

            PipeModel pipeModel;
            SpecificationPipe section;
            m_SectionPage.GetSection(out pipeModel, out section);
            string materialName;
            MaterialModel material;
            m_SectionPage.GetMaterial(out materialName, out material);
            // If the nested page has no section or no material chosen, nothing is changed.
            if (section == null || material == null)
            {
                return;
            }

            // The values start from the first selected piping, and only the section, pipe model
            // and material fields are replaced. The command then applies them to all selected
            // pipings.
            CurrentPipingValues values = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(m_SelectionController.model, m_SelectedPipings[0]);
            values.SpecSection = section;
            values.SectionName = section.ID;
            values.SpecPipe = pipeModel;
            values.MaterialName = materialName;
            values.SpecMaterial = material;
            ModifyPipingSectionCommand command = new ModifyPipingSectionCommand(m_SelectionController.model, m_SelectedPipings, values);
            // The command is added first so that the Section property refresh and the plugin
            // notification see the changed model.
            m_CommandController.AddCommand(command);
            m_PropertyPageController.FillProperties(Obdanix.MetaPiping.Conception.PropertyType.Section);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }
    }
}
