/*
 * Lets the user view and change the piping code and edition of the selected pipings.
 * SelectionChanged collects the selected Piping objects and fills the code dropdown from the
 * solver's supported codes, then shows the selection's shared code or a mixed placeholder.
 * CodeCombobox_SelectionChanged refills the edition dropdown for the chosen code.
 * DefaultCheckbox_Click hides the choice when the model default is used. ModifyButton_Click
 * applies the result as a SetPipingCodeCommand. The code and edition lists run parallel to the
 * dropdown items, so a combo index reads the matching value directly.
 */
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages {
#pragma warning disable

    public partial class PipingCodePage {

        /// <summary>
        /// The application, solver and selection controller arrive later through setters, and
        /// SelectionChanged does nothing until the solver and selection controller are set.
        /// </summary>
        public PipingCodePage(CommandController aCommandController, IPropertyPageController aPropertyPageController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
        }
        private IObdanixApplication m_Application;
        private IObdanixSolver m_Solver;
        private CommandController m_CommandController;
        private SelectionController m_SelectionController;
        private IPropertyPageController m_PropertyPageController;
        /// <summary>
        /// Translated text shown as the first, placeholder entry of both dropdowns.
        /// </summary>
        private string translatableStringModify;
        /// <summary>
        /// Pipings from the current selection, rebuilt on every SelectionChanged;
        /// ModifyButton_Click applies the new code to these.
        /// </summary>
        private List<Piping> m_selectedPipingList;
        /// <summary>
        /// Parallel to CodeCombobox items: entry i is the code shown at combo index i, with index 0
        /// holding '_' for the placeholder.
        /// </summary>
        private List<char> supportPipingCodes;
        /// <summary>
        /// Parallel to EditionCombobox items, refilled whenever the code choice changes.
        /// </summary>
        private List<int> supportPipingCodeEditions;

        public void SetApplication(IObdanixApplication application) {
            m_Application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController) {
            m_SelectionController = aSelectionController;
        }

        public void SetSolver(IObdanixSolver aSolver) {
            m_Solver = aSolver;
        }

        /// <summary>
        /// Needs the application set, and must run before SelectionChanged so the placeholder entry
        /// has its text.
        /// </summary>
        public void TranslateAll() {
            translatableStringModify = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(0));
        }

        public void SelectionChanged() {
            if ((m_SelectionController == null) || (m_Solver == null)) {
                return;
            }

            // deal with selected objects
            m_selectedPipingList.Clear();
            // Selected objects that are not Piping are ignored.
            foreach (var p in m_SelectionController.selectedList) {
                Piping piping = p as Piping;
                if (piping != null) {
                    m_selectedPipingList.Add(piping);
                }
            }

            supportPipingCodes.Clear();
            supportPipingCodeEditions.Clear();
            CodeCombobox.Items.Clear();
            EditionCombobox.Items.Clear();

            // The placeholder takes index 0 in both the list and the combo, so the two stay
            // aligned.
            supportPipingCodes.Add('_');
            CodeCombobox.Items.Add(translatableStringModify);

            // add all supported piping codes
            foreach (var code in (m_Solver as IObdanixPipingCodeObserver).GetSupportedPipingCodes()) {
                // A code the solver reports but which has no definition is skipped in both places,
                // which preserves the alignment.
                CodeEditionsDef pipingCodeDef = PipingCode.Defs.Find(x => (x.Code == code));

                if (pipingCodeDef == null)
                    continue;

                // store the piping codes
                supportPipingCodes.Add(code);

                // store the piping codes as dropdown elements
                CodeCombobox.Items.Add(pipingCodeDef.Name);
            }

            // With no pipings selected, the code list is filled but nothing is selected.
            if (m_selectedPipingList.Count <= 0) {
                return;
            }

            // get piping code and edition from first selected piping
            Piping firstPiping = m_selectedPipingList[0];
            // A null PipingCode means the piping follows the model's calculation code, so the
            // shown values come from the model.
            bool isDefault = (firstPiping.PipingCode == null);
            char anyCode;
            int anyEdition;

            if (firstPiping.PipingCode == null)
            {
                anyCode = m_SelectionController.model.CalculationCode.Code;
                anyEdition = m_SelectionController.model.CalculationCode.Edition;
            }
            else {
                anyCode = firstPiping.PipingCode.Code;
                anyEdition = firstPiping.PipingCode.Edition;
            }

            // check whether all selected pipings share the same piping code
            bool isUniform = true;
            // The selection counts as uniform only if every piping refers to the same PipingCode
            // instance, or all are null; equal values held in separate instances count as mixed.
            foreach (var shipping in m_selectedPipingList) {
                if (((shipping.PipingCode == null) != isDefault)
                    || !ReferenceEquals(firstPiping.PipingCode, shipping.PipingCode)) {
                    isUniform = false;
                    break;
                }
            }

            if (isUniform) {
                DefaultCheckbox.IsChecked = isDefault;
                // IndexOf gives -1 for a code not in the list, which leaves the combo unselected.
                // The edition lookup uses supportPipingCodeEditions, which
                // CodeCombobox_SelectionChanged rebuilds for the selected code.
                CodeCombobox.SelectedIndex = supportPipingCodes.IndexOf(anyCode);
                EditionCombobox.SelectedIndex = supportPipingCodeEditions.IndexOf(anyEdition);
            } else {
                DefaultCheckbox.IsChecked = false;
                // A mixed selection shows the placeholder entry.
                CodeCombobox.SelectedIndex = 0;
            }

            // Called directly so the visibility and default values match the checkbox state set
            // above.
            DefaultCheckbox_Click(null, null);
        }

        private void DefaultCheckbox_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Value throws if the checkbox is in its indeterminate (null) state.
            bool onPressed = DefaultCheckbox.IsChecked.Value;

            CodeTextblock.Visibility = (onPressed) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            CodeCombobox.Visibility = (onPressed) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            EditionTextblock.Visibility = (onPressed) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            EditionCombobox.Visibility = (onPressed) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

            if (!onPressed) {
                return;
            }

            // While the checkbox is checked, the combos are hidden but still set to the model's
            // code and edition.
            char anyCode = m_SelectionController.model.CalculationCode.Code;
            CodeCombobox.SelectedIndex = supportPipingCodes.IndexOf(anyCode);

            int anyEdition = m_SelectionController.model.CalculationCode.Edition;
            EditionCombobox.SelectedIndex = supportPipingCodeEditions.IndexOf(anyEdition);
        }

        private void ModifyButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The placeholder code is always rejected. When the default is not used, a missing
            // code or edition is rejected too. With the default checked, only the placeholder test
            // applies.
            if (CodeCombobox.SelectedIndex == 0
                || (!DefaultCheckbox.IsChecked.Value && (CodeCombobox.SelectedIndex < 0 || EditionCombobox.SelectedIndex < 0)))
            {
                System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(156)));
                return;
            }

            Model anyModel = m_SelectionController.model;
            PipingCode pipingCode = null;
            if (CodeCombobox.SelectedIndex > 0 && EditionCombobox.SelectedIndex >= 0) {
                char anyCode = supportPipingCodes[(CodeCombobox.SelectedIndex)];
                int anyEdition = supportPipingCodeEditions[(EditionCombobox.SelectedIndex)];

                // The piping code also takes the model's PressureStiffening and BranchModeling
                // settings.
                pipingCode = PipingCode.GetPipingCode(anyCode, anyEdition, anyModel.PressureStiffening, anyModel.BranchModeling);
            }

            bool? onPressed = DefaultCheckbox.IsChecked;
            // Checking the default overrides any combo choice: the pipings get a null code and
            // follow the model.
            if (onPressed.Value) {
                pipingCode = null;
            }

            // The change goes through the command controller. The page is refreshed, the selection
            // cleared and plugins notified, in that order.
            SetPipingCodeCommand setPipingCodeCommand = new SetPipingCodeCommand(anyModel, pipingCode, m_selectedPipingList);
            m_CommandController.AddCommand(setPipingCodeCommand);

            // refresh panel
            m_PropertyPageController.FillProperties(PropertyType.PipingCode);

            // set selected items back to nothing
            m_SelectionController.UnselectList();

            // notify all plugins from selection change
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        private void CodeCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            supportPipingCodeEditions.Clear();
            EditionCombobox.Items.Clear();

            // The index is -1 after the items are cleared in SelectionChanged; the edition list
            // then stays empty.
            if (CodeCombobox.SelectedIndex == -1) {
                return;
            }

            // The placeholder code gets a single placeholder edition with value 0.
            if (CodeCombobox.SelectedIndex == 0) {
                supportPipingCodeEditions.Add(0);
                EditionCombobox.Items.Add(translatableStringModify);
            } else {
                char code = supportPipingCodes[CodeCombobox.SelectedIndex];
                // This lookup finds a definition, since only codes that have one were added beyond
                // index 0.
                CodeEditionsDef pipingCodeDef = PipingCode.Defs.Find(x => (x.Code == code));

                // get all supported piping code editions
                foreach (var editions in (m_Solver as IObdanixPipingCodeObserver).GetSupportedPipingCodeEditions(code)) {
                    string editionName;

                    // get name of edition
                    if (!pipingCodeDef.Editions.TryGetValue(editions, out editionName))
                        continue;

                    supportPipingCodeEditions.Add(editions);

                    // store piping code editions as dropdown elements
                    EditionCombobox.Items.Add(editionName);
                }
            }

            // The first edition is picked automatically; SelectionChanged may then set its own
            // edition index.
            if (EditionCombobox.Items.Count > 0) {
                EditionCombobox.SelectedIndex = 0;
            }
        }
    }
#pragma warning restore
}
