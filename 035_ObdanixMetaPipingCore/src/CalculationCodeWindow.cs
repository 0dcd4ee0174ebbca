/*
 * Lets the user pick a calculation code and edition for the current module, and returns the
 * matching CalculationCode. The constructor translates the labels. InitializeWindow then fills the
 * code list and selects the module's default code. That selection fires cbCode_SelectionChanged,
 * which rebuilds the edition list, and every edition change rebuilds _calculationCode. ShowModal
 * hands that object back only when the dialog closes with OK.
 */
using Obdanix.SDK;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// CalculationCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CalculationCodeWindow : Window
    {
        private IObdanixApplication _application;
        private ObdanixModule _module;
        private IObdanixSolver _solver;
        private CalculationCode _calculationCode;
        /// <summary>
        /// _codes and _editions run parallel to the items of cbCode and cbEdition, so a selected
        /// index maps straight back to the raw code or edition value.
        /// </summary>
        private List<char> _codes;
        private List<int> _editions;

        public CalculationCodeWindow(IObdanixApplication application, ObdanixModule module, IObdanixSolver solver)
        {
            _application = application;
            _module = module;
            _solver = solver;
            _codes = new List<char>();
            _editions = new List<int>();
            InitializeComponent();
            TranslateAll();
            InitializeWindow();
        }

        public void InitializeWindow()
        {
            char code;
            int edition;
            ObdanixModule module = _module;
            // Only Piping and Structure are handled; for any other module both lists stay empty
            // and nothing is selected.
            if (module == ObdanixModule.Piping)
            {
                code = '8';
                edition = 11;
                foreach (char item in (_solver as IObdanixPipingCodeObserver).GetSupportedPipingCodes())
                {
                    CodeEditionsDef def = PipingCode.Defs.Find(x => x.Code == item);
                    // Supported codes without a definition are dropped, so every entry in _codes
                    // has a def, which cbCode_SelectionChanged relies on when it calls Find again.
                    if (def == null)
                        continue;
                    _codes.Add(item);
                    cbCode.Items.Add(def.Name);
                }
            }
            else if (module == ObdanixModule.Structure)
            {
                code = 'R';
                edition = 1;
                foreach (char item in (_solver as IObdanixStructureCodeObserver).GetSupportedStructureCodes())
                {
                    CodeEditionsDef def = StructureCode.Defs.Find(x => x.Code == item);
                    if (def == null)
                        continue;
                    _codes.Add(item);
                    cbCode.Items.Add(def.Name);
                }
            }
            else
            {
                return;
            }

            // Setting SelectedIndex raises cbCode_SelectionChanged at once, which fills _editions,
            // so the edition lookup below must come after it. If the default code is not
            // supported, IndexOf gives -1 and the method stops with no selection.
            cbCode.SelectedIndex = _codes.IndexOf(code);
            if (cbCode.SelectedIndex == -1)
                return;
            cbEdition.SelectedIndex = _editions.IndexOf(edition);
        }

        public void TranslateAll()
        {
            txtCode.Text = _application.GetTranslated(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3940));
            txtEdition.Text = _application.GetTranslated(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3944));
            CancelButton.Content = (object)_application.GetTranslated(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8960));
        }

        public CalculationCode ShowModal()
        {
            // DialogResult is true only after OKButton_Click; Cancel yields false, and null is
            // returned.
            if (this.ShowDialog().Value)
                return this._calculationCode;
            return (CalculationCode)null;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = new bool?(true);
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = new bool?(false);
            this.Close();
        }

        private void cbCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items deselects cbEdition, which raises cbEdition_SelectionChanged and
            // resets _calculationCode before the new list is built.
            _editions.Clear();
            cbEdition.Items.Clear();
            if (cbCode.SelectedIndex == -1)
                return;

            char code = _codes[cbCode.SelectedIndex];
            ObdanixModule module = _module;
            if (module == ObdanixModule.Piping)
            {
                CodeEditionsDef def = PipingCode.Defs.Find(x => x.Code == code);
                foreach (int edition in (_solver as IObdanixPipingCodeObserver).GetSupportedPipingCodeEditions(code))
                {
                    string name;
                    // Editions the solver offers but the definition does not name are skipped.
                    if (!def.Editions.TryGetValue(edition, out name))
                        continue;
                    _editions.Add(edition);
                    cbEdition.Items.Add(name);
                }
            }
            else if (module == ObdanixModule.Structure)
            {
                CodeEditionsDef def = StructureCode.Defs.Find(x => x.Code == code);
                foreach (int edition in (_solver as IObdanixStructureCodeObserver).GetSupportedStructureCodeEditions(code))
                {
                    string name;
                    if (!def.Editions.TryGetValue(edition, out name))
                        continue;
                    _editions.Add(edition);
                    cbEdition.Items.Add(name);
                }
            }

            // Selecting the first edition raises cbEdition_SelectionChanged, so choosing a code
            // leaves a ready CalculationCode whenever at least one edition survives.
            if (cbEdition.Items.Count > 0)
                cbEdition.SelectedIndex = 0;
        }

        private void cbEdition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reset first, so that with no edition selected the dialog returns null even on OK.
            _calculationCode = (CalculationCode)null;
            if (cbEdition.SelectedIndex == -1)
                return;

            char code = _codes[cbCode.SelectedIndex];
            int edition = _editions[cbEdition.SelectedIndex];
            ObdanixModule module = _module;
            if (module == ObdanixModule.Piping)
                _calculationCode = PipingCode.GetPipingCode(code, edition, false, TeeModeling.Rigid);
            else if (module == ObdanixModule.Structure)
                _calculationCode = StructureCode.GetStructureCode(code, edition);
        }
    }
}
