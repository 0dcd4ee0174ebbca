/*
 * Builds and drives the specification group of a WPF ribbon tab: a panel with a combo box of beam
 * specifications, a button that opens a specification database window, and a button that opens
 * model options. The host passes in the application, controllers, conception page and current
 * project through setter and observer methods, and the handlers use these without checking them.
 * AddControlsToRibbonTab must run before TranslateAll, because TranslateAll writes to the group
 * and button that it creates. Choosing a combo entry writes material and section values into the
 * specification controller's current piping values and then notifies every registered
 * specification observer.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using System.Windows.Controls.Ribbon;

using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.Helper;

using Obdanix.MetaPiping.Core;

using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;

using Obdanix.MetaPiping.Pages;

namespace Obdanix.MetaStructure.Core
{
    public class SpecificationViewModel
    {
        #region Fields (11) 

        private IObdanixApplication m_Application;
        private ProjectModel m_CurrentProject;
        /// <summary>
        /// True only while OnCurrentSpecComboSelectionChanged is notifying observers;
        /// SpecificationChanged reads it so the combo is not cleared and refilled in the middle of
        /// its own selection handling.
        /// </summary>
        private bool m_ComboChanged = false;
        private SelectionController m_SelectionController;
        private SpecController m_SpecificationController;

        private CommandController m_CommandController;

        private RibbonGroup m_SpecificationGroup;
        private RibbonButton m_LinkToCompDB;
        private RibbonButton m_SpecificationButton;

        private SpecificationRibbonPage m_SpecificationPanel;
        private ConceptionPage m_ConceptionPage;
        #endregion Fields 
        #region Methods

        public SpecificationViewModel()
        {
            // The panel is created and its combo handler attached here, so the handler is hooked
            // up once and the panel exists before AddControlsToRibbonTab places it in a tab.
            m_SpecificationPanel = new SpecificationRibbonPage();
            m_SpecificationPanel.CurrentSpecCombo.SelectionChanged += OnCurrentSpecComboSelectionChanged;
        }

        /// <summary>
        /// Get the IObdanixApplication
        /// </summary>
        /// <param name="aApplication">the aApplication</param>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;

        }
        /// <summary>
        /// Translate the UI
        /// </summary>
        public void TranslateAll()
        {
            // Needs SetApplication and AddControlsToRibbonTab to have run first, since both fields
            // written here are created in AddControlsToRibbonTab.
            m_SpecificationGroup.Header = m_Application.GetTranslated("specification");
            m_LinkToCompDB.Label = m_Application.GetTranslated("link");
            //leave the localizable string, because this is constructed at runtime!
        }
        /// <summary>
        /// Add all controls to the ribbon tab
        /// </summary>
        /// <param name="aTab">the RibbonTab</param>
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            //Group
            m_SpecificationGroup = new RibbonGroup();
            // The untranslated keys set here stay visible until TranslateAll replaces the group
            // header and link label.
            m_SpecificationGroup.Header = "specification";
            aTab.Items.Add(m_SpecificationGroup);

            //Panel
            Frame specPanel = new Frame();
            // The specification panel is hosted inside a Frame, and the Frame is what the ribbon
            // group holds.
            specPanel.Content = m_SpecificationPanel;
            m_SpecificationGroup.Items.Add(specPanel);

            //Database access
            m_LinkToCompDB = new RibbonButton();
            m_LinkToCompDB.Label = "link";
            // Images are loaded by embedded resource name through WPFUtils.
            m_LinkToCompDB.LargeImageSource = WPFUtils.CreateBitmapImage("MetaStructure.Core.Resources.specLinkFromProvider.png");
            m_LinkToCompDB.Click += new RoutedEventHandler(OnLinkToCompDBClick);
            m_SpecificationGroup.Items.Add(m_LinkToCompDB);

            //Specification generator
            m_SpecificationButton = new RibbonButton();
            m_SpecificationButton.Label = "invokeSpecGenerator";
            m_SpecificationButton.LargeImageSource = WPFUtils.CreateBitmapImage("MetaStructure.Core.Resources.byOnClick.png");
            m_SpecificationButton.Click += new RoutedEventHandler(OnSpecificationButtonClick);

            /// Add controls 
            m_SpecificationGroup.Items.Add(m_SpecificationButton);
        }
        /// <summary>
        /// Click event handler opening the specification database window
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event args</param>
        private void OnLinkToCompDBClick(object sender, RoutedEventArgs e)
        {
            // The window works on the specification controller's model in the Specification
            // module. After the modal window closes, the combo is rebuilt from the controller's
            // beams so that it shows any changes made in the window.
            SpecDatabaseWindow form = new SpecDatabaseWindow(m_SpecificationController.model, ObdanixModule.Specification);
            form.ShowModal(m_Application, m_SpecificationController, "specificationGenerator", "ok");
            InitializeCurrentSpecCombo();
        }
        /// <summary>
        /// Click event handler opening the model options
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event args</param>
        private void OnSpecificationButtonClick(object sender, RoutedEventArgs e)
        {
            StudyModel curStudy;
            ModelOptions opts;
            IObdanixSolver solver;
            ModelOptionsCommand comm;
            Model init;
            Boolean view;

            // The study's SolverName selects which solver plugin is handed to the options dialog.
            curStudy = m_CurrentProject.GetCurrentStudy();

            // Stays null when no registered solver's name matches the study's SolverName, and
            // ModelOptions then receives a null solver.
            solver = null;
            // The application must also implement IObdanixPluginRegistry; if it does not, the
            // cast gives null and the loop throws.
            foreach (IObdanixSolver s in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>() )
            {
                if (s.GetSolverName() == curStudy.SolverName)
                {
                    solver = s;
                    break;
                }
            }

            // The vertical-axis flag is captured before the dialog so that a change can be
            // detected once the command has been added.
            view = m_SelectionController.model.ZVertical;
            // The dialog gets this shallow clone rather than the live model. After OK, the clone
            // and the live model are passed together to ModelOptionsCommand.
            init = m_SelectionController.model.ShallowClone();
            opts = new ModelOptions(init, curStudy, solver);

            bool? optReturn = opts.ShowDialog();

            // A cancelled dialog returns here, so the project is not saved and no command is
            // recorded.
            if (!optReturn.Value)
            {
                return;
            }

            // The project is saved before the command is put on the command controller.
            ProjectViewModel.SaveProject(m_CurrentProject);

            comm = new ModelOptionsCommand(m_SelectionController.model, init);
            m_CommandController.AddCommand(comm);

            // Compared against the live model after the command was added; if the vertical axis
            // changed, the camera is reinitialized and the scene is zoomed to fit.
            if (view != m_SelectionController.model.ZVertical)
            {
                m_ConceptionPage.GetEngine().InitializeCamera();
                m_ConceptionPage.GetEngine().Scene().ZoomFit();
            }
        }
        /// <summary>
        /// Set the SelectionController
        /// </summary>
        /// <param name="aSelectionController">the SelectionController</param>
        public void SetSelectionController(SelectionController aSelectionController)
        {

            m_SelectionController = aSelectionController;


        }
        /// <summary>
        /// Set the CommanController
        /// </summary>
        /// <param name="aCommandController">the CommandController</param>

        public void SetCommandController(CommandController aCommandController)
        {
            m_CommandController = aCommandController;
        }
        /// <summary>
        /// Set the conceptionPage
        /// </summary>
        /// <param name="aConceptionPage">the Page</param>
        public void SetConceptionPage(Page aConceptionPage)
        {
            // The cast throws InvalidCastException if the page is not a ConceptionPage.
            m_ConceptionPage = (ConceptionPage)aConceptionPage;
        }
        /// <summary>
        /// A project observer method
        /// </summary>
        /// <param name="aNewProject">the changed project</param>
        public void ProjectChanged(ProjectModel aNewProject)
        {
            // OnSpecificationButtonClick reads this project for the current study and saves it.
            m_CurrentProject = aNewProject;
        }
        /// <summary>
        /// A selection observer method
        /// </summary>
        public void SelectionChanged()
        {
        }
        /// <summary>
        /// A selection observer method
        /// </summary>
        /// <param name="aSelectionType">the new SelectionType</param>
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
        }
        /// <summary>
        /// A specification observer method
        /// </summary>
        public void SpecificationChanged()
        {
            // Skipped while this instance's own combo handler is notifying observers, so the
            // selection being handled is not wiped out.
            if (!m_ComboChanged)
            {
                InitializeCurrentSpecCombo();
            }
        }
        /// <summary>
        /// Set the SpecificationController
        /// </summary>
        /// <param name="aSpecificationController">the SpecificationController</param>
        public void SetSpecificationController(SpecController aSpecificationController)
        {
            m_SpecificationController = aSpecificationController;
        }
        /// <summary>
        /// Change the specification with comb
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the eventargs</param>
        private void OnCurrentSpecComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BeamSpecificationModel specBeam;

            // The combo can raise this event before the controller has been set, so the handler
            // does nothing until then.
            if (m_SpecificationController == null)
            {
                return;
            }
            // Clearing the combo in InitializeCurrentSpecCombo can raise SelectionChanged with
            // nothing selected, and that case is ignored here.
            if (m_SpecificationPanel.CurrentSpecCombo.SelectedItem == null)
            {
                return;
            }

            m_ComboChanged = true;

            // The Tag was set to the BeamSpecificationModel when InitializeCurrentSpecCombo filled
            // the combo.
            specBeam = (BeamSpecificationModel)((ComboBoxItem)m_SpecificationPanel.CurrentSpecCombo.SelectedItem).Tag;
            m_SpecificationController.currentPipingValues.SpecMaterial = m_SpecificationController.GetMaterialWithSpecBeam(specBeam);

            // When no material matches the beam, the material name and the displayed text are both
            // set to empty.
            if (m_SpecificationController.currentPipingValues.SpecMaterial != null)
            {
                m_SpecificationController.currentPipingValues.MaterialName = m_SpecificationController.currentPipingValues.SpecMaterial.Denomination;
                // The text is shown as the material's Denomination, then " - ", then its
                // Description.
                m_SpecificationPanel.MaterialName.Text = m_SpecificationController.currentPipingValues.SpecMaterial.Denomination + " - " + m_SpecificationController.currentPipingValues.SpecMaterial.Description;
            }
            else
            {
                m_SpecificationController.currentPipingValues.MaterialName = "";
                m_SpecificationPanel.MaterialName.Text = "";
            }

            // The section is looked up from the beam separately from the material, so it is set
            // even when no material was found.
            m_SpecificationController.currentPipingValues.MKS_SpecBeamSection = m_SpecificationController.GetMKSSectionWithSpecBeam(specBeam);

            // Observers run while the flag is still true, so a SpecificationChanged call that
            // reaches this instance does not rebuild the combo.
            foreach (IObdanixSpecificationObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSpecificationObserver>() )
            {
                observer.SpecificationChanged();
            }

            m_ComboChanged = false;
        }

        /// <summary>
        /// Initialize the combo current spec 
        /// </summary>
        public void InitializeCurrentSpecCombo()
        {
            ComboBoxItem item;
            int index;

            if (m_SpecificationController == null)
            {
                return;
            }

            // The material text is cleared first so that nothing from the previous selection stays
            // visible when there are no beams.
            m_SpecificationPanel.MaterialName.Text = "";
            m_SpecificationPanel.CurrentSpecCombo.Items.Clear();

            // Entries are numbered from 1. For example, the second beam with an empty Description
            // and SectionName "S" shows as "2 - S".
            index = 1;
            foreach (BeamSpecificationModel specDesignation in m_SpecificationController.outofspecSpecification.Beams)
            {
                item = new ComboBoxItem();
                item.Content = specDesignation.Description != "" ? index.ToString() + " - " + specDesignation.Description : index.ToString() + " - " + specDesignation.SectionName;
                item.Tag = specDesignation;
                m_SpecificationPanel.CurrentSpecCombo.Items.Add(item);
                index++;
            }

            // Selecting index 0 raises the selection handler, which sets material and section for
            // the first beam. With no beams nothing is selected, and the current piping values are
            // left as they were.
            if (m_SpecificationPanel.CurrentSpecCombo.Items.Count > 0)
            {
                m_SpecificationPanel.CurrentSpecCombo.SelectedIndex = 0;
            }
        }
        #endregion Methods
    }
}
